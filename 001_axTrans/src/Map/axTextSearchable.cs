using System;
using axTrans.Exceptions;


namespace axTrans.Map
{
	/// <summary>
	/// Describes how to find a field in text: a start tag followed by one of two end tags, or a
	/// fixed length.
	/// </summary>
	public class axTextSearchable
	{
		private int m_nMinRepeat,m_nMaxRepeat;
		
		private String m_strStartTag="";
		private String m_strEndTag1="";
		private String m_strEndTag2="";
		private bool m_bFixedLen=false;
		private int m_nFixedLen=0;
		private axPadType m_enPadType=axPadType.Left;
		private String m_strPadChar=" ";
		
		public axTextSearchable()
		{
		}
		
		public axTextSearchable(axTextSearchable right)
		{
			m_strStartTag = right.m_strStartTag;
			m_strEndTag1 = right.m_strEndTag1;
			m_strEndTag2 = right.m_strEndTag2;
			m_bFixedLen = right.m_bFixedLen;
			m_nFixedLen = right.m_nFixedLen;
			m_enPadType = right.m_enPadType;
			m_strPadChar = right.m_strPadChar;
			m_nMinRepeat = right.m_nMinRepeat;
			m_nMaxRepeat = right.m_nMaxRepeat;
		}

		public axTextSearchable(
			System.Runtime.Serialization.SerializationInfo info, 
			System.Runtime.Serialization.StreamingContext context)
		{
			// The shared object counter is bumped before every key, so objects must be read back
			// in the same order they were written.
			axMapFile.IncObjCount();
			m_strStartTag = info.GetString("m_strStartTag"+axMapFile.GetObjCount());
			m_strEndTag1 = info.GetString("m_strEndTag1"+axMapFile.GetObjCount());
			m_strEndTag2 = info.GetString("m_strEndTag2"+axMapFile.GetObjCount());
			m_bFixedLen = info.GetBoolean("m_bFixedLen"+axMapFile.GetObjCount());
			m_nFixedLen = info.GetInt32("m_nFixedLen"+axMapFile.GetObjCount());
			m_enPadType = (axPadType)info.GetInt32("m_enPadType"+axMapFile.GetObjCount());
			m_strPadChar = info.GetString("m_strPadChar"+axMapFile.GetObjCount());
			m_nMinRepeat = info.GetInt32("m_nMinRepeat"+axMapFile.GetObjCount());
			m_nMaxRepeat = info.GetInt32("m_nMaxRepeat"+axMapFile.GetObjCount());
		}


		public virtual void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			axMapFile.IncObjCount();
			info.AddValue("m_strStartTag"+axMapFile.GetObjCount(),m_strStartTag);
			info.AddValue("m_strEndTag1"+axMapFile.GetObjCount(),m_strEndTag1);
			info.AddValue("m_strEndTag2"+axMapFile.GetObjCount(),m_strEndTag2);
			info.AddValue("m_bFixedLen"+axMapFile.GetObjCount(),m_bFixedLen);
			info.AddValue("m_nFixedLen"+axMapFile.GetObjCount(),m_nFixedLen);
			info.AddValue("m_enPadType"+axMapFile.GetObjCount(),(int)m_enPadType);
			info.AddValue("m_strPadChar"+axMapFile.GetObjCount(),m_strPadChar);
			info.AddValue("m_nMinRepeat"+axMapFile.GetObjCount(),m_nMinRepeat);
			info.AddValue("m_nMaxRepeat"+axMapFile.GetObjCount(),m_nMaxRepeat);
		}

		public String StartTag
		{
			get{return m_strStartTag;}
			set{m_strStartTag = value;}
		}

		public String EndTag1
		{
			get{return m_strEndTag1;}
			set{m_strEndTag1 = value;}
		}

		public String EndTag2
		{
			get{return m_strEndTag2;}
			set{m_strEndTag2 = value;}
		}

		public bool IsFixedLen
		{
			get{return m_bFixedLen;}
			set{m_bFixedLen = value;}
		}


		public int FixenLen
		{
			get{return m_nFixedLen;}
			set{m_nFixedLen = value;}
		}

		public int MinRepeat
		{
			get{return m_nMinRepeat;}
			set{m_nMinRepeat = value;}
		}

		public int MaxRepeat
		{
			get{return m_nMaxRepeat;}
			set{m_nMaxRepeat = value;}
		}

		public axPadType PadType
		{
			get{return m_enPadType;}
			set{m_enPadType = value;}
		}

		public String PadChar
		{
			get{return m_strPadChar;}
			set{m_strPadChar = value;}
		}
		
		public String GetContent(String strBuff,axDataLocation datLoc)
		{
			return strBuff.Substring(datLoc.DataStart,datLoc.DataEnd-datLoc.DataStart);
		}

		/// <summary>
		/// Returns null only when the start tag does not match at nOffset. Otherwise it returns the
		/// location found, running to nBoundary if no end tag is found.
		/// </summary>
		public axDataLocation Read(String strBuff,int nOffset,int nBoundary)
		{
			int nEnd=0;
			if(m_bFixedLen)
			{
				// Fixed length is clipped at nBoundary.
				nEnd = nOffset + m_nFixedLen;
				if(nEnd>=nBoundary)
					return new axDataLocation(nOffset,nBoundary,nOffset,nBoundary);
				else
					return new axDataLocation(nOffset,nEnd,nOffset,nEnd);
			}			

			for(;nEnd<m_strStartTag.Length;nEnd++)
			{
				if(nOffset+nEnd>=nBoundary)
					return null;
				if(m_strStartTag[nEnd]!=strBuff[nOffset+nEnd])
					return null;
			}

			int nEnd1=0;
			bool found = false;
			int nStart=0;
			int n3 = nOffset+nEnd;
			if(m_strEndTag1.Length>0)
			{
				for(;n3<nBoundary;n3++)
				{
					if(!found)
					{
						if(m_strEndTag1[0]==strBuff[n3])
						{
							found=true;
							nEnd1=0;
							nStart=n3;
						}
					}
					if(found)
					{
						// After a mismatch the scan resumes at the next character, so a match that
						// overlaps a partial one can be missed.
						if(m_strEndTag1[nEnd1]==strBuff[n3])
						{
							nEnd1++;

							if(nEnd1==m_strEndTag1.Length)
								return new axDataLocation(nOffset,n3,nOffset+nEnd,nStart);
						}
						else
						{
							found = false;
						}
					}
				}
			}

			// EndTag2 is tried only when EndTag1 is empty or not found.
			found = false;
			n3 = nOffset+nEnd;
			if(m_strEndTag2.Length>0)
			{
				for(;n3<nBoundary;n3++)
				{
					if(!found)
					{
						if(m_strEndTag2[0]==strBuff[n3])
						{
							found=true;
							nEnd1=0;
							nStart=n3;
						}
					}
					if(found)
					{
						if(m_strEndTag2[nEnd1]==strBuff[n3])
						{
							nEnd1++;

							if(nEnd1==m_strEndTag2.Length)
								return new axDataLocation(nOffset,n3,nOffset+nEnd,nStart);
						}
						else
						{
							found = false;
						}
					}
				}
			}

			return new axDataLocation(nOffset,nBoundary,nOffset+nEnd,nBoundary);
		}
	}
}
