using axTrans.Map;

namespace axTrans.Detect
{
	/// <summary>
	/// Information about a detected in format.
	/// </summary>
	public class axDetectInfo
	{
		string m_strMessage;
		string m_strMsgVersion;
		bool	m_bByExample;
		axTransType m_transType;

		/// <summary>
		/// Initializes a new instance of the axDetectInfo class.
		/// </summary>
		/// <param name="transType">Transaction type of detected file.</param>
		/// <param name="strMessage">Message type of detected file.</param>
		public axDetectInfo (axTransType transType, string strMessage, string strMsgVersion)
		{
			m_transType = transType;
			m_strMessage = strMessage;
			m_strMsgVersion = strMsgVersion;
		}

		public axTransType TransType
		{
			get { return m_transType; }
		}


		/// <summary>
		/// Message type of detected file.
		/// </summary>
		public string Message
		{
			get { return m_strMessage; }
		}

		public string MsgVersion
		{
			get { return m_strMsgVersion; }
		}

		public bool ByExample
		{
			get { return m_bByExample; }
			set { m_bByExample = value; }
		}
	}
}
