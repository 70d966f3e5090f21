/*
 * Splits a whole EDI buffer into segments and feeds them, in order, into a mapping walk that fills
 * an IDF frame. axEDITranslator.Read loads the file buffer and sets the separators on an
 * axEDIMessage, either through Detect or from the map's configured strings. It then calls
 * axEDIMessage.Read, which cuts the buffer at unescaped segment separators and hands each piece to
 * axEDISegment.Read to split into elements. The translator then steps the map iterator and the
 * segment list side by side. It matches each map segment to the current segment by its start tag
 * and pairs map elements with that segment's elements one for one. Separators must be set before
 * Read, which reports a missing one in the exception list instead of throwing.
 */
using System;
using System.Collections;
using axTrans;
using axTrans.Exceptions;
using axTrans.Core;
using axTrans.Map;

namespace axTrans.Core
{
    public partial class axEDIMessage : IEnumerable
    {
        /// <summary>
        /// Parsed segments in input order, including BIN segments that Read builds directly;
        /// GetEnumerator walks this list.
        /// </summary>
        private ArrayList m_arrSegms = new ArrayList();
        /// <summary>
        /// Separators start as '\0', which Read treats as not set for the segment, element and
        /// sub-element separators. Detect assigns only the ones its format uses, so the others keep
        /// whatever value they had before.
        /// </summary>
        char m_cSegmentSep = '\0';
        char m_cElementSep = '\0';
        char m_cSubElementSep = '\0';
        char m_cSubElementSep2 = '\0';
        char m_cEscapeChar = '\0';

        public axEDIMessage()
        {

        }

        /// <summary>
        /// Guesses separators from the start of the buffer. It tries an ISA header, then UNA or
        /// UNB, then MSH, and returns true at the first match. An ISA found with too little text
        /// after it falls through to the later checks.
        /// </summary>
        public bool Detect(string strBuffer)
        {
            if (strBuffer.Length > 101)
            {
                int nStart = strBuffer.IndexOf("ISA", 0, 100);
                if (nStart >= 0)
                {
                    if (nStart + 105 < strBuffer.Length)
                    {
                        // The separators are read at fixed offsets from the ISA start: with ISA at
                        // index 0, the element separator is at 103, the sub-element separator at
                        // 104 and the segment terminator at 105.
                        int i = nStart + 3 + 100;
                        m_cSegmentSep = strBuffer[i + 2];
                        m_cElementSep = strBuffer[i];
                        m_cSubElementSep = strBuffer[i + 1];
                        return true;
                    }
                }
            }
            if (strBuffer.Length > 11) {
                int nStartUNA = strBuffer.IndexOf("UNA", 0, 10);
                // UNA is looked for only in the first 10 characters and UNB in the first 20.
                // Either one selects fixed separators, so no characters are read from a UNA
                // header.
                int nStartUNB = strBuffer.IndexOf("UNB", 0, Math.Min(20, strBuffer.Length));
                if (nStartUNB >= 0 || nStartUNA >= 0) 
                {
                    m_cSegmentSep = '\'';
                    m_cElementSep = '+';
                    m_cSubElementSep = ':';
                    m_cEscapeChar = '?';
                    return true;
                }
            }
            if (strBuffer.Length > 31)
            {
                int nStartMSH = strBuffer.IndexOf("MSH", 0, 30);
                if (nStartMSH >= 0)
                {
                    // MSH within the first 30 characters selects a carriage return between
                    // segments. This is the only branch that sets a second sub-element separator.
                    m_cSegmentSep = '\r';
                    m_cElementSep = '|';
                    m_cSubElementSep = '^';
                    m_cSubElementSep2 = '~';
                    m_cEscapeChar = '\\';
                    return true;
                }
            }
            return false;
        }

        public char SegmentSep
        {
            get
            {
                return m_cSegmentSep;
            }
            set
            {
                m_cSegmentSep=value;
            }
        }

