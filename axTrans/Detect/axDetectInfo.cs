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
		axTransType m_rootType;

		/// <summary>
		/// Initializes a new instance of the axDetectInfo class.
		/// </summary>
		/// <param name="rootType">Transaction type of detected file.</param>
		/// <param name="strMessage">Message type of detected file.</param>
		public axDetectInfo (axTransType rootType, string strMessage, string strMsgVersion)
		{
			m_rootType = rootType;
			m_strMessage = strMessage;
			m_strMsgVersion = strMsgVersion;
		}

		public axTransType TransType
		{
			get { return m_rootType; }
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
