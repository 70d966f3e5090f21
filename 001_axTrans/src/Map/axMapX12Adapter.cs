using System;
using axTrans;
using axTrans.Exceptions;

namespace axTrans.Map
{
	/// <summary>
	/// Builds a message map from a sample X12 file: one segment per distinct tag, with one element
	/// per element separator found in the first occurrence of that tag.
	/// </summary>
	public class axMapX12Adapter:axMapAdapter
	{
		public axMapX12Adapter()
		{
		}

		override public bool ImportMapObjects(String strFileName,axMapRoot root,axMapAdapterParams param)
		{
			axMapFileMsg msg = (axMapFileMsg)root;
			Open(strFileName);
			int nLen = m_strBuff.Length;

			int nStartIndex = -1;
			// Files shorter than 170 characters are rejected before any indexing, so the fixed
			// offsets read below stay inside the buffer.
			if(nLen<170)
				return false;

			// The ISA tag must begin within the first 50 characters; a file without it is not
			// treated as X12.
			for(int n=0;n<50;n++)
			{
				if(m_strBuff[n]=='I' && m_strBuff[n+1]=='S' && m_strBuff[n+2]=='A')
				{
					nStartIndex = n;
					break;
				}
			}
			if(nStartIndex<0)
				return false;

			msg.UseSep = true;
			// The separators are read at fixed offsets 103, 104 and 105 past the start of ISA.
			msg.InternElementSep = m_strBuff[nStartIndex+103].ToString();
			msg.InternSubElementSep = m_strBuff[nStartIndex+104].ToString();
			msg.InternSegmentSep = m_strBuff[nStartIndex+105].ToString();

			char cElementSep = m_strBuff[nStartIndex+103];
			char cSegmentSep = m_strBuff[nStartIndex+105];

			nStartIndex = 0;
			for(int nEnd=0;nEnd<nLen;nEnd++)
			{
				if(m_strBuff[nEnd]==cSegmentSep)
				{
					axMapSegment mapSeg = null;
					int nTag=0;
					// A tag is taken to be at most 6 characters; if no separator turns up in the
					// first 7 positions, mapSeg stays null and no elements are added.
					for(;nTag<7;nTag++)
					{
						if(m_strBuff[nStartIndex+nTag]==cSegmentSep || m_strBuff[nStartIndex+nTag]==cElementSep)
						{
							int nEscape=0;
							// Up to two leading CR or LF characters are skipped, so line breaks
							// after a segment terminator do not become part of the tag.
							if(m_strBuff[nStartIndex]=='\r' || m_strBuff[nStartIndex]=='\n')
								nEscape ++;
							if(m_strBuff[nStartIndex+1]=='\r' || m_strBuff[nStartIndex+1]=='\n')
								nEscape ++;
							if((nTag-nEscape)<1)
							{
								break;
							}
							String strSegmName = m_strBuff.Substring(nStartIndex+nEscape,nTag-nEscape);
							// Only the first occurrence of a tag defines its elements; later
							// segments with the same tag are skipped.
							if(!Exists(strSegmName))
							{
								mapSeg = new axMapSegment();
								mapSeg.Name = strSegmName;
								mapSeg.InternStartTag = strSegmName;
								msg.Add(mapSeg);
								Add(strSegmName);
							}
							break;
						}
					}
					nStartIndex += nTag;
					
					int nElementNumber=0;
					while(mapSeg!=null && nStartIndex+2<nLen && m_strBuff[nStartIndex]!=cSegmentSep)
					{
						nStartIndex ++;
						if(m_strBuff[nStartIndex]==cElementSep || m_strBuff[nStartIndex+1]==cSegmentSep)
						{
							nElementNumber ++;
							axMapElement mapElem = new axMapElement();
							mapElem.Name = "Element "+nElementNumber.ToString();
							mapSeg.Add(mapElem);
						}
					}
					// The next segment always starts just past this terminator, whatever the
					// element scan consumed.
					nStartIndex = nEnd+1;
				}
			}

			return true;
		}
	}
}
