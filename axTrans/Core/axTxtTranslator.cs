using System;
using axTrans.Map;
using axTrans.Exceptions;
using axTrans.Plugin;

namespace axTrans.Core
{
    /// <summary>
    /// Translator for text files
    /// <seealso cref="axTranslator"/>
    /// </summary>
    public class axTxtTranslator : axTranslator
    {
        #region Protected Member Variables

        /// <summary>
        /// Read position within the input buffer.
        /// </summary>
        protected int m_nOffset;
        /// <summary>
        /// End of the current search window; IsEOR is true once the offset reaches it.
        /// </summary>
        protected int m_nBoundary;

        #endregion

        #region Constructors

        /// <summary>
        /// the constructor to build a two pass txt translator
        /// </summary>
        /// <param name="mapRoot">the guideline object</param>
        public axTxtTranslator(axMapRoot mapRoot, axPluginEngine plEngine)
            : base(mapRoot, plEngine)
        {
        }

        public axTxtTranslator(axInputParams prInput, axMapRoot mapRoot, axPluginEngine plEngine, viScriptEngine scriptEngine)
            : base(prInput, mapRoot, plEngine, scriptEngine) { }

        #endregion

        public override void Write(axWriter outWriter, axIDFTable idfTable, axExpList expList)
        {
            WriteFile(outWriter, idfTable, expList);
        }

        public override bool IsEOR()
        {
            return m_nOffset >= m_nBoundary;
        }

        #region axTranslator Overloads

        /// <summary>
        /// Reconizes the txt file's contents into a intermediate data format (IDF).
        /// </summary>
        /// <param name="inReader">the input file reader</param>
        /// <param name="idfTable">the idf hash table indexed by mapUID</param>
        /// <param name="expList">the exception list to record warnings</param>
        public override void Read(axReader inReader, axIDFTable idfTable, axExpList expList)
        {
            axFileReader inFile = (axFileReader)inReader;
            // The buffer has to be loaded before Length and Buffer are used.
            inFile.Read();
            // Each input unit fills its own frame, which Write turns into one output.
            axIDFFrame idf = idfTable.CreateFrame(m_mapRoot);
            m_nOffset = 0;
            // The first window covers the whole buffer.
            m_nBoundary = inFile.Length;
            bool bRead = false;
            bool bEOF = false;

            axMapRoot.axMapEnumerator mapEnumerator =
                (axMapRoot.axMapEnumerator)m_mapRoot.GetEnumerator();
            mapEnumerator.LoopingStyle = axLoopingStyle.enDataTerminated;

            // Whether the previous object matched is passed to each MoveCycle call.
            while (mapEnumerator.MoveCycle(bRead, false))
            {
                axMapObject mapObj = (axMapObject)mapEnumerator.Current;
                if (mapEnumerator.Backed)
                    m_nOffset++;

                // While the window is used up, step outwards and restore the outer window saved on
                // the stored location. Reading ends when the enumerator cannot move.
                while (IsEOR())
                {
                    if (!mapEnumerator.MoveCycle(false, true))
                    {
                        bEOF = true;
                        break;
                    }
                    mapObj = (axMapObject)mapEnumerator.Current;
                    axDataLocation nextLoc = mapEnumerator.DataLocation;
                    if (nextLoc != null)
                        SetOffset(nextLoc.End, nextLoc.PrevBoundary);
                }
                if (bEOF)
                    break;

                axDataLocation location = ReadObject(inFile, mapObj, idfTable, idf);

                if (location != null)
                {
                    mapEnumerator.DataLocation = location;
                    // Keep the current boundary so it can be restored once this object's inner
                    // window is used up.
                    location.PrevBoundary = m_nBoundary;
                    // Items move the offset past their end; a fixed-length End is already one past
                    // its last character. Groups narrow the window to their data range, so their
                    // children are searched only inside it.
                    if (mapObj is axMapItem)
                        m_nOffset = mapObj.TextSearchable.IsFixedLen ? location.End : location.End + 1;
                    else
                    {
                        // A tagged group's End is its end tag's last character, and an empty data
                        // range leaves the window used up at once: End is bumped so that the offset
                        // later restored from it lands past the group, as an item's offset does.
                        if (!mapObj.TextSearchable.IsFixedLen || location.DataStart == location.DataEnd)
                            location.End += 1;
                        SetOffset(location.DataStart, location.DataEnd);
                    }
                    bRead = true;
                }
                else
                    bRead = false;
            }
        }

        #endregion

        #region Private Helper Methods

        /// <summary>
        /// read the element into memory
        /// </summary>
        /// <param name="inFile">the input file reader</param>
        /// <param name="mapObj">the current map object</param>
        /// <returns>the data location of the current object</returns>
        private axDataLocation ReadObject(axFileReader inFile, axMapObject mapObj, axIDFTable idfTable, axIDFFrame idf)
        {
            // Objects with no TextSearchable never read anything and count as no match.
            if (mapObj.TextSearchable != null)
            {
                axTextSearchable searchable = mapObj.TextSearchable;
                axDataLocation location = searchable.Read(inFile.Buffer, m_nOffset, m_nBoundary);
                // Data is added only on a match. A null location returns null.
                if (location != null)
                    AddData(idfTable, idf, mapObj, searchable.GetContent(inFile.Buffer, location), location.Start);
                return location;
            }
            return null;
        }

        /// <summary>
        /// Sets the offset.
        /// </summary>
        /// <param name="nOffset">The new offset.</param>
        /// <param name="nBoundary">The new boundary.</param>
        public void SetOffset(int nOffset, int nBoundary)
        {
            m_nOffset = nOffset;
            m_nBoundary = nBoundary;
        }

        #endregion
    }
}
