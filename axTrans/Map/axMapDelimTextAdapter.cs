/*
 * Builds one segment, "Text record", from the first record of a delimited text file, with one
 * element per field: Sep1 separates fields and Sep2 separates records. Field elements end with
 * Sep1 and the segment ends with Sep2. With ColumnRow the first record's texts name the elements;
 * otherwise the elements are numbered.
 */
using System;
using System.Resources;
using axTrans.Exceptions;

using bradato.epreport;



namespace axTrans.Map
{
	public class axMapDelimTextAdapter : axMapAdapter
	{
		public				axMapDelimTextAdapter()
		{
		}

		public override   bool		ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			axMapFileMsg	msg = (axMapFileMsg)root;
			Open(strFileName);


	
			if(param.Sep1.Length == 0)
				throw new axMapException("Text field delimiter is not entered");
			if(param.Sep2.Length == 0)
				throw new axMapException("Text record delimiter is not entered");

			// CR, LF and TAB become the matching characters, so "CRLF" becomes a two-character
			// separator; the converted values stay in param for the caller.
			param.Sep1 = param.Sep1.Replace("CR", "\r");
			param.Sep1 = param.Sep1.Replace("LF", "\n");
			param.Sep1 = param.Sep1.Replace("TAB", "\t");
			param.Sep2 = param.Sep2.Replace("CR", "\r");
			param.Sep2 = param.Sep2.Replace("LF", "\n");
			param.Sep2 = param.Sep2.Replace("TAB", "\t");
			int				nSep1Len = param.Sep1.Length;
			int				nSep2Len = param.Sep2.Length;

			axMapSegment		segment = new axMapSegment();
			// Only record 1 makes elements, and the scan stops at the end of the second record.
			// nElements starts at 1, so "a;b;c" gives Element 1, Element 2 and Element 3.
			for(int nElements=1, nStart=0, nRecords=1, i=0; i<=m_strBuff.Length; i++)
			{

				
				// The end of the buffer ends a record as its separator does, so a sample of one
				// record keeps its last field with or without a separator at its end.
				if(i == m_strBuff.Length || i <= m_strBuff.Length - nSep2Len && param.Sep2 == m_strBuff.Substring(i, nSep2Len))
				{
					axMapElement	element = new axMapElement();
					string			s = m_strBuff.Substring(nStart, i - nStart);
					if(nRecords == 1)
					{	
						if(param.ColumnRow)
							
							element.Name = s;
						else
							element.Name = "Element " + (nElements).ToString();
						element.InternStartTag = "";
						element.InternEndTag1 = "";
						
						segment.Add(element);
					}
					nRecords++;
					nElements = 0;
					nStart = i+nSep2Len;
					if(nRecords > 2)
					{
						break;
					}
				} 
				else if(i <= m_strBuff.Length - nSep1Len && param.Sep1 == m_strBuff.Substring(i, nSep1Len))
				{
					axMapElement	element = new axMapElement();
					string			s = m_strBuff.Substring(nStart, i - nStart);
					if(nRecords == 1) 
					{	
						if(param.ColumnRow)
							element.Name = s;
						else
							element.Name = "Element " + (nElements).ToString(); 
						element.InternStartTag = "";
						// Each field but the last ends with Sep1. The last field's end tag is
						// empty because the record separator ends the segment, and that separator
						// is tested first wherever both could match.
						element.InternEndTag1 = param.Sep1;
						segment.Add(element);
					}
					nStart = i+nSep1Len;
					nElements++;
				}
			}
			
			
		
		
			segment.Name = "Text record";
			segment.InternStartTag = "";
			segment.InternEndTag1 = param.Sep2;
			root.Add(segment);


		

			return true;
		}
	}
}
