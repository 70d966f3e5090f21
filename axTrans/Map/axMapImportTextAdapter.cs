using System;
using axTrans.Exceptions;
using axTrans.Map;


namespace axTrans.Map
{
	public class axMapImportTextAdapter: axMapAdapter
	{
		public				axMapImportTextAdapter()
		{
		}
	
		public override bool		ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			axMapFileMsg	msg = (axMapFileMsg)root;
			Open(strFileName);

			if(param.Sep1.Length == 0)
				throw new axMapException("Text field delimiter is not entered");
			if(param.Sep2.Length == 0)
				throw new axMapException("Text record delimiter is not entered");
			param.Sep1 = ControlChars(param.Sep1);
			param.Sep2 = ControlChars(param.Sep2);
			int				nSep2Len = param.Sep2.Length;

			int nLen = m_strBuff.Length;
			int nStart = 0;
		
			// Every record becomes a segment named by the tag in its first field, with one element
			// per further field. A record ends at its separator or with the buffer.
			for(int i=0; i<nLen; i++)
			{
				bool	bSep = i <= nLen - nSep2Len && param.Sep2 == m_strBuff.Substring(i, nSep2Len);
				if(!bSep && i < nLen - 1)
					continue;
				string[]	fields = m_strBuff.Substring(nStart, (bSep ? i : nLen) - nStart).Split(new string[] { param.Sep1 }, StringSplitOptions.None);
				nStart = i + nSep2Len;
				// An empty record adds nothing, and with RemoveDuplicates neither does a repeated tag.
				if(fields.Length == 1 && fields[0].Length == 0 || param.RemoveDuplicates && Exists(fields[0]))
					continue;
				axMapSegment	segment = new axMapSegment();
				segment.Name = fields[0];
				segment.InternStartTag = fields[0] + param.Sep1;
				segment.InternEndTag1 = param.Sep2;
				for(int j=1; j<fields.Length; j++)
				{
					axMapElement	element = new axMapElement();
					element.Name = "Element " + j.ToString();
					element.InternStartTag = "";
					element.InternEndTag1 = j < fields.Length - 1 ? param.Sep1 : "";
					segment.Add(element);
				}
				msg.Add(segment);
				Add(fields[0]);
			}


			return true;
		}

	}
}
