using System;
using axTrans.Map;
using axTrans.Exceptions;
using axTrans.Plugin;

namespace axTrans.Core
{
	/// <summary>
	/// Base class for all translators.
	/// </summary>
	public abstract class axTranslator
	{
        /// <summary>
        /// Writers keep this pointing at the current parent loop of the map.
        /// </summary>
        protected axMapObject	m_mapLoop;			    // always to point to the correct parent
        protected int			m_nSegmentCount;

        protected axMapRoot     m_mapRoot;
        private axPluginEngine  m_plEngine;

        protected int m_nProcSeq       = 1;
        protected int m_nMandatoryCount = 0;

        protected System.Collections.Hashtable m_tabMandTable = new System.Collections.Hashtable();
        protected System.Collections.Hashtable m_tabFlatOutput = new System.Collections.Hashtable();

		public axTranslator(axMapRoot mapRoot, axPluginEngine plEngine)
		{
			m_mapRoot	= mapRoot;
            m_plEngine  = plEngine;
		}

		/// <summary>
		/// Subclasses implement reading, writing and end-of-record detection for one map type.
		/// </summary>
		public abstract void Read(axReader inReader, axIDFTable idfTable, axExpList expList);
		public abstract void Write (axWriter outWriter, axIDFTable idfTable, axExpList expList);
		public abstract bool IsEOR ();

        /// <summary>
        /// Special function used to add data to the IDF table.
        /// Since it will be called by all subclasses it must
        /// apply special operations to the data before it is added
        ///     1. Validation
        ///     2. ExternalFunction
        ///     3. Data Type Conversions
        /// </summary>
        public void AddData(axIDFTable idfTable, axMapObject mapObj, string strData)
        {
            bool bPreLit = false;
            bool bSubstract = false;
            int nPreLitVal = 0;

            // Special functions, validation, sequence, format and plug-in run before storing. The
            // view and the mapped outputs both receive the transformed value.
            strData = ExtraFunctions(mapObj, strData);

            // the view contains the translated data
            idfTable.AddForView(mapObj.Id, strData, 0);

            // FlatOutput sends each successive value of an item to only one of its mappings,
            // rotating through them. m_tabFlatOutput holds the index of the next mapping to use
            // for each item id.
            if (mapObj.SpecialInstruction == axSpecialInstruction.FlatOutput)
            {
                bPreLit = true;
                if (m_tabFlatOutput.ContainsKey(mapObj.Id))
                {
                    bSubstract = true;
                    nPreLitVal = (int)m_tabFlatOutput[mapObj.Id];
                }
            }

            // this is the actual output to be used in the export operation
            int nCount = 0;
            for (System.Collections.IEnumerator enMapping = mapObj.GetMappedEnumerator(); enMapping.MoveNext(); nCount++)
                if (!bPreLit || (bPreLit && nCount == nPreLitVal))
                {
                    axMapMapping mapping = (axMapMapping)enMapping.Current;
                    // PartFrom > 0 selects one sub-element of the value, counted from 1, instead
                    // of the whole string.
                    if (mapping.PartFrom > 0)
                    {
                        string strElem = this.ExtractSubElement(strData, mapping.PartFrom);
                        idfTable.Add(mapping.Id, strElem, m_nProcSeq, mapping.PartTo);
                    }
                    else
                        idfTable.Add(mapping.Id, strData, m_nProcSeq, mapping.PartTo);
                }

            // Advance the rotation and wrap to 0 after the last mapping. With three mappings, the
            // indexes go 0, 1, 2, 0 and so on.
            if (nPreLitVal == nCount-1)
                nPreLitVal = 0;
            else
                nPreLitVal ++;

            if (bPreLit)
                if (bSubstract)
                    m_tabFlatOutput[mapObj.Id] = nPreLitVal;
                else
                    m_tabFlatOutput.Add(mapObj.Id, nPreLitVal);

            // Each stored value gets its own processing sequence number, increasing across all
            // calls on this translator.
            m_nProcSeq ++;
        }

        /// <summary>
        /// Returns the nPartFrom-th piece of strData split on the first character of SubElementSep.
        /// For "A:B:C" with ":", part 2 gives "B", and a part past the end gives "". Roots that are
        /// not file messages get the whole string.
        /// </summary>
        private string ExtractSubElement(string strData, int nPartFrom)
        {
            // need to evaluate each map type
            if (m_mapRoot is axMapFileMsg)
            {
                axMapFileMsg fmRoot = (axMapFileMsg)m_mapRoot;

                string strSubElem = fmRoot.SubElementSep;

                if (strSubElem != null)
                {
                    string strRetVal = "";

                    int partCount = 1;

                    for (int i=0; i<strData.Length; i++)
                    {
                        if (strSubElem[0] == strData[i])
                            partCount ++;
                        else
                            if (partCount == nPartFrom)
                                strRetVal += strData[i];
                    }

                    return strRetVal;
                }
                else
                    throw new axMapException("SubElementSep property must be defined for the map root");
            }

            return strData;
        }

