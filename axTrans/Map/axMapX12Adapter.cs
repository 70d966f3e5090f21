using System;
using System.IO;
using axTrans.Exceptions;




namespace axTrans.Map
{
    //Map File Adapter Class for X12
	public class axMapX12Adapter: axMapAdapter
	{
		//Default constructor for axMapX12Adapter
		public axMapX12Adapter()
		{
		}

		//Method used for getting map messages, used typically 
		// during Map file wizard.
		public override bool ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			axMapFileMsg msgRoot = (axMapFileMsg) root;
			Open(strFileName);
			// Under 170 characters the ISA and GS header cannot be complete, so the import reports
			// failure instead of throwing.
			int nSize = m_strBuff.Length;
			int nStart = -1;
			if (nSize < 170)	// minimum size to make it through ISA/GS
				return false;

			// Find the ISA segment, we should look at the top 50 characters of it
			int j = 0;
			// Only the first 50 characters are searched, which allows for leading whitespace or
			// junk before ISA.
			for (; j < 50; j++)
			{
				if (m_strBuff[j] == 'I' && m_strBuff[j+1] == 'S' && m_strBuff[j+2] == 'A')
				{
					nStart = j;
					break;
				}
			}
			if (nStart < 0)
				throw new axMapException("Unable to find ISA segment at the top of the file." +
					"Even if you do not have it you can paste it into your file and remove after wizard is done.");

			msgRoot.UseSep = true;
			// Offsets 103, 104 and 105 past the start of ISA are the element, sub-element and
			// segment separator positions in the fixed-width ISA header.
			msgRoot.InternElementSep = m_strBuff[nStart+103].ToString();
			msgRoot.InternSubElementSep = m_strBuff[nStart+104].ToString();
			msgRoot.InternSegmentSep = m_strBuff[nStart+105].ToString();


			char ElemSep = m_strBuff[nStart + 103];
			char SegSep = m_strBuff[nStart + 105];
			// From here on nStart marks the beginning of the current segment, so scanning restarts
			// at offset zero of the buffer.
			nStart  = 0;		// manually find X12 IDs
			for (j = 0; j < nSize; j++)
			{
				if (m_strBuff[j] == SegSep)
				{
					// found segment, so get ID from the beginning
					axMapSegment newSegm = null;
					bool bSkip = false;
					int  i = 0;
					// A segment ID is taken from at most the first 7 characters; if no separator
					// turns up within them, no segment is created for this span.
					for (; i < 7; i++)
					{
						if (m_strBuff[nStart + i] == SegSep || m_strBuff[nStart + i] == ElemSep)
						{
							int nOffset = 0;
							// Up to two leading CR or LF characters left over from line breaks are
							// skipped, so they do not end up in the tag.
							if (m_strBuff[nStart] == '\r' || m_strBuff[nStart] == '\n')
								nOffset++;
							if (m_strBuff[nStart + 1] == '\r' || m_strBuff[nStart + 1] == '\n')
								nOffset++;
							if (i - nOffset < 1)
							{	// old file format: just segment separator
								break;			// no ID is defined, ignore it, it is still good segment
							}
							String strTag = m_strBuff.Substring(nStart + nOffset, i - nOffset);
							// With RemoveDuplicates set, a repeated tag drops the whole segment,
							// including its elements.
							if (param.RemoveDuplicates && Exists(strTag))
							{
								bSkip = true;
								break;
							}

							newSegm = new axMapSegment();
							newSegm.Name = strTag;
							newSegm.InternStartTag = strTag;

							msgRoot.Add(newSegm);
							Add(strTag);
							break;
						}
					}
					if (bSkip)
					{
						nStart = j+1;
						continue;
					}
					nStart += i;

					int nElements = 0;
					// Counts elements by looking at each element separator, plus the last
					// character before the segment separator, so a segment like "N1*A*B~" gives 3
					// elements.
					while (newSegm != null && nStart + 2 < nSize && m_strBuff[nStart] != SegSep)
					{
						nStart++;
						if (m_strBuff[nStart] == ElemSep || m_strBuff[nStart+1] == SegSep)
						{
							nElements++;
							axMapElement newElem = new axMapElement();
							newElem.Name = "Element " + nElements.ToString();
							newSegm.Add(newElem);
						}
					}
					// The next segment starts just after the separator found at j.
					nStart = j+1;
				}
			}
			return true;
		}
	}
}