        public char ElementSep
        {
            get
            {
                return m_cElementSep;
            }
            set
            {
                m_cElementSep=value;
            }
        }
        public char SubElementSep
        {
            get
            {
                return m_cSubElementSep;
            }
            set
            {
                m_cSubElementSep = value;
            }
        }
        public char SubElementSep2
        {
            get
            {
                return m_cSubElementSep2;
            }
            set
            {
                m_cSubElementSep2 = value;
            }
        }
        public char EscapeCharacter
        {
            get
            {
                return m_cEscapeChar;
            }
            set
            {
                m_cEscapeChar = value;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return m_arrSegms.GetEnumerator();
        }

        /// <summary>
        /// Walks the buffer once and adds a segment at each unescaped segment separator; text after
        /// the last separator is not turned into a segment. If a required separator is missing, one
        /// error is added and nothing is parsed.
        /// </summary>
        public void Read(string strBuffer, axExpList expList)
        {
            if (m_cSegmentSep == '\0') expList.AddError("No segment separator defined or found");
            else if (m_cElementSep == '\0') expList.AddError("No element separator defined or found");
            else if (m_cSubElementSep == '\0') expList.AddError("No subelement separator defined or found");
            else {
                int nStart = 0;
                char chrPrev = '\t';
                for (int i = 0; i < strBuffer.Length; i++)
                {
                    // A BIN segment carries raw data that may contain separators. It is recognised
                    // as the name BIN directly after a segment separator and followed by the
                    // element separator, and its payload is taken by length instead of scanned.
                    // Example: ...'BIN+5+ab'cd'... gives the elements "5" and "ab'cd".
                    if (i > 6 && strBuffer[i-3] == 'B' && strBuffer[i-2] == 'I' && strBuffer[i-1] == 'N' && strBuffer[i] == m_cElementSep && strBuffer[i-4] == m_cSegmentSep)
                    {
                        // The length runs from just after the element separator up to the next
                        // one. The scan starts one character later, so the length has at least one
                        // character.
                        for (int j = i + 2; j < strBuffer.Length; j++)
                        {
                            if (strBuffer[j] == m_cElementSep)
                            {
                                try
                                {
                                    string strLen = strBuffer.Substring(i + 1, j - i - 1);
                                    int nLen = int.Parse(strLen);
                                    int nPos = j + 1;

                                    axEDISegment seg=new axEDISegment ();
                                    seg.SegmentName = "BIN";
                                    seg.SegmentData = "";
                                    seg.Position = i;
                                    seg.m_arrElems.Add(strLen);
                                    seg.m_arrElems.Add(strBuffer.Substring(nPos, nLen));

                                    m_arrSegms.Add(seg);
                                    // nStart skips the one character after the payload, taken as
                                    // the segment terminator, and i moves past it, so the payload
                                    // is never scanned for separators.
                                    nStart = nPos + nLen + 1;
                                    i = nStart + 1;

                                }
                                catch (Exception)
                                {
                                    // A length that does not parse, or a payload that runs past
                                    // the buffer end, adds an error. Scanning then resumes just
                                    // after the BIN element separator.
                                    expList.AddError("Unable extract length from BIN segment");
                                }
                                break;
                            }
                        }
                    }
                    else
                    {
                        if (strBuffer[i] == m_cSegmentSep && chrPrev != m_cEscapeChar)
                        {

                            axEDISegment seg=new axEDISegment ();
                            // The segment text excludes the terminator. The terminator's index is
                            // passed as the position reported in later messages.
                            seg.Read(this, strBuffer.Substring(nStart, i - nStart), expList, i);

                            m_arrSegms.Add(seg);
                            nStart = i + 1;
                        }
                        else if (strBuffer[i] == m_cSegmentSep && chrPrev == m_cEscapeChar)
                        {
                            // The escape character before an escaped segment separator is removed
                            // from the local buffer, and i steps back onto the separator, which
                            // stays inside the segment text. Each removal makes later positions
                            // one less than in the input.
                            strBuffer=strBuffer.Remove(i-1,1);
                            i--;
                        }
                        // An escaped escape character escapes nothing after it.
                        chrPrev = (chrPrev == m_cEscapeChar && strBuffer[i] == m_cEscapeChar) ? '\t' : strBuffer[i];
                    }
                }
            }
        }
    }    

