/*
 * Writes a readable description of a translation map to a file, in one of four formats.
 * axDocGenerator walks the map's roots and drives an axDocFormatter through a fixed sequence of
 * calls: Start, then for each root a header block and a details block, and finally End. Each block
 * is StartBlock, then StartLine, Output calls and EndLine for each row, then EndBlock. The
 * generator assigns the shared writer before Start. The text and V2 formatters count values on a
 * line to place separators; the XML formatter ignores lines and writes one element per value.
 */
using System;
using System.IO;
using System.Collections;
using axTrans.Map;
namespace axTrans.Doc
{
	public class axDocColumn
	{
		private axDocTag m_tagName;
		private int m_nLength;
		/// <summary>
		/// Holds the current row's values for this column; the HTML formatter writes them and then
		/// clears them in EndLine, so they never carry over into the next row.
		/// </summary>
		private ArrayList m_arrValues = new ArrayList();

		public axDocColumn(axDocTag tagName, int nLength)
		{
			m_tagName = tagName;
			m_nLength = nLength;
		}

		public axDocTag Name
		{
			get { return m_tagName; }
		}
		
		public int Length
		{
			get { return m_nLength; }
		}

		public ArrayList Values
		{
			get { return m_arrValues; }
		}

		/// <summary>
		/// Any tag not listed returns an empty string, which leaves the text and XML formatters
		/// writing an empty label.
		/// </summary>
		public static string ToString(axDocTag tagName)
		{
			switch(tagName)
			{
				case axDocTag.Root:
					return "Root";
				case axDocTag.TranslationType:
					return "TranslationType";
				case axDocTag.Side:
					return "Side";
				case axDocTag.Index:
					return "Index";
				case axDocTag.Name:
					return "Name";
				case axDocTag.MappedTo:
					return "MappedTo";
				case axDocTag.MappedFrom:
					return "MappedFrom";
			}
			return "";
		}

		public override string ToString()
		{
			return ToString(m_tagName);
		}
	}

#region axDocGenerator

	public class axDocGenerator
	{
		public axDocGenerator()
		{
		}

		/// <summary>
		/// The header block holds one line with the root's name, translation type and side. The
		/// details block, whose columns come from CreateDetails for the root type, holds one line
		/// per object in the root.
		/// </summary>
		protected void GenerateRoot(axMap map, axDocFormatter formatter, axMapRoot root)
		{
			IEnumerator enumObjects = root.GetEnumerator();

			// First Section
			formatter.StartBlock(formatter.CreateHeader());
			// The header line passes null to EndLine, so the V2 formatter writes no child items
			// for it.
			formatter.StartLine();
			formatter.Output(axDocTag.Root, root.Name);
			formatter.Output(axDocTag.TranslationType, axMapRoot.ToString(root.TranslationType));
			formatter.Output(axDocTag.Side, (root.RootType == axRootType.Input)?"Input":"Output");
			formatter.EndLine(null);
			formatter.EndBlock();

			formatter.StartBlock(formatter.CreateDetails(root.RootType));

			// Second Section
			while(enumObjects.MoveNext())
			{
				formatter.StartLine();

			// For an input root each entry lists the fields it maps to, and for an output root the
			// fields it is mapped from.
			axMapObject mapObj= (axMapObject)enumObjects.Current;
			// Each mapped field is written as id and name joined by a pipe; for example, field 3
			// named Amount gives 3|Amount. Several mappings give several outputs on the same line.
			formatter.Output(axDocTag.Index, mapObj.Id.ToString());
			formatter.Output(axDocTag.Name, mapObj.Name);
			if (root.RootType == axRootType.Input)
			{
				ArrayList arrField = map.FindMappedTo(mapObj);
				for(int i=0; i<arrField.Count; i++)
				{
					axMapObject item = (axMapObject)arrField[i];
					formatter.Output(axDocTag.MappedTo, item.Id.ToString() + '|' + item.Name);
				}
			}
			else
			{
				ArrayList arrField = map.FindMappedFrom(mapObj);
				for(int i=0; i<arrField.Count; i++)
				{
					axMapObject item = (axMapObject)arrField[i];
					formatter.Output(axDocTag.MappedFrom, item.Id.ToString() + '|' + item.Name);
				}
			}
			// EndLine receives the object so that formatters such as axDocV2Formatter can list its
			// child items.
			formatter.EndLine(mapObj); 
		}
		 
			formatter.EndBlock();
		}