        /// <summary>
        /// Returns true when data exists below the current map object. A mandatory object with no
        /// data is also reported as true, once per id, so that it is still written.
        /// </summary>
        private bool SearchDataBelow(axMapRoot.axMapEnumerator enMap, axIDFTable idfTable)
        {
            // grab the parent first, since they are the ones who have parameters associated with them
            axMapObject mapChild, mapObj  = (axMapObject)enMap.Current;

            // Every run of consecutive mandatory-but-empty objects adds to this count. If it
            // passes 10000 without any data being found, the output is treated as an endless loop.
            if (m_nMandatoryCount > 10000)
                throw new axException("Infinite looping during export. All elements in segment can not be mandatory. Make at least one not mandatory.");

            // the reason its nessesary to do it this way is that if ANYTHING is found 
            // the mandatory elements are NOT suppposed to be materialized
            bool bStatus = enMap.DeepSearch(idfTable, mapObj);

            // something was found, clear table
            if (bStatus == true)
            {
                // Finding real data resets the mandatory tracking, so empty mandatory objects can
                // be written again later.
                m_tabMandTable.Clear();
                m_nMandatoryCount = 0;
            }
            else if (mapObj.Mandatory && !m_tabMandTable.ContainsKey(mapObj.Id))
            {
                m_tabMandTable.Add(mapObj.Id, mapObj);
                m_nMandatoryCount ++;
                bStatus = true;
            }

            return bStatus;
        }

        /// <summary>
        /// Steps are applied in a fixed order: special function, then MustEqualTo validation, then
        /// sequence, then format, then plug-in. Each step receives the output of the previous one.
        /// </summary>
        private string ExtraFunctions (axMapObject mapObj, string strData)
        {
            switch (mapObj.SpecialFunction)
            {
                case axSpecialFunction.None:
                    break;

                case axSpecialFunction.ProduceSECount:
                    // The segment count minus 2 is produced here, which presumably leaves out the
                    // header and trailer.
                    strData = (m_nSegmentCount-2).ToString();
                    break;

                case axSpecialFunction.ProduceSegmentCount:
                    strData = (m_nSegmentCount).ToString();
                    break;

                case axSpecialFunction.DataTypeConversion:
                {
                    try
                    {
                        double dbl;
                        int j;

                        // Parsing and reprinting normalises the text, so "007" becomes "7". Other
                        // data types pass through unchanged.
                        switch (mapObj.DataType)
                        {
                            case axDataType.Number:
                                dbl = double.Parse(strData);
                                strData = dbl.ToString();
                                break;

                            case axDataType.Integer:
                                j = int.Parse(strData);
                                strData = j.ToString();
                                break;
                        }
                    }
                    catch (Exception)
                    {
                        // Any parse failure, including null or empty input, is reported with the
                        // item name. The original exception is not kept.
                        throw new axException(string.Format("Item : {0}. Error in data type conversion",mapObj.Name));
                    }
                    break;
                }
            }

            // The check compares the value after the special function has run, so a generated
            // count must equal Validation exactly.
            if (mapObj.ValidationType == axValidationType.MustEqualTo && strData != mapObj.Validation)
                throw new axValidationException("Item: {0} is equal to: {1}",mapObj,strData);

            // A configured sequence replaces the incoming value completely.
            if (mapObj.Sequence != null && mapObj.Sequence.Length > 0)
                strData = axSequencer.GetNext(this.m_mapRoot,mapObj);

            if (mapObj.Format != null && mapObj.Format.Length > 0)
                strData = axFormatter.Format(mapObj,strData);

            // call any external functions for manipulation of
            if (mapObj.ExternalFunction != null && mapObj.ExternalFunction.Length > 0)
            {
                axPluginCall ai_plFunc = new axPluginCall(m_plEngine,mapObj.ExternalFunction);

                strData = ai_plFunc.Execute(mapObj.Id,strData,mapObj.Parameters);
            }

            return strData;
        }

