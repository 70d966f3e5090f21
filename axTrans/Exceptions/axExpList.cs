/*
 * Collects error and warning lines in the order they are added. AddError and AddWarning return the
 * list, so calls can be chained. ToString writes each line as severity text, a period and the
 * message, each ending in CRLF: AddError("x").AddWarning("y") gives "Error. x" followed by
 * "Warning. y".
 */
using System.Collections;
using System.Text;

namespace axTrans.Exceptions
{
    public class axExpLine
    {
        private axExpSeverity m_enSeverity;
        private string m_strMsg;

        public axExpLine(axExpSeverity enSeverity, string strMsg)
        {
            m_enSeverity = enSeverity;
            m_strMsg = strMsg;
        }

        public axExpSeverity Severity
        {
            get
            {
                return m_enSeverity;
            }
            set
            {
                m_enSeverity = value;
            }
        }

        public string Message
        {
            get
            {
                return m_strMsg;
            }
            set
            {
                m_strMsg = value;
            }
        }

        public bool IsError
        {
            get
            {
                return m_enSeverity == axExpSeverity.enError;
            }
        }

        public bool IsWarning
        {
            get
            {
                return m_enSeverity == axExpSeverity.enWarning;
            }
        }

        public string SeverityText
        {
            get
            {
                // Severities other than error and warning give empty text, so that line's ToString
                // starts with ". ".
                if (m_enSeverity == axExpSeverity.enError) return "Error";
                else if (m_enSeverity == axExpSeverity.enWarning) return "Warning";
                else return "";
            }
        }

        public override string ToString()
        {
            string strLine = "";
            strLine = strLine + SeverityText + ". ";
            strLine += Message;
            return strLine;
        }
    }

    public class axExpList : IEnumerable
    {
        private ArrayList m_arrExps = new ArrayList();

        public axExpList()
        {
        }

        public IEnumerator GetEnumerator()
        {
            return m_arrExps.GetEnumerator();
        }

        public void Add(axExpSeverity enSeverity, string strMsg)
        {
            m_arrExps.Add(new axExpLine(enSeverity, strMsg));
        }

        public axExpList AddError(string strMsg)
        {
            Add(axExpSeverity.enError, strMsg);
            return this;
        }

        public axExpList AddWarning(string strMsg)
        {
            Add(axExpSeverity.enWarning, strMsg);
            return this;
        }

        public int Count
        {
            get
            {
                return m_arrExps.Count;
            }
        }

        public override string ToString()
        {
            StringBuilder sbList = new StringBuilder();
            IEnumerator expEnum = GetEnumerator();
            while (expEnum.MoveNext())
            {
                axExpLine expLine = (axExpLine)expEnum.Current;
                sbList.Append(expLine.ToString());
                sbList.Append("\r\n");
            }
            return sbList.ToString();
        }
    }
}
