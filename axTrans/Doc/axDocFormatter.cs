using System.IO;
using System.Collections;
using axTrans.Map;
namespace axTrans.Doc
{
	public enum axDocTag { Root, TranslationType, Side, Index, Name, MappedTo, MappedFrom }

	/// <summary>
	/// Base of the documentation formatters: holds the writer and the columns of the current block.
	/// </summary>
	public abstract class axDocFormatter
	{
		protected TextWriter m_writer;
		protected ArrayList m_arrColumns = new ArrayList();

		public TextWriter Writer
		{
			get { return m_writer; }
			set { m_writer = value; }
		}

		/// <summary>
		/// Columns of a root's first section.
		/// </summary>
		public ArrayList CreateHeader()
		{
			ArrayList arrColumns = new ArrayList();
			arrColumns.Add(new axDocColumn(axDocTag.Root, 30));
			arrColumns.Add(new axDocColumn(axDocTag.TranslationType, 15));
			arrColumns.Add(new axDocColumn(axDocTag.Side, 6));
			return arrColumns;
		}

		/// <summary>
		/// Columns of a root's objects: an input root lists where each object maps to, an output
		/// root where each is mapped from.
		/// </summary>
		public ArrayList CreateDetails(axRootType rootType)
		{
			ArrayList arrColumns = new ArrayList();
			arrColumns.Add(new axDocColumn(axDocTag.Index, 6));
			arrColumns.Add(new axDocColumn(axDocTag.Name, 30));
			arrColumns.Add(new axDocColumn(rootType == axRootType.Input ? axDocTag.MappedTo : axDocTag.MappedFrom, 40));
			return arrColumns;
		}

		/// <summary>
		/// Keeps a value in the column of its tag until the line ends.
		/// </summary>
		protected void AddValue(axDocTag tagName, string strValue)
		{
			foreach(axDocColumn column in m_arrColumns)
				if (column.Name == tagName)
					column.Values.Add(strValue);
		}

		public abstract void Start(string strHeader);
		public abstract void End();
		public abstract void StartBlock(ArrayList arrColumns);
		public abstract void EndBlock();
		public abstract void StartLine();
		public abstract void EndLine(axMapObject mapObj);
		public abstract void Output(axDocTag tagFieldName, string strFieldValue);
	}
}
