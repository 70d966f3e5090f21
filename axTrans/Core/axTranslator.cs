/*
 * Stores mapped values into IDF frames and writes those frames out as segment and element text.
 * AddData applies the map root's null, trim and case settings, runs ExtraFunctions, records a view
 * copy, and hands the value to the object's mappings, rotating among them for flat-output objects.
 * WriteFile walks the map for each frame, counts segments that are not envelope segments, pulls
 * values back with idfFrame.Next, passes them through ExtraFunctions and AddEscape, and appends
 * tags and elements to a buffer that is flushed to the writer. Segment counters, the flat-output
 * rotation and the mandatory table are instance state shared across these calls.
 */
using System;
using System.Xml;
using System.Text;
using System.Collections;
using axTrans.Exceptions;
using axTrans.Map;
using axTrans.Plugin;

namespace axTrans.Core
{
	public abstract partial class axTranslator
	{
		protected static readonly string m_version = "2.0";

		private viScriptEngine m_scriptEngine;
		private axInputParams m_prInput;
		
		public axTranslator(axInputParams prInput, axMapRoot mapRoot, axPluginEngine plEngine, viScriptEngine scriptEngine)
		{
			m_prInput = prInput;
			m_mapRoot = mapRoot;
	    m_plEngine = plEngine;
			m_scriptEngine = scriptEngine;
			// Copied once here, so later changes to the map root's settings do not affect this
			// translator.
			m_enTrimSpaces = mapRoot.TrimSpaces;
			m_enChangeCase = mapRoot.ChangeCase;
			m_enNullValues = mapRoot.NullValues;

			// Envelope segments of X12 and EDIFACT go into ignorableTable so that WriteFile writes
			// them but never adds them to m_nSegmentCount, which feeds the SE and UNT counts.
			String[] arrEnvelopeSegs = { "ISA", "GS", "GE", "IEA", "UNA", "UNB", "UNG", "UNE", "UNZ" };
			foreach (string seg in arrEnvelopeSegs)
				ignorableTable.Add( seg, seg );
		}

		
		/// <summary>
		///  Gets the version of the translation engine
		/// </summary>
		public static string Version
		{
			get
			{
				return m_version;
			}
		}



		/// <summary>
		/// True only for the fifteen nested-item condition types listed; any other ConditionType
		/// gives false.
		/// </summary>
		protected bool IsCondition(axMapSegment mapSegm)
		{
			return mapSegm.ConditionType == axConditionType.FirstNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.SecondNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.ThirdNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.FourthNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.FifthNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.SixthNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.SeventhNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.EighthNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.NinthNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.FirstNestedItemStartsWith
				|| mapSegm.ConditionType == axConditionType.FirstAndSecondNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.FirstNestedItemContains
				|| mapSegm.ConditionType == axConditionType.TenthNestedItemEqualsTo
			    || mapSegm.ConditionType == axConditionType.EleventhNestedItemEqualsTo
			    || mapSegm.ConditionType == axConditionType.TwelfthNestedItemEqualsTo;
		}
		
		/// <summary>
		/// Returns the 1-based position of the nested item a condition tests:
		/// FirstAndSecondNestedItemEqualsTo gives 2, and StartsWith, Contains, First or any
		/// unlisted type fall through to 1.
		/// </summary>
		protected int GetConditionByNumber(axMapSegment mapSegm)
		{
			int nIndex = 1;
			if (mapSegm.ConditionType == axConditionType.SecondNestedItemEqualsTo
				|| mapSegm.ConditionType == axConditionType.FirstAndSecondNestedItemEqualsTo) 
				nIndex = 2;
			if (mapSegm.ConditionType == axConditionType.ThirdNestedItemEqualsTo) 
				nIndex = 3;
			if (mapSegm.ConditionType == axConditionType.FourthNestedItemEqualsTo) 
				nIndex = 4;
			if (mapSegm.ConditionType == axConditionType.FifthNestedItemEqualsTo) 
				nIndex = 5;
			if (mapSegm.ConditionType == axConditionType.SixthNestedItemEqualsTo) 
				nIndex = 6;
			if (mapSegm.ConditionType == axConditionType.SeventhNestedItemEqualsTo) 
				nIndex = 7;
			if (mapSegm.ConditionType == axConditionType.EighthNestedItemEqualsTo) 
				nIndex = 8;
			if (mapSegm.ConditionType == axConditionType.NinthNestedItemEqualsTo) 
				nIndex = 9;
			if (mapSegm.ConditionType == axConditionType.TenthNestedItemEqualsTo) 
				nIndex = 10;
			if (mapSegm.ConditionType == axConditionType.EleventhNestedItemEqualsTo) 
				nIndex = 11;
			if (mapSegm.ConditionType == axConditionType.TwelfthNestedItemEqualsTo) 
				nIndex = 12;
			return nIndex;
		}
		
