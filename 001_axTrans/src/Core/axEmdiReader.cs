using System;
using System.Collections;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axEdiMessage.
	/// </summary>
	public class axEDIMessage : IEnumerable
	{
        ArrayList m_arrSegms = new ArrayList();

        char m_cSegmentSep    = '\x0000';
        char m_cElementSep    = '\x0000';
        char m_cSubElementSep = '\x0000';
        char m_cEscapeChar    = '\x0000';

		public axEDIMessage()
		{
		}

        /// <summary>
        /// Detects the separators used by this message from its header.
        /// </summary>
        public bool Detect(string strBuffer)
        {
            // The X12 header is only searched when the buffer can hold it. The separators sit at
            // fixed offsets after "ISA": the element separator at +103, the sub-element at +104
            // and the segment terminator at +105. With "ISA" at 0, they are characters 103, 104
            // and 105.
            if (strBuffer.Length > 101)
            {
                int i = strBuffer.IndexOf("ISA", 0, 100);

                // The check i + 105 < Length keeps the read at nStart + 2 (i + 105) inside the
                // buffer.
                if (i >= 0 && i + 105 < strBuffer.Length)
                {
                    int nStart = i + 103;
                    m_cSegmentSep = strBuffer[nStart + 2];
                    m_cElementSep = strBuffer[nStart];
                    m_cSubElementSep = strBuffer[nStart + 1];
                    return true;
                }
            }

            if (strBuffer.Length > 11)
            {
                // When "UNA" appears in the first ten characters, fixed EDIFACT defaults are used
                // and the separator values in the UNA header are not read.
                int i = strBuffer.IndexOf("UNA", 0, 10);
                if (i >= 0)
                {
                    m_cSegmentSep = '\'';
                    m_cElementSep = '+';
                    m_cSubElementSep = ':';
                    m_cEscapeChar = '?';
                    return true;
                }
            }
            // On false, every separator keeps its earlier value (zero by default), and Read then
            // reports an error instead of splitting.
            return false;
        }

        public char SegmentSep
        {
            get { return m_cSegmentSep; }
            set { m_cSegmentSep = value; }
        }

        public char ElementSep
        {
            get { return m_cElementSep; }
            set { m_cElementSep = value; }
        }

        public char SubElementSep
        {
            get { return m_cSubElementSep; }
            set { m_cSubElementSep = value; }
        }

        public char EscapeCharacter
        {
            get { return m_cEscapeChar; }
            set { m_cEscapeChar = value; }
        }

        #region IEnumerable Members

        public IEnumerator GetEnumerator() { return m_arrSegms.GetEnumerator(); }

        #endregion

        public void Read(string strBuffer, axExpList expList)
        {
            // A zero separator means Detect failed and nothing set one, so the message is not
            // split. Only the first missing separator is reported.
            if (m_cSegmentSep == '\x0000')
                expList.AddError("No segment separator defined or found");
            else if (m_cElementSep == '\x0000')
                expList.AddError("No element separator defined or found");
            else if (m_cSubElementSep == '\x0000')
                expList.AddError("No subelement separator defined or found");
            else
            {
                int nStart = 0;
                // A tab is used as the starting "previous character" so the first character is
                // never treated as escaped, unless the escape character is itself a tab.
                char cLast = '\t';

                for (int curPos = 0; curPos < strBuffer.Length; curPos++)
                {
                    // A separator right after the escape character does not end a segment. Text
                    // after the last unescaped terminator is never turned into a segment.
                    if (strBuffer[curPos] == m_cSegmentSep && cLast != m_cEscapeChar)
                    {
                        axEDISegment ediSegment = new axEDISegment();

                        ediSegment.Read(this, strBuffer.Substring(nStart, curPos - nStart),expList);

                        m_arrSegms.Add(ediSegment);

                        nStart = curPos + 1;
                    }

                    cLast = strBuffer[curPos];
                }
            }
        }
    }

    public class axEDISegment : IEnumerable
    {
        string m_strSegmName;
        string m_strBuffer;

        ArrayList m_arrElems = new ArrayList();

        public axEDISegment()
        {}

        public IEnumerator GetEnumerator()
        {
            return m_arrElems.GetEnumerator();
        }

        public string SegmentName 
        {
            get {return m_strSegmName;}
            set {m_strSegmName = value;}
        }

        public string SegmentData
        {
            get {return m_strBuffer;}
            set {m_strBuffer = value;}
        }

        public void Read(axEDIMessage x12Msg, string strBuffer, axExpList expList)
        {
            m_strBuffer = strBuffer;

            int nStart = 0;
            int nCount = 0;
            int curPos = 0;
            char cLast = '\t';

            for (; curPos < m_strBuffer.Length; curPos++)
            {
                // The first field becomes the segment name. Every later field is added as an
                // element.
                if (m_strBuffer[curPos] == x12Msg.ElementSep && cLast != x12Msg.EscapeCharacter)
                {
                    if (nCount > 0)
                        m_arrElems.Add(m_strBuffer.Substring(nStart,curPos - nStart));
                    else
                        m_strSegmName = m_strBuffer.Substring(nStart, curPos - nStart);

                    nCount++;
                    nStart = curPos + 1;
                }
                cLast = strBuffer[curPos];
            }

            // The text after the last separator is always added as an element, even when it is
            // empty. A segment with no separator gets no name, and its whole text becomes one
            // element.
            m_arrElems.Add(m_strBuffer.Substring(nStart,curPos - nStart));
        }
    }
}
