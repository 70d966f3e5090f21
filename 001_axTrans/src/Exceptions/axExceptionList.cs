using System.Collections;
using System.Text;

namespace axTrans.Exceptions
{
    /// <summary>
    /// One message in an axExpList, together with its severity.
    /// </summary>
    public class axExpLine
    {
        axExpSeverity	m_enSeverity;
        string			m_strMsg;

        public axExpLine(axExpSeverity enSeverity, string strMsg)
        {
            m_enSeverity	= enSeverity;
            m_strMsg		= strMsg;
        }

        // properties
        public axExpSeverity Severity
        {
            get {return m_enSeverity;}
            set {m_enSeverity = value;}
        }

        public string Message
        {
            get {return m_strMsg;}
            set {m_strMsg = value;}
        }

        public bool IsError
        {
            get {return (m_enSeverity == axExpSeverity.enError);}
        }

        public bool IsWarning
        {
            get {return (m_enSeverity == axExpSeverity.enWarning);}
        }

        /// <summary>
        /// A severity that is neither error nor warning gives an empty text, so ToString returns ".
        /// " followed by the message.
        /// </summary>
        public string SeverityText
        {
            get {if (m_enSeverity ==axExpSeverity.enError)
                     return "Error";
                 else if (m_enSeverity == axExpSeverity.enWarning)
                     return "Warning";
                 else
                     return "";
            }
        }

        // overrides
        public override string ToString()
        {
            string strFormatted = "";

            strFormatted += this.SeverityText + ". ";
            strFormatted += this.Message;

            return strFormatted; 
        }
    }

	/// <summary>
	/// Summary description for axExceptionList.
	/// </summary>
	public class axExpList : IEnumerable
	{
        /// <summary>
        /// Messages are kept in the order they were added.
        /// </summary>
        private	ArrayList m_arrExps = new ArrayList();

		public axExpList()
		{}

        // IEnumerable inteface
        public IEnumerator GetEnumerator()
        {
            return m_arrExps.GetEnumerator();
        }

        // public operations
        public void Add(axExpSeverity enSeverity, string strMsg)
        {
            m_arrExps.Add(new axExpLine(enSeverity,strMsg));
        }

        /// <summary>
        /// Adds a msg to list as an error
        /// </summary>
        public axExpList AddError(string strMsg)
        {
            Add(axExpSeverity.enError,strMsg);
            return this;
        }


        public axExpList AddWarning(string strMsg)
        {
            Add(axExpSeverity.enWarning,strMsg);
            return this;
        }

        // properties
        public int Count
        {
            get {return m_arrExps.Count;}
        }

        // overrides
        public override string ToString()
        {
            StringBuilder sbMsg = new StringBuilder();

            for(IEnumerator enEnum = this.GetEnumerator(); enEnum.MoveNext();)
            {
                axExpLine expLine = (axExpLine)enEnum.Current;
                sbMsg.Append(expLine.ToString());
                sbMsg.Append("\r\n");
            }

            return sbMsg.ToString();
        }
	}
}