		/// <summary>
		/// Condition may hold alternatives separated by commas, and the result is true as soon as
		/// one matches: "AB,CD" against "CD" matches the second. Spaces around commas are not
		/// trimmed, so with "AB, CD" the second alternative is " CD".
		/// </summary>
		protected bool CheckCondition(axMapSegment mapSegm, String strCondData)
		{
			bool bRes = false;

			string[] allCond = mapSegm.Condition.Split( new Char[]{','} );
			foreach( string strCond in allCond )
			{
				if ( mapSegm.ConditionType == axConditionType.FirstNestedItemStartsWith )
					bRes = strCondData.StartsWith(strCond);
				else if ( mapSegm.ConditionType == axConditionType.FirstNestedItemContains )
					bRes = strCondData.IndexOf(strCond) > -1;
				else
					bRes = strCond == strCondData;
				if ( bRes )
					return true;
			}
			return bRes;
		}

		/// <summary>
		/// Null policy: Ignore drops null, TreatNullAsBlankValues turns null into "", and
		/// TreatBlankAsNullValues drops both null and "". The value is stored under the current
		/// m_nProcSeq, which advances only afterwards, so starting from -1 the first value gets -1
		/// and the next gets 0.
		/// </summary>
		public void AddData(axIDFTable idfTable, axIDFFrame idfFrame, axMapObject mapObj, string strData, int nPosition )
		{
			if ( m_enNullValues == axNullValues.Ignore && strData == null )
				return;
			else if ( m_enNullValues == axNullValues.TreatNullAsBlankValues && strData == null )
				strData = "";
			else if ( m_enNullValues == axNullValues.TreatBlankAsNullValues && (strData == null | strData == "") )
				return;
			AddDataToIDF(idfTable, idfFrame, mapObj, strData, nPosition );
			m_nProcSeq++;
		}
		/// <summary>
		/// Same null policy, but the caller's sequence replaces m_nProcSeq and is not advanced, so
		/// several values can share it; a later call of the other overload reuses it once before
		/// advancing.
		/// </summary>
		public void AddData(axIDFTable idfTable, axIDFFrame idfFrame, axMapObject mapObj, string strData, long nProcSeq, int nPosition )
		{
			if ( m_enNullValues == axNullValues.Ignore && strData == null )
				return;
			else if ( m_enNullValues == axNullValues.TreatNullAsBlankValues && strData == null )
				strData = "";
			else if ( m_enNullValues == axNullValues.TreatBlankAsNullValues && (strData == null | strData == "") )
				return;
			m_nProcSeq = nProcSeq;
			AddDataToIDF(idfTable, idfFrame, mapObj, strData, nPosition );
		}
		private void AddDataToIDF(axIDFTable idfTable, axIDFFrame idfFrame, axMapObject mapObj, string strData, int nPosition )
		{
			bool bFlatOutput = false;
			bool bFlatFound = false;
			int nFlatIndex = 0;

			// Only the space character is trimmed; tabs and other white space stay.
			if ( m_enTrimSpaces == axTrimSpaces.Left)
				strData = strData.TrimStart(new Char[]{' '});
			else if ( m_enTrimSpaces == axTrimSpaces.Right)
				strData = strData.TrimEnd(new Char[]{' '});
			else if ( m_enTrimSpaces == axTrimSpaces.LeftAndRight)
			{
				strData = strData.TrimStart(new Char[]{' '});
				strData = strData.TrimEnd(new Char[]{' '});
			}
			// With trimming on under the Ignore policy, a value that trims to empty is dropped, so
			// an all-space field is treated like a missing one.
			if ( m_enTrimSpaces != axTrimSpaces.None && m_enNullValues == axNullValues.Ignore &&
				(strData == null || strData.Length == 0) )
				return;

			if ( m_enChangeCase == axChangeCase.AllUpperCase )
			    strData = strData.ToUpper();
			else if ( m_enChangeCase == axChangeCase.AllLowerCase )
			    strData = strData.ToLower();
			// Runs after trimming and case change, so counters, formats, plugins and scripts see
			// the normalised value, and their output is not trimmed again.
			strData = ExtraFunctions( mapObj, strData, nPosition);

			// The view copy is stored whole with part 0, even when mappings below take only a
			// sub-element.
			AddForView(idfTable, mapObj.Id, strData, m_nProcSeq,0);


			// Clears the rotation of every flat-output object, not just this one, so each of them
			// restarts at its first mapping.
			if ( mapObj.SpecialInstruction == axSpecialInstruction.FlatOutputInline )
			{
				m_tabFlatOutput.Clear();
			}
			// FlatOutput hands each successive value to one mapping in turn instead of to all of
			// them; the next index is kept per map object Id.
			if ( mapObj.SpecialInstruction == axSpecialInstruction.FlatOutput )
			{
				bFlatOutput = true;
				if ( m_tabFlatOutput.ContainsKey(mapObj.Id) )
				{
					bFlatFound = true;
					nFlatIndex = (int)m_tabFlatOutput[mapObj.Id];
				}
			}
			int i=0;
			for( IEnumerator enMapping = mapObj.GetMappedEnumerator(); enMapping.MoveNext(); )
			{
				axMapMapping mmptr = (axMapMapping)enMapping.Current;
				// A null value from ExtraFunctions stores nothing, but the flat rotation below
				// still advances.
				if ( strData != null  && (!bFlatOutput || bFlatOutput && i == nFlatIndex))
					if ( mmptr.PartFrom > 0 )
					{
						// PartFrom above zero selects one 1-based sub-element of the value; PartTo
						// is passed on as the target part.
						String strElement = ExtractSubElement(strData, mmptr.PartFrom);
						idfFrame.Add(mmptr.Id, strElement, m_nProcSeq, mmptr.PartTo);
					}
					else
					{
						idfFrame.Add(mmptr.Id, strData, m_nProcSeq, mmptr.PartTo);
					}
				i++;
			}
			// With three mappings successive values go to mapping 0, 1, 2 and then 0 again,
			// because index 2 equals i-1 and wraps.
			if ( nFlatIndex == i-1 ) nFlatIndex = 0; else nFlatIndex++;
			if ( bFlatOutput )
			{
				if ( bFlatFound )
					m_tabFlatOutput[mapObj.Id] = nFlatIndex;
				else
					m_tabFlatOutput.Add(mapObj.Id, nFlatIndex);
			}
		}

