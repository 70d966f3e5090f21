/*
 * Looks for a UNA or UNB tag near the top of an EDIFACT file, sets the message's separators (+ ' :
 * ? or the IATA settings), then cuts the buffer at each segment separator. Each piece becomes a
 * segment named by its tag, with one element per element found. With RemoveDuplicates a tag is
 * added only once, using the base class's name set.
 */
using System.Resources;
using axTrans.Exceptions;

using bradato.epreport;

namespace axTrans.Map
{
	public class axMapEdifactAdapter : axMapAdapter
	{
		public				axMapEdifactAdapter()
		{
		}



		public override   bool		ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{	
			axMapFileMsg	msg = (axMapFileMsg)root;
			Open(strFileName);

			int nLen = m_strBuff.Length;
			int nStart = -1;
			if(nLen < 10)
				return false;
			// The UNA or UNB tag must start within the first 50 characters.
			for(int i = 0; i<50 && i+2<nLen; i++)
			{
				if(m_strBuff[i] == 'U' && m_strBuff[i+1] == 'N' && m_strBuff[i+2] == 'A' ||
					m_strBuff[i] == 'U' && m_strBuff[i+1] == 'N' && m_strBuff[i+2] == 'B')
				{
					nStart = i;
					break;
				}
			}
			if(nStart < 0)
				throw new axMapException("Unable to find UNA or UNB segments at the top of the file.Even if you do not have them you can paste them into your file and remove after wizard is done.");
			msg.UseSep = true;
			char chElSep = ' ';
			char chSegSep = ' ';
			if(!param.IATAEdifact)
			{
				msg.InternElementSep = "+";
				msg.InternSegmentSep = "'";
				msg.InternSubElementSep = ":";
				msg.InternEscapeCharacter = "?";
				chElSep = '+';
				chSegSep = '\'';
			}
			else
			{
				msg.ElementSep = "#29";
				msg.SegmentSep = "#28";
				msg.SubElementSep =":";
				msg.SubElementSep2 = ":";
				msg.Filter = "#13#10";
				msg.Substitute = "#31=:";
				msg.AutoDetect = false;
				// With IATA, the working separator characters are read back from the message after
				// the settings above.
				chElSep = msg.InternElementSep[0];
				chSegSep = msg.InternSegmentSep[0];
			}

			nStart = 0;
			for(int i = 0; i<nLen; i++)
			{
				if(m_strBuff[i] == chSegSep)
				{
					axMapSegment	segment = null;
					bool			bDup = false;
					int j;
					// The tag ends at the first separator within 7 characters, after up to two
					// leading CR or LF characters; "\r\nDTM+..." gives j=5, nAdd=2 and the tag
					// "DTM". If no separator is found, no segment is made.
					for(j=0; j<7; j++)
					{
						if(m_strBuff[nStart+j] == chSegSep || m_strBuff[nStart+j] == chElSep)
						{
							int nAdd = 0;
							if(m_strBuff[nStart] == '\r' || m_strBuff[nStart] == '\n')
								nAdd ++;
							if(m_strBuff[nStart+1] == '\r' || m_strBuff[nStart+1] == '\n')
								nAdd++;

							if(j-nAdd < 1)
							{
								break;
							}
							string s = m_strBuff.Substring(nStart+nAdd, j-nAdd);
							if(param.RemoveDuplicates && Exists(s))
							{
								bDup = true;
								break;
							}
							segment = new axMapSegment();
							segment.Name = s;
							segment.InternStartTag = s;
							msg.Add(segment);
							Add(s);
							break;
						}
					}
					if(bDup)
					{
						nStart = i+1;
						continue;
					}

					nStart += j;


					int k = 0;
					// Counts an element at each element separator after the tag and at the last
					// character before the segment separator, so "NAD+BY+123::9'" gives 2.
					while(segment != null && nStart+2 < nLen && m_strBuff[nStart] != chSegSep)
					{	
						
			
						nStart++;
						if(m_strBuff[nStart] == chElSep || m_strBuff[nStart+1] == chSegSep)
						{
							k++;
							axMapElement	element = new axMapElement();
							element.Name = "Element " + (k).ToString();
							segment.Add(element);
						}
					}
					nStart = i+1;
				}
			}

			return true;
		}
	}
}
