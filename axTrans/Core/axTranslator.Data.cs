using System;
using axTrans.Map;
using axTrans.Exceptions;
using axTrans.Plugin;

namespace axTrans.Core
{
	/// <summary>
	/// Base class for all translators.
	/// </summary>
	public abstract partial class axTranslator
	{
        /// <summary>
        /// Writers keep this pointing at the current parent loop of the map.
        /// </summary>
        protected axMapObject	m_mapLoop;			    // always to point to the correct parent
        protected int			m_nSegmentCount;

        protected axMapRoot     m_mapRoot;
        private axPluginEngine  m_plEngine;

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
            bool bFlatOutput = false;
            bool bFlatFound = false;
            int nFlatIndex = 0;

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
                bFlatOutput = true;
                if (m_tabFlatOutput.ContainsKey(mapObj.Id))
                {
                    bFlatFound = true;
                    nFlatIndex = (int)m_tabFlatOutput[mapObj.Id];
                }
            }

            // this is the actual output to be used in the export operation
            int nCount = 0;
            for (System.Collections.IEnumerator enMapping = mapObj.GetMappedEnumerator(); enMapping.MoveNext(); nCount++)
                if (!bFlatOutput || (bFlatOutput && nCount == nFlatIndex))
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
            if (nFlatIndex == nCount-1)
                nFlatIndex = 0;
            else
                nFlatIndex ++;

            if (bFlatOutput)
                if (bFlatFound)
                    m_tabFlatOutput[mapObj.Id] = nFlatIndex;
                else
                    m_tabFlatOutput.Add(mapObj.Id, nFlatIndex);

            // Each stored value gets its own processing sequence number, increasing across all
            // calls on this translator.
            m_nProcSeq ++;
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
            else if (mapObj.GetMandatory() && !m_tabMandTable.ContainsKey(mapObj.Id))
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
            switch (mapObj.GetSpecialFunction())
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
                        switch (mapObj.GetDataType())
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
            if (mapObj.GetSequence() != null && mapObj.GetSequence().Length > 0)
                strData = axSequencer.GetNext(this.m_mapRoot,mapObj);

            if (mapObj.GetFormat() != null && mapObj.GetFormat().Length > 0)
                strData = axFormatter.Format(mapObj,strData);

            // call any external functions for manipulation of
            if (mapObj.GetExternalFunction() != null && mapObj.GetExternalFunction().Length > 0)
            {
                axPluginCall pluginCall = new axPluginCall(m_plEngine,mapObj.GetExternalFunction());

                strData = pluginCall.Execute(mapObj.Id,strData,mapObj.GetParameters());
            }

            return strData;
        }

	}
}