		/// <summary>
		/// Returns the nPartFrom-th sub-element (1-based), starting a new part at each unescaped
		/// first character of either sub-element separator. The escape character, '?' unless the
		/// map defines one, is dropped and makes the next character literal: with ':' and part 2,
		/// "A:B?:C:D" gives "B:C". A part beyond the last separator gives "", and maps other than
		/// file messages get the value back whole.
		/// </summary>
		private String ExtractSubElement(string strData, int nPartFrom)
		{
			// Skip all elements until the specified element is found
			if (m_mapRoot is axMapFileMsg)
			{
				axMapFileMsg fmap = (axMapFileMsg)m_mapRoot;
				String strSubElemSep = fmap.DetectedSubElementSep;
				String strSubElemSep2 = fmap.SubElementSep2;
				if (strSubElemSep != null || strSubElemSep2 != null)
				{
					String out_value = "";
					int count = 1;
					char esc = '?';
					if ( m_mapRoot is axMapFileMsg )
					{
						axMapFileMsg fmsgmap = (axMapFileMsg)m_mapRoot;
						if ( fmsgmap.EscapeCharacter != null && fmsgmap.EscapeCharacter.Length > 0 )
							esc = fmsgmap.EscapeCharacter[0];
					}
					bool escaped = false;
					for (int i=0; i<strData.Length; i++)
					{
						if (esc == strData[i] && !escaped)
						{
							escaped = true;
							continue;
						}
						if (!escaped && strSubElemSep != null && strSubElemSep.Length > 0 && strSubElemSep[0] == strData[i])
							count++;
						else if (!escaped && strSubElemSep2 != null && strSubElemSep2.Length > 0 &&  strSubElemSep2[0] == strData[i])
							count++;
						else
							if ( count == nPartFrom )
								out_value += strData[i];
						// Cleared after every kept or counted character, so an escape affects only
						// the next character and "??" yields one literal '?'.
						escaped = false;
					}
					return out_value;
				}
				else
					throw new axMapException("SubElementSep or SubElementSep2 property must be defined for the map root");
			}
			return strData;
		}

