/*
 * Checks that a file is HL7 by finding MSH within its first 90 characters, sets the message's HL7
 * separators, then cuts the buffer at carriage returns. Each piece becomes a segment named by its
 * tag, with one element per element found. With RemoveDuplicates a tag is added only once.
 */
using System.Resources;
using axTrans.Exceptions;

using bradato.epreport;

namespace axTrans.Map
{
	public class axMapHL7Adapter : axMapAdapter
	{
		public				axMapHL7Adapter()
		{
		}



		public override   bool		ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{	
			axMapFileMsg	msg = (axMapFileMsg)root;
			Open(strFileName);

			int nLen = m_strBuff.Length;
			int nStart = -1;
			if(nLen < 90)
				return false;
			for(int i = 0; i<90 && i+2<nLen; i++)
			{
				if(m_strBuff[i] == 'M' && m_strBuff[i+1] == 'S' && m_strBuff[i+2] == 'H')
				{
					nStart = i;
					break;
				}
			}
			if(nStart < 0)
				return false;
			msg.UseSep = true;
			// The character right after MSH is the field separator, so "MSH|^~\&" gives '|'.
			msg.InternElementSep = m_strBuff[nStart+3].ToString();
			msg.InternSegmentSep = "\r";
			msg.InternSubElementSep = "^";
			msg.InternSubElementSep2 = "~";
			msg.InternEscapeCharacter = "\\";
			msg.Filter = "#10";
			char chElSep = m_strBuff[nStart+3];
			char chSegSep = '\r';
			// A last segment without its carriage return ends at the end of the file.
			if(m_strBuff[nLen-1] != chSegSep && m_strBuff[nLen-1] != '\n')
			{
				m_strBuff += chSegSep;
				nLen++;
			}

			nStart = 0;
			for(int i = 0; i<nLen; i++)
			{
				if(m_strBuff[i] == chSegSep)
				{
					axMapSegment	segment = null;
					bool			bDup = false;
					int j;
					for(j=0; j<7; j++)
					{
						if(m_strBuff[nStart+j] == chSegSep || m_strBuff[nStart+j] == chElSep)
						{
							int nAdd = 0;
							// Only one leading LF is skipped, so in CRLF text the CR ends a
							// segment and "\nPID|..." still gives the tag "PID".
							if(m_strBuff[nStart] == '\n')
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
					// "PID|1||123^^^H\r" gives 3 elements: two at the separators after the tag and
					// one at the last character before the carriage return.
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
