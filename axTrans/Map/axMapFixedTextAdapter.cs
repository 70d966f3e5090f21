using System;
using System.Resources;
using axTrans.Exceptions;


namespace axTrans.Map
{
	public class axMapFixedTextAdapter : axMapAdapter
	{
		public				axMapFixedTextAdapter()
		{
		}


		public override bool		ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			axMapFileMsg	msg = (axMapFileMsg)root;
			Open(strFileName);

			if(param.Sep2.Length == 0)
				throw new axMapException("Text record delimiter is not entered");
			param.Sep2 = ControlChars(param.Sep2);

			// Only the first record is used for the layout. A column starts at the record's start
			// and wherever a non-blank character follows a blank, and runs up to the next column.
			int				nEnd = m_strBuff.IndexOf(param.Sep2, StringComparison.Ordinal);
			string			strRecord = nEnd < 0 ? m_strBuff : m_strBuff.Substring(0, nEnd);
			axMapSegment	segment = new axMapSegment();
			for(int nStart=0, i=1; i<=strRecord.Length; i++)
			{
				if(i == strRecord.Length || strRecord[i-1] == ' ' && strRecord[i] != ' ')
				{
					axMapElement	element = new axMapElement();
					if(param.ColumnRow)
						element.Name = strRecord.Substring(nStart, i - nStart).Trim();
					else
						element.Name = "Element " + (segment.ItemsCount + 1).ToString();
					element.InternStartTag = "";
					element.InternEndTag1 = "";
					// The last column has no length and ends with the record.
					if(i < strRecord.Length)
					{
						element.FixedLength = true;
						element.Length = i - nStart;
					}
					segment.Add(element);
					nStart = i;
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