		/// <summary>
		/// Reports whether the frame has data at or below the current map object. A mandatory
		/// object without data is reported as found once, so the writer still emits it, and is
		/// recorded in m_tabMandTable; later visits return false until some search finds data and
		/// clears the table and count.
		/// </summary>
		private bool SearchDataBelow(axMapRoot.axMapEnumerator enMap, axIDFFrame idfFrame)
		{
			axMapObject mapObj = (axMapObject)enMap.Current;
			bool bRes = enMap.DeepSearch( idfFrame, mapObj );
			if ( bRes == true )
			{
				m_tabMandTable.Clear();
				m_nMandatoryCount = 0;
			}
			else 
				if ( mapObj.GetMandatory() && !m_tabMandTable.ContainsKey(mapObj.Id) )
				{
					m_tabMandTable.Add( mapObj.Id, mapObj );
					m_nMandatoryCount++;
					return true;
				}
			return bRes;
		}
		/// <summary>
		/// Searches without touching the mandatory table or count.
		/// </summary>
		private bool SearchDataBelowStateless(axMapRoot.axMapEnumerator enMap, axIDFFrame idfFrame)
		{
			axMapObject mapObj = (axMapObject)enMap.Current;
			bool bRes = enMap.DeepSearchStateless( idfFrame, mapObj );
			return bRes;
		}