    public partial class axEDITranslator : axTranslator
    {
        public axEDITranslator(axInputParams prInput, axMapRoot mapRoot, Plugin.axPluginEngine plEngine, viScriptEngine scriptEngine)
            : base(prInput, mapRoot, plEngine, scriptEngine) { }

        /// <summary>
        /// Output is handed entirely to WriteFile.
        /// </summary>
        public override void Write(axWriter outWriter, axIDFTable idfTable, axExpList expList)
        {
            WriteFile(outWriter, idfTable, expList);
        }

        /// <summary>
        /// Reads one input, parses it into segments and walks the map in step with them, adding
        /// matched segments and elements to a new IDF frame. A mandatory map segment that is not
        /// matched throws; segments the map cannot place become warnings.
        /// </summary>
        public override void Read(axReader inReader, axIDFTable idfTable, axExpList expList)
        {
            axFileReader ediFile = (axFileReader)inReader;

            // Loads the current source's whole content into Buffer and advances the reader to the
            // next source.
            ediFile.Read();

            axIDFFrame idf = idfTable.CreateFrame(m_mapRoot);

            axMapFileMsg mapFile = (axMapFileMsg)m_mapRoot;
            axEDIMessage ediMsg = new axEDIMessage();
            if (mapFile.AutoDetect == true)
            {
                if (ediMsg.Detect(ediFile.Buffer) == false)
                {
                    throw new axException("Unable to detect separators. Set AutoDetect=false and set separators manually.", 0);
                }
            }
            else
            {
                // Only the first character of each configured separator string is used. An empty
                // string leaves the default '\0', which Read then reports as an error.
                if (mapFile.InternSegmentSep.Length > 0) ediMsg.SegmentSep = mapFile.InternSegmentSep[0];
                if (mapFile.InternElementSep.Length > 0) ediMsg.ElementSep = mapFile.InternElementSep[0];
                if (mapFile.InternSubElementSep.Length > 0) ediMsg.SubElementSep = mapFile.InternSubElementSep[0];
                if (mapFile.InternSubElementSep2 != null && mapFile.InternSubElementSep2.Length > 0) ediMsg.SubElementSep2 = mapFile.InternSubElementSep2[0];
                if (mapFile.InternEscapeCharacter != null && mapFile.InternEscapeCharacter.Length > 0) ediMsg.EscapeCharacter = mapFile.InternEscapeCharacter[0];

            }
            ediMsg.Read(ediFile.Buffer, expList);

            // The sub-element separator actually used is written back to the map as a
            // one-character string.
            mapFile.DetectedSubElementSep = ediMsg.SubElementSep.ToString();

            axMapRoot.axMapEnumerator mapItr = (axMapRoot.axMapEnumerator)m_mapRoot.GetEnumerator();

            mapItr.LoopingStyle = axLoopingStyle.enSegmentTerminated;

            IEnumerator segmentEnum = ediMsg.GetEnumerator();

            IEnumerator elementEnum = null;
            int nElemPosition = 0;
            // The first MoveNext checks that at least one segment exists and positions the
            // enumerator on it. An empty result only warns and leaves the frame without data.
            if (segmentEnum.MoveNext() == false)
            {
                expList.AddWarning("Unable to parse input data. Separators might be wrong.");
            }
            else
            {
                IEnumerator mapElementEnum = null;

                // bNext is passed to MoveCycle to say whether the last map object matched; bDone
                // marks that the segment list is used up.
                bool bNext = true;
                bool bDone = false;
                axEDISegment ediSegment = null;

                while (mapItr.MoveCycle(bNext, false) == true)
                {
                    axMapObject mapObject = (axMapObject)mapItr.Current;

                    // When the iterator reports Complete, it returns to the bookmark if one is
                    // set, and the current segment is skipped with a warning. The warning cuts the
                    // segment data to 80 characters plus "...". If the map object current before
                    // that jump is a mandatory segment, an exception is thrown instead.
                    if (mapItr.Complete == true)
                    {
                        if (mapItr.HasBookmark == true)
                        {
                            mapItr.GotoBookmark();
                        }
                        if (mapObject is axMapSegment == true)
                        {
                            axMapSegment mapSegment = (axMapSegment)mapObject;
                            if (mapSegment.Mandatory == true) throw new axException(mapObject.Name + " mandatory segment is missing", ediSegment.Position);
                        }
                        string strSegmData = ediSegment.SegmentBuffer;
                        if (strSegmData != null && strSegmData.Length > 80) strSegmData = strSegmData.Substring(0, 80) + "...";
                        expList.AddWarning(ediSegment.SegmentName + " segment out of sequence or not defined. Data: [" + strSegmData + "] " + ediFile.CurrFileName);

                        if (segmentEnum.MoveNext() == false) bDone = true;
                    }
                    // Once bDone is set, ediSegment keeps the last segment instead of reading
                    // Current past the end.
                    if (bDone == false) ediSegment = (axEDISegment)segmentEnum.Current;

                    mapObject = (axMapObject)mapItr.Current;
                    if (mapObject is axMapSegment)
                    {
                        // With no segments left, reaching another map segment ends the read.
                        if (bDone == true) return;
                        axMapSegment mapSegment = (axMapSegment)mapObject;

                        if (ediSegment.SegmentName == mapSegment.InternStartTag)
                        {
                            // For a conditional map segment, the element at position
                            // GetConditionByNumber is checked with CheckCondition. Fresh
                            // enumerators are used, so the elements are still there for the map
                            // elements. Example: with a count of 2 and elements A and B, "B" is
                            // checked, or "AB" for FirstAndSecondNestedItemEqualsTo. Too few
                            // elements means no match, and a count of zero leaves bNext as it was.
                            if (IsCondition(mapSegment) == true)
                            {
                                IEnumerator condElementEnum = ediSegment.GetEnumerator();
                                IEnumerator condMapElementEnum = mapSegment.GetEnumerator();
                                int nCondCount = GetConditionByNumber (mapSegment);
                                string strParent = "";
                                for (int i = 0; i < nCondCount; i++)
                                {
                                    if (condElementEnum != null && condMapElementEnum.MoveNext() && condElementEnum.MoveNext())
                                    {
                                        if (i == 0 && mapSegment.ConditionType == axConditionType.FirstAndSecondNestedItemEqualsTo) strParent = (string)condElementEnum.Current;
                                        if (nCondCount == i + 1)
                                        {
                                            string strParam = (string)condElementEnum.Current;
                                            if (mapSegment.ConditionType == axConditionType.FirstAndSecondNestedItemEqualsTo) strParam = strParent + strParam;
                                            bNext = CheckCondition(mapSegment, strParam);

                                        }
                                    }
                                    else
                                    {
                                        bNext = false;
                                        break;
                                    }
                                }
                            }
                            else bNext = true;

                            if (bNext == true)
                            {
                                // A match stores the segment text and points the element
                                // enumerators at this segment, so the following map elements read
                                // its elements. It then moves to the next segment and sets a
                                // bookmark at this map position.
                                AddData(idfTable, idf, mapObject, ediSegment.SegmentData, ediSegment.Position);

                                elementEnum = ediSegment.GetEnumerator();
                                nElemPosition = ediSegment.Position;
                                mapElementEnum = mapSegment.GetEnumerator();
                                if (segmentEnum.MoveNext() == false) bDone = true;
                                bNext = true;
                                mapItr.SetBookmark(false);
                            }
                        }
                        else bNext = false;
                    }
                    // Each map element takes the next element of the last matched segment, in
                    // order, and all of them are reported at that segment's position. When either
                    // the data elements or the map segment's elements run out, bNext is false and
                    // nothing is added.
                    if (mapObject is axMapElement)
                    {
                        if (elementEnum != null && mapElementEnum.MoveNext() && elementEnum.MoveNext())
                        {
                            AddData(idfTable, idf, mapObject, (string)elementEnum.Current, nElemPosition);
                            bNext = true;
                        }
                        else
                        {
                            bNext = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Returns true unconditionally.
        /// </summary>
        public override bool IsEOR()
        {
            return true;
        }
    }
}
