/*
 * Splits an EDI segment on the message's element separator: the first field becomes the segment
 * name, and later fields are appended as elements.
 */
using System;
using System.Collections;
using axTrans.Exceptions;

namespace axTrans.Core
{
    public partial class axEDISegment
    {
        public void Read(axEDIMessage ediMessage, string strBuffer, axExpList expList)
        {
            m_strBuffer = strBuffer;

            int nStart = 0;
            int nCount = 0;
            int curPos = 0;
            char cLast = '\t';

            for (; curPos < m_strBuffer.Length; curPos++)
            {
                // A separator directly after the escape character is kept as element text.
                if (m_strBuffer[curPos] == ediMessage.ElementSep && cLast != ediMessage.EscapeCharacter)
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

            // The last field is always added: "AB*1*2" gives name AB, elements 1 and 2.
            m_arrElems.Add(m_strBuffer.Substring(nStart,curPos - nStart));
        }
    }
}