		/// <summary>
		/// Applies, in this order, the special function, the MustEqualTo check, the sequence, the
		/// format, the plugin function and the script; each stage gets the previous stage's output,
		/// so a sequence replaces a produced count and a script sees formatted text. nPosition is
		/// used only in exceptions.
		/// </summary>
		protected String ExtraFunctions( axMapObject mapObj, string strData, int nPosition )
		{
			int nDiff;
			switch (mapObj.GetSpecialFunction())
			{
				case axSpecialFunction.None:
				{
					break;
				}
				case axSpecialFunction.ProduceSECount:
				{
					// WriteFile raises m_nSegmentCount before a segment's elements are produced,
					// so the count includes the segment that holds this element.
					strData = m_nSegmentCount.ToString();
					break;
				}
				case axSpecialFunction.ProduceUNTCount:
				{
					strData = m_nSegmentCount.ToString();
					break;
				}
				case axSpecialFunction.ProduceMultipleSECount:
				{
					// Counts segments since the previous multiple count and moves the offset, so
					// each group reports its own size: count 10 after an offset of 4 gives "6",
					// and the offset becomes 10.
					nDiff = m_nSegmentCount - m_nLastSegmentOffset;
					strData = nDiff.ToString();
					m_nLastSegmentOffset = m_nSegmentCount;
					break;
				}
				case axSpecialFunction.ProduceMultipleUNTCount:
				{
					nDiff = m_nSegmentCount - m_nLastSegmentOffset;
					strData = nDiff.ToString();
					m_nLastSegmentOffset = m_nSegmentCount;
					break;
				}
				case axSpecialFunction.ResetCounts:
				{
					// Only resets the counters; the value passes through unchanged.
					m_nSegmentCount = 0;
					m_nLastSegmentOffset = 0;
					break;
				}
				case axSpecialFunction.ProduceSegmentCount:
				{
					strData = m_nSegmentCount.ToString();
					break;
				}
				case axSpecialFunction.DataTypeConversion:
				{
					try
					{
						// A missing value stays missing.
						if (strData != null)
						switch(mapObj.GetDataType())
						{
							// Parsing and ToString use the current culture and normalise the text:
							// "007" becomes "7" for Integer, while values outside the Int32 range
							// fail.
							case axDataType.Number:
								double nVal = Double.Parse(strData);
								strData = nVal.ToString();
								break;
							case axDataType.Integer:
								int iVal = Int32.Parse(strData);
								strData = iVal.ToString();
								break;
							default:
								break;
						}
					}
					catch(Exception)
					{
						// Any parse failure, overflow included, is reported with the item name and
						// position; the original exception is not kept.
						throw new axException(String.Format("Item : {0}. Error in data type conversion", mapObj.Name), nPosition);
					}
					break;
				}
				case axSpecialFunction.CurrentInputFile:
				{
					strData = m_prInput.CurrentInputFile;
					break;
				}
				case axSpecialFunction.CurrentOutputFile:
				{
					strData = m_prInput.CurrentOutputFile;
					break;
				}
				default:
				{
					break;
				}
			}

			if ( mapObj.ValidationType == axValidationType.MustEqualTo)
			{
				// Checked after the special function, so a produced value is compared, not the
				// input; a null value fails unless Validation is null too.
				if ( strData != mapObj.Validation )
					throw new axValidationException("Item: {0} is equal to: {1}", mapObj, strData, nPosition);
			}
			
			// A sequence replaces the value outright and discards the input.
			if (mapObj.GetSequence() != null && mapObj.GetSequence().Length > 0)
				strData = axSequencer.GetNext( m_mapRoot, mapObj );

			if (mapObj.GetFormat() != null && mapObj.GetFormat().Length > 0)
				strData = axFormatter.Format( mapObj, strData );

			if (mapObj.GetExternalFunction() != null && mapObj.GetExternalFunction().Length > 0)
			{
				axPluginCall pCall = new axPluginCall(m_plEngine, mapObj.GetExternalFunction()); 
				strData = pCall.Execute(mapObj.Id, strData, mapObj.GetParameters());
			}

			if (mapObj.GetScriptName() != null && mapObj.GetScriptName().Length > 0)
			{
				viScriptDef sDef = m_scriptEngine.FindScript(mapObj.GetScriptName());
				if (sDef == null)
					throw new axException(String.Format("Item : {0}. Unable to find script defined in Script property", mapObj.Name));
				// The script is loaded again for every value before Call; a false Load result
				// becomes an axException, and a non-string result makes the cast throw.
				if (m_scriptEngine.Load(sDef.Name, sDef.Code))
				{
					strData =  (string)m_scriptEngine.Call(sDef.Name, mapObj.Id, strData, false);
				}
				else
					throw new axException(String.Format("Item : {0}. Error in script execution", mapObj.Name));
			}
			return strData;
		}

