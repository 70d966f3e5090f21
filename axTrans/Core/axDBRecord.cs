using System.Collections;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// column values of one database record
	/// </summary>
	public class axDBRecord
	{
		private Hashtable m_tabColumns = new Hashtable();

		public axDBRecord()
		{
		}

		public string this[axMapField mapField]
		{
			// Columns are keyed by the axMapField object itself. A field never set or added
			// returns null.
			get{return (string)m_tabColumns[mapField];}
		}

		/// <summary>
		/// sets a column value; empty not-null and foreign key columns take the previous record's value
		/// </summary>
		public void SetField(axMapField mapField, string value, axDBRecord dbPrevRecord)
		{
			// The previous value is copied only when a previous record is given. Otherwise the
			// empty or null value is stored as is.
			if((value==null || value.Length==0) && (mapField.FieldType==axFieldType.NotNull || mapField.FieldType==axFieldType.ForeignKey) && dbPrevRecord!=null)
				m_tabColumns[mapField] = dbPrevRecord[mapField];
			else
				m_tabColumns[mapField] = value;
		}

		public void Add(axMapField mapField)
		{
			// An existing value is kept. New columns start as an empty string.
			if(!m_tabColumns.ContainsKey(mapField))
				m_tabColumns.Add(mapField, "");
		}
	}
}
