/*
 * Holds one segment's name, raw text and element values. Read splits them out of the text using
 * the element separator and escape character of the owning axEDIMessage. Elements stay whole
 * strings, since sub-element separators are not split here, and the name is not among the
 * enumerated elements.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using axTrans;
using axTrans.Exceptions;
using axTrans.Core;

namespace axTrans.Core
{
    public partial class axEDISegment : IEnumerable
    {
        /// <summary>
        /// Segment text without its terminator; SegmentData and SegmentBuffer both read and write
        /// this one field.
        /// </summary>
        private string m_strBuffer;
        private string m_strSegmName = "";
        /// <summary>
        /// Internal so that axEDIMessage can fill BIN segments directly without calling Read.
        /// </summary>
        internal ArrayList m_arrElems = new ArrayList();
        private int m_nPosition = 0;

        public axEDISegment()
        {

        }

        public IEnumerator GetEnumerator()
        {
            return m_arrElems.GetEnumerator();
        }

        public string SegmentName
        {
            get
            {
                return m_strSegmName;
            }
            set
            {
                m_strSegmName = value;
            }
        }

        public string SegmentData
        {
            get
            {
                return m_strBuffer;
            }
            set
            {
                m_strBuffer=value ;
            }
        }

        public string SegmentBuffer
        {
            get
            {
                return m_strBuffer;
            }
            set
            {
                m_strBuffer = value;
            }
        }

        public int Position
        {
            get
            {
                return m_nPosition;
            }
            set
            {
                m_nPosition=value ;
            }
        }

        /// <summary>
        /// Splits strBuffer at unescaped element separators: the text before the first separator is
        /// the name, and each later piece is an element. Position is stored as given.
        /// </summary>
        public void Read(axEDIMessage ediMessage, string strBuffer, axExpList expList, int nPosition)
        {
            m_nPosition = nPosition;
            m_strBuffer = strBuffer;
            List<int> escapePositions = new List<int>();
            int nStart = 0;
            int nSegmElemCount = 0;
            char chrPrev = '\t';
            bool bNameFound = false;
            int i;
            for (i = 0; i < strBuffer.Length; i++)
            {
                if (strBuffer[i] == ediMessage.ElementSep && chrPrev != ediMessage.EscapeCharacter)
                {
                    if (nSegmElemCount > 0) m_arrElems.Add(strBuffer.Substring(nStart, i - nStart).Replace(ediMessage.EscapeCharacter.ToString() + ediMessage.ElementSep, ediMessage.ElementSep.ToString()));
                    else
                    {
                        m_strSegmName = strBuffer.Substring(nStart, i - nStart);
                        bNameFound = true;
                    }
                    nSegmElemCount++;
                    nStart = i + 1;
                    escapePositions.Clear();
                }
                else if (strBuffer[i] == ediMessage.ElementSep  && chrPrev == ediMessage.EscapeCharacter)
                {
                        // Escaped separators are not split on here. The escape characters are
                        // dropped from each element as it is split; those of the last element
                        // are recorded and removed after the loop.
                        escapePositions.Add(i - 1);
                }
                else if (nSegmElemCount == 0 && Char.IsLetterOrDigit(strBuffer[i]) == false)
                {
                    // Non-alphanumeric characters before the first element separator, such as a
                    // line break after the previous terminator, are dropped from the front. Each
                    // one moves nStart and the stored buffer on by one, so "\r\nUNH+1" yields the
                    // name UNH. A buffer starting with UNA is exempt.
                    if (strBuffer.Length > 3 && strBuffer[0] == 'U' && strBuffer[1] == 'N' && strBuffer[2] == 'A')
                    {
                    }
                    else
                    {
                        nStart++;
                        m_strBuffer = strBuffer.Substring(nStart);
                        continue;
                    }
                }
                // An escaped escape character escapes nothing after it.
                chrPrev = (chrPrev == ediMessage.EscapeCharacter && strBuffer[i] == ediMessage.EscapeCharacter) ? '\t' : strBuffer[i];
            }

            // The escapes recorded for the last element are removed from the end backwards, so
            // earlier indices stay valid. i, which equals the old length, is then cut to the new
            // length. Example with '+' and '?': "FTX+a?+b" loses index 5, and the last element
            // becomes "a+b".
            for (int j = escapePositions.Count - 1; j > -1; j--)
            {
                int z = escapePositions[j];
                strBuffer = strBuffer.Remove(z, 1);
            }

            i-=escapePositions.Count ;

            // If there is no separator at all, the whole remaining text is the name and there are
            // no elements.
            if (!bNameFound) m_strSegmName = strBuffer.Substring(nStart, i - nStart);
            else m_arrElems.Add(strBuffer.Substring(nStart, i - nStart));

        }

       
    }
}