		/// <summary>
		/// Both casts throw unless the writer is a file writer and the map root is a file-message
		/// map. Each frame is written on its own, with the segment counters reset for it.
		/// </summary>
		protected void WriteFile(axWriter outWriter, axIDFTable idfTable, axExpList expList)
		{
			axFileWriter flOutWriter = (axFileWriter)outWriter;
			axMapFileMsg fileMsgMap = (axMapFileMsg)m_mapRoot;
			// -------------------------------------
			// Our buffer for writing the output file 
			// -------------------------------------
			StringBuilder sbFileData = new StringBuilder( 12000 );

			// Rebuilt on each call from the first character of the internal segment, element and
			// second sub-element separators. When no internal escape character is defined,
			// whatever an earlier call set stays in place.
			_arrSep.Clear();

			if ( fileMsgMap.InternSegmentSep != null && fileMsgMap.InternSegmentSep.Length != 0 )
				_arrSep.Add(fileMsgMap.InternSegmentSep[0].ToString());
			if ( fileMsgMap.InternElementSep != null && fileMsgMap.InternElementSep.Length != 0 )
				_arrSep.Add(fileMsgMap.InternElementSep[0].ToString());
			if ( fileMsgMap.InternSubElementSep2 != null && fileMsgMap.InternSubElementSep2.Length != 0 )
				_arrSep.Add(fileMsgMap.InternSubElementSep2[0].ToString());
			if ( fileMsgMap.InternEscapeCharacter != null && fileMsgMap.InternEscapeCharacter.Length != 0 )
				_escapeCharacter = fileMsgMap.InternEscapeCharacter;

			foreach(axIDFFrame idfFrame in idfTable)
			{
				outWriter.Reopen();
				idfFrame.MapRoot = m_mapRoot;
				bool bSearchData = true;
				axMapSegment prevSegment = null;
				axMapRoot.axMapEnumerator enMap = (axMapRoot.axMapEnumerator)m_mapRoot.GetEnumerator();
				enMap.LoopingStyle = axLoopingStyle.enDataSearch;
				m_nSegmentCount = 0;
				m_nLastSegmentOffset = 0;

				// For XML a segment's own value is held here raw by segment Id and appended,
				// escaped, right after that segment's GetSegmEndTag1 output.
				Hashtable xmlValues = new Hashtable();
				// The flag passed in is the previous step's search result; the loop ends when
				// MoveCycle returns false or the enumerator reports Complete.
				while (enMap.MoveCycle(bSearchData, false))
				{
					axMapObject mapObj = (axMapObject)enMap.Current;
					
					if (enMap.Complete)
					{
						// -------------------------------------------
						// We're done.  Get out.
						// -------------------------------------------
						break;
					}

					bSearchData = SearchDataBelow( enMap, idfFrame );
					// With HasElementAlways set, an element that the stateful search found empty
					// gets a second, stateless search.
					if (!bSearchData && mapObj is axMapElement && fileMsgMap.HasElementAlways())
						bSearchData = SearchDataBelowStateless( enMap, idfFrame );
					if ( bSearchData || enMap.Backed ) 
					{
						if(mapObj is axMapSegment )
						{
							axMapSegment mapSegment = (axMapSegment)mapObj;
							// Envelope segments are written but not counted, and a segment without
							// data is not counted either.
							if ( bSearchData && ignorableTable.ContainsKey(mapSegment.StartTag) == false )
							{
								m_nSegmentCount++;
							}
							// A segment whose first end tag is still pending (Tagged false) is
							// closed before the next segment's output; for XML its held value
							// follows.
							if ( !enMap.Tagged && ( enMap.Backed || prevSegment != null ) )
							{
								sbFileData.Append( fileMsgMap.GetSegmEndTag1( prevSegment) );
								if (fileMsgMap.isXML() && xmlValues.ContainsKey(prevSegment.Id))
									sbFileData.Append(AddEscape((String)xmlValues[prevSegment.Id]));
								enMap.Tagged = true;
							}
							prevSegment = mapSegment;
							// A segment without items is written complete in one step, start tag,
							// value and end tag, and only when it has data. Only XML closes its
							// start tag (">") before the value; other types end with the terminator.
							if ( mapSegment.ItemsCount == 0 && bSearchData )
							{
								String strSegData = idfFrame.Next( mapSegment, mapSegment.Id, fileMsgMap.SubElementSep, _escapeCharacter, true );
								// The position is the offset in the current unflushed buffer,
								// which restarts at 0 after each synchronous flush.
								strSegData = ExtraFunctions( mapSegment, strSegData, sbFileData.Length);
								if ( strSegData != null )
								{
									sbFileData.Append( fileMsgMap.GetSegmStartTag(mapSegment) );
									if (!fileMsgMap.isXML())
										sbFileData.Append(AddEscape(strSegData));
									// prevSegment was just set to this segment, so this closes its
									// own start tag.
									sbFileData.Append( fileMsgMap.GetSegmEndTag1( prevSegment) );
									if (fileMsgMap.isXML() && xmlValues.ContainsKey(mapSegment.Id))
										sbFileData.Append(AddEscape((String)xmlValues[mapSegment.Id]));
									AddForView(idfTable, mapSegment.Id, AddEscape(strSegData), idfFrame.GetProcSeq(),0);
									if (fileMsgMap.isXML())
										sbFileData.Append(AddEscape(strSegData));
									sbFileData.Append( fileMsgMap.GetSegmEndTag2( mapSegment ) );
									enMap.Tagged = true;
								}
							}
							else
							{
								// Backed closes this segment with its second end tag; if it now
								// has no data, prevSegment is cleared so no first end tag is
								// written for it later.
								if ( enMap.Backed )
								{
									sbFileData.Append( fileMsgMap.GetSegmEndTag2( mapSegment ) );
									if ( !bSearchData )
										prevSegment = null;
								}
								if ( bSearchData )
								{
									sbFileData.Append( fileMsgMap.GetSegmStartTag(mapSegment) );
									String strSegData = idfFrame.Next( mapSegment, mapSegment.Id, fileMsgMap.SubElementSep, _escapeCharacter, true );
									strSegData = ExtraFunctions( mapSegment, strSegData, sbFileData.Length);
									AddForView(idfTable, mapSegment.Id, AddEscape(strSegData), idfFrame.GetProcSeq(),0);
									if (strSegData != null)
									{
										if (!fileMsgMap.isXML())
											sbFileData.Append(AddEscape(strSegData));
										else
										{
											// Removed first because Hashtable.Add throws on a
											// duplicate key; the latest value wins.
											if (xmlValues.ContainsKey(mapSegment.Id))
												xmlValues.Remove(mapSegment.Id);
											xmlValues.Add(mapSegment.Id, strSegData);
										}
									}
									else
										xmlValues.Remove(mapSegment.Id);
									// Marks the first end tag as pending, to be written when the
									// next segment arrives.
									enMap.Tagged = false;
								}
							}
						}
						if (mapObj is axMapElement)
						{
							axMapElement elementObj = (axMapElement)mapObj;
							String strEleData = idfFrame.Next( mapObj, elementObj.Id, fileMsgMap.SubElementSep, _escapeCharacter, true );
							strEleData = ExtraFunctions( mapObj, strEleData, sbFileData.Length);
							if (strEleData != null)
							{
								// Fixed-length values are padded or cut to exactly Length before
								// escaping: with Length 5 and left pad '0', "42" gives "00042" and
								// "ABCDEFG" gives "ABCDE". An empty PadCharacter means space.
								if (elementObj.FixedLength)
								{
									if ( strEleData.Length < elementObj.Length)
									{
										char padCharacter = elementObj.PadCharacter.Length == 0 ? ' ' : elementObj.PadCharacter[0];
										if ( elementObj.PadType == axPadType.Right)
											strEleData = strEleData.PadRight( elementObj.Length, padCharacter );
										else
											strEleData = strEleData.PadLeft( elementObj.Length, padCharacter );
									}
									else
										strEleData = strEleData.Substring( 0, elementObj.Length );
								}
								AddForView(idfTable, elementObj.Id, AddEscape(strEleData), idfFrame.GetProcSeq(),0);
								sbFileData.Append( fileMsgMap.FormatElement(elementObj, AddEscape(strEleData) ) );
							}
							else
							{
								// A null element still writes an empty formatted element, which
								// keeps later elements in their places.
								AddForView(idfTable, elementObj.Id, strEleData, idfFrame.GetProcSeq(),0);
							    sbFileData.Append( fileMsgMap.FormatElement(elementObj, String.Empty ) );
							}
						}
					}
					// Synchronous writers get the buffer after every map step; others get it once
					// per frame, after the loop.
					if ( outWriter.Protocol == axAccessProtocol.Synchronic && sbFileData.Length > 0)
					{
						flOutWriter.Buffer = sbFileData.ToString();
						sbFileData = null;
						sbFileData = new StringBuilder( 12000 );
						flOutWriter.Write();
					}
				}
				if ( outWriter.Protocol != axAccessProtocol.Synchronic && sbFileData.Length > 0)
				{
					flOutWriter.Buffer = sbFileData.ToString();
					sbFileData = null;
					sbFileData = new StringBuilder( 12000 );
					flOutWriter.Write();
				}
			}
		}
		/// <summary>
		/// Envelope segment tags keyed by themselves; filled by the constructor and afterwards only
		/// looked up.
		/// </summary>
		private Hashtable ignorableTable = new Hashtable();
		