		/// <summary>
		/// All input roots are written first and all output roots second, whatever their order in
		/// the map.
		/// </summary>
		public void Generate(axMap map, axDocFormatter formatter, string strFileName)
		{
			StreamWriter writer = null;
			try
			{
				writer = new StreamWriter(strFileName);
				// The writer has to be assigned before Start, because every formatter writes
				// through it from Start onward.
				formatter.Writer = writer;

				formatter.Start("Extreme Translator map");

                IEnumerator enumRoots = map.GetEnumerator();
				   
				// Generate Input   
				while(enumRoots.MoveNext())
				{
					axMapRoot mapRoot = (axMapRoot)enumRoots.Current;

					if ( mapRoot.RootType == axRootType.Input )
						GenerateRoot(map, formatter, mapRoot);
				}

				// Generate Output   
                enumRoots = map.GetEnumerator();
				while(enumRoots.MoveNext())
				{
					axMapRoot mapRoot = (axMapRoot)enumRoots.Current;

					if ( mapRoot.RootType == axRootType.Output )
						GenerateRoot(map, formatter, mapRoot);
				}

				formatter.End();

				// Closing flushes the buffered text; without it the file could be left incomplete.
				writer.Close();
			}
			catch(Exception)
			{
				// The writer is closed on failure too; the exception goes on to the caller.
				if(writer != null)
					writer.Close();
				System.Diagnostics.Debugger.Break();
				throw;
			}
		}
	}
#endregion

#region axDocHtmlFormatter
	public class axDocHtmlFormatter : axDocFormatter
	{
		public axDocHtmlFormatter()
		{
		}

		public override void Start(string strHeader)
		{
			m_writer.Write("<html><head><title>");
			m_writer.Write(strHeader + "</title></head><body>");
			m_writer.Write("<B>" + strHeader + "</B>");
		}

		public override void End()
		{
			m_writer.Write("</body></html>");
		}

		/// <summary>
		/// The columns are kept so that EndLine can write one cell per column, in the same order as
		/// the bold header row written here.
		/// </summary>
		public override void StartBlock(ArrayList arrColumns )
		{
			m_arrColumns = arrColumns;
			m_writer.Write("<BR>");
			m_writer.Write("<TABLE BORDER=1>");
			m_writer.Write("<TR>");
			foreach(axDocColumn column in arrColumns)
			{
				m_writer.Write("<TD>");
				m_writer.Write("<B>" + column.ToString() + "</B> ");
				m_writer.Write("</TD>");
			}
			m_writer.Write("</TR>");
		}

		public override void EndBlock()
		{
			m_writer.Write("</TABLE>");
			m_writer.Write("<BR>");
		}

		public override void StartLine()
		{
			m_writer.Write("<TR>");
		}

		public override void EndLine( axMapObject mapObj)
		{
			// Values gathered by AddValue are flushed here and cleared so the next row starts with
			// empty cells.
			foreach(axDocColumn column in m_arrColumns)
			{
				m_writer.Write("<TD>");
				foreach(string strValue in column.Values)
					m_writer.Write(strValue + "<BR>");
				m_writer.Write("</TD>");
				column.Values.Clear();
			}
			m_writer.Write("</TR>");
		}

		public override void Output(axDocTag tagFieldName, string strFieldValue)
		{  
			// Nothing is written yet; the value is written out in EndLine.
			AddValue(tagFieldName, strFieldValue);
		}
	}
#endregion

#region axDocTextFormatter
	public class axDocTextFormatter : axDocFormatter
	{
		/// <summary>
		/// Counts the values written on the current line. StartLine and StartBlock reset it, so the
		/// first value on a line gets no leading comma.
		/// </summary>
		int m_nFieldCount = 0;
		public axDocTextFormatter()
		{
		}

		public override void Start(string strHeader)
		{
			m_writer.Write(strHeader);
			m_writer.Write("\r\n\r\n");
		}

		public override void End()
		{
		}

		/// <summary>
		/// The column list is ignored; blocks are only separated by blank lines.
		/// </summary>
		public override void StartBlock(ArrayList arrColumns )
		{
			m_nFieldCount = 0;
			m_writer.Write("\r\n");
		}

		public override void EndBlock( )
		{
			m_writer.Write("\r\n");
		}

		public override void StartLine()
		{
			m_nFieldCount = 0;
		}

		public override void EndLine( axMapObject mapObj)
		{
			m_writer.Write("\r\n");
		}

