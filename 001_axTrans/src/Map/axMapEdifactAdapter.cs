using axTrans.Exceptions;

namespace axTrans.Map
{
	public class axMapEdifactAdapter : axMapAdapter
	{
		public axMapEdifactAdapter()
		{
		}
		
		public override bool ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			axMapFileMsg msg = (axMapFileMsg)root;

			Open(strFileName);
			int bufflen = m_strBuff.Length;
			
			int unapos = -1;
			if (bufflen < 10)
				return false;
			
			//find UNA
			for(int i=0; i<50; i++)
			{
				if (m_strBuff[i]=='U' && m_strBuff[i+1]=='N' && m_strBuff[i+2]=='A')
				{
					unapos = i;
					break;
				}
			}

			if (unapos < 0)
				return false;

			//found UNA, parse separators
			msg.UseSep			=true;
			msg.InternElementSep=m_strBuff[unapos+4].ToString();
			msg.InternSegmentSep=m_strBuff[unapos+8].ToString();
			
			char chsep	= m_strBuff[unapos+4];
			char chterm	= m_strBuff[unapos+8];
			
			int bpos = 0;
			for(int i=0; i<bufflen; i++)
			{
				if (m_strBuff[i] == chterm)
				{
					//add segment:
					axMapSegment segment=null;
					int j=0;
					for(; j<7; j++)
					{
						if (m_strBuff[bpos+j] == chterm || m_strBuff[bpos+j] == chsep)
						{
							int off	 = 0;
							if (m_strBuff[bpos] == '\r' || m_strBuff[bpos] == '\n')
								off++;
							if (m_strBuff[bpos+1] == '\r' || m_strBuff[bpos+1] == '\n')
								off++;

							if (j-off < 1)
							{
								break;
							}
							
							string strNodeName	=m_strBuff.Substring(bpos+off, j-off);
							if (!Exists(strNodeName))
							{
								//add new segment:
								segment				=new axMapSegment();
								segment.Name		=strNodeName;
								segment.InternStartTag=strNodeName;
								msg.Add(segment);
								Add(strNodeName);
							}
							break;
						}
					}
					
					bpos += j;
					
					int elmnum=0;
					while(segment!=null && bpos+2<bufflen && m_strBuff[bpos]!=chterm)
					{
						bpos++;
						//add element:
						if (m_strBuff[bpos]==chsep || m_strBuff[bpos+1]==chterm)
						{
							elmnum++;

							axMapElement element	=new axMapElement();
							element.Name			="Element "+elmnum;
							segment.Add(element);
						}
					}
					
					bpos=i+1;
				}
			}
			
			return true;
		}
	}
}