		public void AddForView( axIDFTable idfTable, int nId, string strData, long nProcSeq, int nPart )
		{
			idfTable.AddForView( nId, strData, nProcSeq, nPart );
		}

		/// <summary>
		/// First prefixes each separator in _arrSep with the escape character: with '?' and '+',
		/// "a+b" becomes "a?+b". Nothing is escaped this way until WriteFile has set both. Then,
		/// for XML maps, the five XML special characters become entities, except in text containing
		/// "xml version", which passes unchanged.
		/// </summary>
		public String AddEscape(String data)
		{
			if ( data != null && _escapeCharacter != null )
			{
				foreach( string sep in _arrSep )
				{
					string esc = _escapeCharacter + sep;
					data = data.Replace(sep, esc);
				}
			}
			if ( data != null && data.Length > 0 && 
				data.IndexOf("xml version") == -1 && 
				m_mapRoot.TransType == axTransType.Xml )
			{
				StringBuilder sb = new StringBuilder();
				for( int i=0; i<data.Length;i++ )
				{
					if ( data[i] == '\'' )
						sb.Append("&apos;");
					else if ( data[i] == '\"' )
						sb.Append("&quot;");
					else if ( data[i] == '>' )
						sb.Append("&gt;");
					else if ( data[i] == '<' )
						sb.Append("&lt;");
					else if ( data[i] == '&' )
					{
						// An ampersand already followed by "amp;" or "#" is kept as is, so escaped
						// text or a character reference is not escaped twice; a lone trailing
						// ampersand always becomes "&amp;".
						if ( !(i+1<data.Length) )
							sb.Append("&amp;");
						else
							if ( !(data[i+1] == '#') )
							{
								// "a & b" becomes "a &amp; b", while "&amp;" and "&#38;" stay as
								// they are.
								if ( !((i+4<data.Length) && data[i+1] == 'a' && data[i+2] == 'm' && data[i+3] == 'p' && data[i+4] == ';') )
									sb.Append("&amp;");
								else
									sb.Append(data[i]);
							}
							else
							sb.Append(data[i]);
					}
					else
						sb.Append(data[i]);
				}
				data = sb.ToString();
			}
			return data;
		}

