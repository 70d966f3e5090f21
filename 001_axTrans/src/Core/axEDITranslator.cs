using System;
using System.Collections;

using axTrans.Exceptions;
using axTrans.Plugin;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axEDITranslator.
	/// </summary>
	public class axEDITranslator : axTranslator
	{
		public axEDITranslator(axMapRoot mapRoot,axPluginEngine plEngine)
			: base(mapRoot,plEngine)
		{
					
		}
		public override void Write(axWriter outWriter, axIDFTable idfTable, axExpList expList)
		{			
			WriteFile(outWriter, idfTable, expList);			
		}
		public override void Read(axReader inReader, axIDFTable idfTable, axExpList expList)
		{				
			axFileReader reader = (axFileReader)inReader;
			reader.Read();
			
			axMapFileMsg mapRoot = (axMapFileMsg)m_mapRoot;
			
			axEDIMessage ediReader = new axEDIMessage();
			
			// Detection reads the separators from the file header; otherwise only the first
			// character of each configured separator is used, and an empty setting leaves the
			// reader's own value.
			if(mapRoot.AutoDetect){

				if(!ediReader.Detect(reader.Buffer))
					throw new axException("Unable to detect X12 separators, check header in your EDI file");
			}else{					
				// set sep
				if(mapRoot.InternSegmentSep.Length!=0)
					ediReader.SegmentSep =  mapRoot.InternSegmentSep[0];

				if(mapRoot.InternElementSep.Length!=0)
					ediReader.ElementSep = mapRoot.InternElementSep[0];

				if(mapRoot.InternSubElementSep.Length!=0)
					ediReader.SubElementSep = mapRoot.InternSubElementSep[0];

				if(mapRoot.InternEscapeCharacter!= null && mapRoot.InternEscapeCharacter.Length!=0)
					ediReader.EscapeCharacter = mapRoot.InternEscapeCharacter[0];		
			}
			ediReader.Read(reader.Buffer,expList);									
							
			axMapRoot.axMapEnumerator mapEnum = (axMapRoot.axMapEnumerator)m_mapRoot.GetEnumerator();
			mapEnum.LoopingStyle = axLoopingStyle.enSegmentTerminated;

			IEnumerator segEnum = ediReader.GetEnumerator();
			IEnumerator dataEnum = null;
			// Primes the segment enumerator so Current holds the first segment before the map walk
			// starts.
			segEnum.MoveNext();
			IEnumerator dataEnum2 = null;			
			bool bTest = true;			
			bool bEOF = false;
			axEDISegment eDISeg=null;			
			while(mapEnum.MoveCycle(bTest,false))			
			{
				// A finished cycle with no match means the current segment fits nowhere: report
				// it, skip it and resume from the last matched position.
				if(mapEnum.Complete)
				{   //post process needed of segment?
					if(mapEnum.HasBookmark)
						mapEnum.GotoBookmark();					

					expList.AddWarning(eDISeg.SegmentName + " segment out of sequence or not defined");
					
					if(!segEnum.MoveNext())
						bEOF = true;					
				}

				if(!bEOF)
					eDISeg = (axEDISegment)segEnum.Current;

				axMapObject curObj = (axMapObject)mapEnum.Current;
				if(curObj is axMapSegment)
				{					
					// Map segments left over after the input ends are ignored.
					if(bEOF)					
						return;
							
					axMapSegment eDIMapSeg = (axMapSegment)curObj;					
							
					if(eDISeg.SegmentName==eDIMapSeg.InternStartTag )
					{						
						if(eDIMapSeg.ConditionType == axConditionType.FirstNestedItemEqualsTo || eDIMapSeg.ConditionType == axConditionType.SecondNestedItemEqualsTo)
						{//check condition							
							IEnumerator eDISeg2 = eDISeg.GetEnumerator();
							IEnumerator eDIMapSeg2 = eDIMapSeg.GetEnumerator();
							// SecondNestedItemEqualsTo compares the second element with Condition,
							// FirstNestedItemEqualsTo the first.
							int loopNum=((eDIMapSeg.ConditionType==axConditionType.SecondNestedItemEqualsTo))?2:1;
							for(int i=0;i<loopNum;i++)
							{
								if( eDISeg2!=null && eDIMapSeg2.MoveNext() && eDISeg2.MoveNext() ) //both must be true
								{											
									if(loopNum==i+1) //last loop
									{
										string val = (string)eDISeg2.Current;
										bTest = (eDIMapSeg.Condition==val);										
									}
								}
								else
								{
									// A segment with too few elements fails the condition and is
									// not consumed.
									bTest = false;
									break;
								}
							}							
						}
						else
							bTest = true;												

						if(bTest)
						{
							AddData(idfTable,curObj,eDISeg.SegmentData);
							dataEnum = eDISeg.GetEnumerator(); 
							dataEnum2 = eDIMapSeg.GetEnumerator();				
									
							if(!segEnum.MoveNext())
								bEOF = true;
							
							bTest = true;
							// Marks the position that an unmatched segment returns to.
							mapEnum.SetBookmark(false);
						}
					}else
						bTest=false;					
				}
				if(curObj is axMapElement)										
				{				
					// Elements are mapped only while both the segment data and the map definition
					// have elements left.
					if(dataEnum!=null && dataEnum2.MoveNext() && dataEnum.MoveNext())
					{					
						AddData(idfTable,curObj,(string)dataEnum.Current);
						bTest = true;					
					}
					else
						bTest = false;					
				}				
			}
		
			
		}
		
		public override bool IsEOR()
		{		
			return true;
		}


	}
}