        // implementations for particular reading. These routines
        // are broken out for easier readability.
        protected void WriteFile(axWriter outWriter, axIDFTable idfTable, axExpList expList)
        {
            // Both casts throw InvalidCastException unless the writer and the map are file-based.
            axFileWriter fileWriter		= (axFileWriter)outWriter;
            axMapFileMsg fileMsg         = (axMapFileMsg)m_mapRoot;

			System.Text.StringBuilder sbOut = new System.Text.StringBuilder();
			bool	bPut					= true;
			axMapSegment mapPrevSegm	= null;

            axMapRoot.axMapEnumerator enMap = (axMapRoot.axMapEnumerator)m_mapRoot.GetEnumerator();
            // The data-search looping style lets the enumerator skip branches that have no data,
            // based on bPut.
            enMap.LoopingStyle = axLoopingStyle.enDataSearch;

            // The count restarts for each write, so ProduceSegmentCount only counts segments
            // written in this call.
            m_nSegmentCount = 0;

			while (enMap.MoveCycle(bPut,false))
            {
                axMapObject mapObj = (axMapObject)enMap.Current;

                if (enMap.Complete)
                    /* terminated because of inability to write it. By passing data search
                     * there is no ability to check for for empty items. The only way to make
                     * sure this a total palm trool is to dump the data now before we blow up */
                    break;
                  
                // After 100000 segments the loop is treated as endless. The partial output is
                // flushed first so it can be inspected.
                if (m_nSegmentCount > 100000)
                {
                    fileWriter.Buffer = sbOut.ToString();
                    fileWriter.Write();
                    throw new axException("Infinite loop detected during output");
                }

                // 
                // determine if there is data
                //

                bPut = SearchDataBelow(enMap,idfTable);

                // below search sets backed = false
                if (bPut || enMap.Backed)
                {
                    // SEGMENT PROCEDURE
                    if (mapObj is axMapSegment)
                    {
                        axMapSegment mapSegm = (axMapSegment)mapObj;

                        // Only segments that are actually written add to the segment count.
                        // Segments visited only to close them on the way back do not.
                        if (bPut)
                            m_nSegmentCount ++; // only increment for segments that are written

                        // the tag has be tagged to the parent that is written, so if necessary
                        // write it before we write the new segment start tag
                        if (!enMap.Tagged && (enMap.Backed || mapPrevSegm != null))
                        {
                            sbOut.Append(fileMsg.GetSegmEndTag1(mapSegm));
                            enMap.Tagged = true;
                        }

                        mapPrevSegm = mapSegm;
                        // A segment with no child items is written whole straight away: start tag,
                        // end tag 1, its own value and end tag 2.
                        if (mapSegm.ItemsCount == 0 && bPut != false)
                        {
                            // this is an empty segment, has no dependents, it can just be output now
                            sbOut.Append(fileMsg.GetSegmStartTag(mapSegm));
                            sbOut.Append(fileMsg.GetSegmEndTag1(mapPrevSegm));

                            string strData = idfTable.Next(mapSegm.Id,fileMsg.SubElementSep);
                            strData = ExtraFunctions(mapSegm,strData);

                            idfTable.AddForView(mapSegm.Id,strData,0);

                            if (strData != null)
                                sbOut.Append(strData);

                            sbOut.Append(fileMsg.GetSegmEndTag2(mapSegm));
                        }
                        else
                        {
                            // When backing out of a segment, its closing tag is written. If
                            // nothing is written for the current object, no previous segment
                            // remains open.
                            if (enMap.Backed)
                            {
                                sbOut.Append(fileMsg.GetSegmEndTag2(mapSegm));

                                if (!bPut)
                                    mapPrevSegm = null;
                            }

                            if (bPut)
                            {
                                sbOut.Append(fileMsg.GetSegmStartTag(mapSegm));

                                string strData = idfTable.Next(mapSegm.Id,fileMsg.SubElementSep);
                                strData = ExtraFunctions(mapSegm,strData);

                                idfTable.AddForView(mapSegm.Id,strData,0);

                                if (strData != null)
                                    sbOut.Append(strData);

                                // The new segment is open, and its first end tag has not yet been
                                // written.
                                enMap.Tagged = false;
                            }
                        }
                    } // segment

                    // ELEMENT PROCEDURE
                    if (mapObj is axMapElement)
                    {
                        axMapElement mapElem = (axMapElement)mapObj;
                        string strData = idfTable.Next(mapElem.Id,fileMsg.SubElementSep);
                        strData = ExtraFunctions(mapObj,strData);
            
                        // check for fixed length record
                        if (strData != null)
                        {
                            // Fixed-length elements are padded up to Length with PadCharacter, or
                            // a space if none is set. Longer values are cut to Length.
                            if (mapElem.FixedLength)
                                if (strData.Length < mapElem.Length)
                                {
                                    char cPad = (mapElem.PadCharacter.Length == 0 ? ' ' : mapElem.PadCharacter[0]);

                                    if (mapElem.PadType == axPadType.Right)
                                        strData = strData.PadRight(mapElem.Length,cPad);
                                    else
                                        strData = strData.PadLeft(mapElem.Length,cPad);
                                }
                                else
                                    strData = strData.Substring(0,mapElem.Length);

                            // put this data into the table to reserve it for other maps
                            idfTable.AddForView(mapElem.Id,strData,0);
                            sbOut.Append(fileMsg.FormatElement(mapElem,strData));
                        }
                        else
                            sbOut.Append(fileMsg.FormatElement(mapElem,""));
                    } // element
                } // writeable
            }

            // All output is built in memory and written in a single call at the end. Nothing is
            // written when there is no output.
            if (sbOut.Length > 0)
            {
                fileWriter.Buffer = sbOut.ToString();
                fileWriter.Write();
            }
        }
	}
}
