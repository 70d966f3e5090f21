/*
 * Reads an XML input into one frame of intermediate data by walking the map's segments and
 * elements alongside the XML segments, in order. The buffer is parsed as an element fragment with
 * optional schema validation, and any schema event ends the read by throwing. A segment map object
 * consumes the current XML segment when its start tag matches, and element map objects then take
 * single values out of that segment by tag. When the map runs through a cycle without a match, it
 * returns to the bookmark of the last matched segment, a warning is recorded and the unmatched XML
 * segment is skipped.
 */
using System;
using System.Xml;
using System.Xml.Schema;
using axTrans.Map;
using axTrans.Exceptions;
using axTrans.Plugin;

namespace axTrans.Core
{
    /// <summary>
    /// Translator for XML files
    /// <seealso cref="axTranslator"/>
    /// </summary>
    public class axXMLTranslator : axTranslator
    {
        #region Constructors

        /// <summary>
        /// the constructor to build a one pass xml translator
        /// </summary>
        /// <param name="mapRoot">the guideline object</param>
        public axXMLTranslator(axMapRoot mapRoot, axPluginEngine plEngine)
            : base(mapRoot, plEngine)
        {
        }

        public axXMLTranslator(axInputParams prInput, axMapRoot mapRoot, axPluginEngine plEngine, viScriptEngine scriptEngine)
            : base(prInput, mapRoot, plEngine, scriptEngine) { }

        #endregion

        public override bool IsEOR()
        {
            // No offset window is tracked for XML, so every record counts as already ended.
            return true;
        }

        public override void Write(axWriter outWriter, axIDFTable idfTable, axExpList expList)
        {
            WriteFile(outWriter, idfTable, expList);
        }

        #region axTranslator Overloads

        /// <summary>
        /// Reconizes the XML file's contents into a intermediate data format (IDF).
        /// </summary>
        /// <param name="inReader">the input file reader</param>
        /// <param name="idfTable">The IDF table. Every column has an mapUID.</param>
        /// <param name="expList">the exception list to record warnings</param>
        public override void Read(axReader inReader, axIDFTable idfTable, axExpList expList)
        {
            axFileReader inFile = (axFileReader)inReader;
            inFile.Read();
            // Each input unit fills its own frame, which Write turns into one output.
            axIDFFrame idf = idfTable.CreateFrame(m_mapRoot);

            XmlValidatingReader xmlReader = null;
            try
            {
                //prepare namespace manager
                NameTable nameTable = new NameTable();
                XmlNamespaceManager nsMan = new XmlNamespaceManager(nameTable);
                XmlParserContext context = new XmlParserContext(null, nsMan, null, XmlSpace.None);
                // XmlNodeType.Element parses the buffer as a fragment, so several top-level
                // elements are accepted instead of a single document root.
                xmlReader = new XmlValidatingReader(inFile.Buffer, XmlNodeType.Element, context);
                // With no resolver, external DTDs or entities referenced by the input are not
                // fetched.
                xmlReader.XmlResolver = null;

                //create validation
                if (m_mapRoot.ValidationType == axValidationType.SchemaFile)
                {
                    xmlReader.Schemas.Add(null, m_mapRoot.Validation);
                    xmlReader.ValidationType = ValidationType.Schema;
                    // Every validation event, warnings included, reaches the callback and stops
                    // the read with an exception.
                    xmlReader.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
                }

                bool bMove = true;
                bool bEOF = false;
                bool bSegRead = false;
                axXMLSegment current = null;

                //get first element
                axXMLMsgEnumerator xmlMsgEnum = new axXMLMsgEnumerator(xmlReader);
                // Positions on the first XML segment before the map loop reads Current.
                xmlMsgEnum.MoveNext();

                axMapRoot.axMapEnumerator mapEnumerator =
                    (axMapRoot.axMapEnumerator)m_mapRoot.GetEnumerator();
                mapEnumerator.LoopingStyle = axLoopingStyle.enSegmentTerminated;

                while (mapEnumerator.MoveCycle(bMove, false))
                {
                    // Complete means the map went through a cycle without matching the current XML
                    // segment.
                    if (mapEnumerator.Complete)
                    {
                        // Going back to the bookmark of the last matched segment lets the map try
                        // again from there against the next XML segment, which takes the unmatched
                        // one's place.
                        if (mapEnumerator.HasBookmark)
                            mapEnumerator.GotoBookmark();
                        expList.AddWarning(current.SegmentName +
                            " segment out of sequence or not defined");
                        if (!xmlMsgEnum.MoveNext())
                            bEOF = true;
                    }
                    if (!bEOF)
                        current = (axXMLSegment)xmlMsgEnum.Current;
                    axMapObject mapObj = (axMapObject)mapEnumerator.Current;

                    if (mapObj is axMapSegment)
                    {
                        // A matched XML segment is only left behind here, when the next segment
                        // map object needs a fresh one, so its elements can still be read in
                        // between.
                        if (bSegRead)
                        {
                            if (!xmlMsgEnum.MoveNext())
                                bEOF = true;
                            bSegRead = false;
                        }

                        if (bEOF)
                        {
                            break;
                        }

                        axMapSegment curSeg = (axMapSegment)mapObj;
                        // Example: an XML segment named X matches only a map segment whose
                        // InternStartTag is X; any other map segment passes false to the next
                        // MoveCycle call.
                        if (current.SegmentName == curSeg.InternStartTag)
                        {
                            AddData(idfTable, idf, mapObj, current.SegmentData, 0);
                            bSegRead = true;
                            bMove = true;
                            // Records where to resume if a later XML segment fits nowhere in the
                            // map.
                            mapEnumerator.SetBookmark(false);
                        }
                        else
                            bMove = false;
                    }

                    if (mapObj is axMapElement)
                    {
                        axMapElement mapElem = (axMapElement)mapObj;
                        string text = (string)current[mapElem.InternStartTag];
                        if (text != null)
                        {
                            // Clearing the value means a later element mapped to the same tag in
                            // this segment finds null and adds nothing.
                            current[mapElem.InternStartTag] = null;                                                
                            AddData(idfTable, idf, mapObj, text, 0);
                        }
                        bMove = false;
                    }
                }
            }
            finally
            {
                // Closing in finally releases the reader even when validation throws partway
                // through.
                if (xmlReader != null)
                    xmlReader.Close();
            }
        }

        #endregion

        #region Private Helper Methods

        public static void ValidationCallBack(object sender,
              ValidationEventArgs args)
        {
            // Severity and message are passed as format arguments to the exception.
            throw new axValidationException
                ("XML Schema validation error. Severity: {0} Message: {1}",
                args.Severity, args.Message);
        }

        #endregion
    }
}