		public override void Output(axDocTag tagFieldName, string strFieldValue)
		{  
			if( m_nFieldCount > 0 )
				m_writer.Write(", ");
			// For example, Output(Root, "Orders") followed by Output(Side, "Input") writes "Root:
			// Orders, Side: Input".
			m_writer.Write( axDocColumn.ToString(tagFieldName) + ": " + strFieldValue );
			m_nFieldCount++;
		}
	}
#endregion

#region axDocV2Formatter
	public class axDocV2Formatter : axDocFormatter
	{
		int m_nFieldCount = 0;
		public axDocV2Formatter()
		{
		}

		public override void Start(string strHeader)
		{
			m_writer.Write(strHeader);
			m_writer.Write("\r\n\r\n");
		}

		public override void End()
		{
		}

		public override void StartBlock(ArrayList arrColumns )
		{
			m_nFieldCount = 0;
			m_writer.Write("\r\n");
		}

		public override void EndBlock( )
		{
			m_writer.Write("\r\n");
		}

		public override void StartLine()
		{
			m_nFieldCount = 0;
		}

		/// <summary>
		/// Each child item of the object goes on its own line after the object's line; a null
		/// object adds only the closing line break.
		/// </summary>
		public override void EndLine( axMapObject mapObj)
		{
			if( mapObj != null )
			{
				for( int nItem=0; nItem < mapObj.ItemsCount; nItem++ )
				{
					m_writer.Write("\r\n");

					axMapObject mapItem = mapObj[nItem];
					string strFragStart = "";
					string strFragEnd = "";
					// Without a TextSearchable, both tag columns are written as a pair of empty
					// quotes.
					if( mapItem.TextSearchable != null )
					{
						strFragStart = mapItem.TextSearchable.StartTag;
						strFragEnd = mapItem.TextSearchable.EndTag1 + mapItem.TextSearchable.EndTag2;
					}
					// Fixed pipe-separated layout: dash, id, name, item type, data type, an empty
					// column, quoted start tag, quoted end tags, condition type, condition.
					m_writer.Write( "-|" + mapItem.Id.ToString() + 
						"|"  + mapItem.Name +
						"|" + mapItem.ItemType +
						"|" + mapItem.GetDataType() +
						"||\"" + strFragStart +
						"\"|\"" + strFragEnd +
						"\"|" + mapItem.GetConditionType() +
						"|" + mapItem.GetCondition() +
						"|");
				}
			}

			m_writer.Write("\r\n");
		}

		public override void Output(axDocTag tagFieldName, string strFieldValue)
		{  
			if( m_nFieldCount > 0 )
				m_writer.Write("|");
			// Tags and values alternate with pipes; for example, "Index|3|Name|Amount".
			m_writer.Write( axDocColumn.ToString(tagFieldName) + "|" + strFieldValue );
			m_nFieldCount++;
		}
	}
#endregion

#region axDocXMLFormatter
	public class axDocXMLFormatter : axDocFormatter
	{
		public axDocXMLFormatter()
		{
		}

		public override void Start(string strHeader)
		{
			m_writer.Write("<?xml version=\"1.0\"?>\r\n");
			m_writer.Write("<Map>\r\n<Header>"+strHeader+"</Header>\r\n<Loop>\r\n");
		}

		public override void End()
		{
			m_writer.Write("</Loop>\r\n</Map>\r\n");
		}

		/// <summary>
		/// Each block becomes one Item element. StartLine and EndLine write nothing, so all values
		/// of a block are sibling elements inside that Item.
		/// </summary>
		public override void StartBlock(ArrayList arrColumns)
		{
			m_writer.Write("<Item>\r\n");
		}


		public override void EndBlock()
		{
			m_writer.Write("</Item>\r\n");
		}

		public override void StartLine()
		{
		}

		public override void EndLine(axMapObject mapObj)
		{
		}

		public override void Output(axDocTag tagFieldName, string strFieldValue)
		{
			// The element name comes from axDocColumn.ToString, so a tag missing from its list
			// gives an element with an empty name.
			m_writer.Write("<" + axDocColumn.ToString(tagFieldName) + ">");
			// CDATA keeps markup characters in values literal, though a value that contains the
			// sequence ]]> would still end the section.
			m_writer.Write("<![CDATA[" + strFieldValue + "]]>");
			m_writer.Write("</" + axDocColumn.ToString(tagFieldName) + ">\r\n");
		}
	}
#endregion

}