		/// <summary>
		/// Defaults only; the constructor overwrites all three from the map root.
		/// </summary>
		private axTrimSpaces m_enTrimSpaces = axTrimSpaces.None;
		private axChangeCase m_enChangeCase = axChangeCase.None;
		private axNullValues m_enNullValues = axNullValues.Ignore;
		/// <summary>
		/// Null until WriteFile finds an internal escape character; while it is null, AddEscape
		/// escapes no separators.
		/// </summary>
		private string _escapeCharacter = null;
		private ArrayList _arrSep = new ArrayList();
		/// <summary>
		/// Sequence stored with each value; starts at -1 and is advanced only by the first AddData
		/// overload.
		/// </summary>
		protected long					m_nProcSeq = -1;
		/// <summary>
		/// Segment count at the last multiple SE or UNT count; reset per frame in WriteFile and by
		/// ResetCounts.
		/// </summary>
		protected int					m_nLastSegmentOffset = 0;

		/// <summary>
		/// Number of mandatory objects recorded without data since the last search that found data.
		/// </summary>
		protected int					m_nMandatoryCount = 0;
		/// <summary>
		/// Mandatory objects already reported once, keyed by map object Id.
		/// </summary>
		protected Hashtable				m_tabMandTable = new Hashtable();
		/// <summary>
		/// Maps a map object Id to the index of the mapping that receives its next flat-output
		/// value.
		/// </summary>
		protected Hashtable				m_tabFlatOutput = new Hashtable();
		
		
	}
}
