namespace axTrans.Core
{
	/// <summary>
	/// Holds a formula together with its parameter, extracted from a format expression.
	/// </summary>
	public partial class axFormula
	{
		private string m_strFormula;
		private string m_strParam;

		public axFormula(string strFormula, string strParam)
		{
			// Formula is the main expression; Param is set only when the format has a part after
			// an unescaped ';'.
			m_strFormula = strFormula;
			m_strParam = strParam;
		}

		public string Formula
		{
			get { return m_strFormula; }
			set { m_strFormula = value; }
		}

		public string Param
		{
			get { return m_strParam; }
			set { m_strParam = value; }
		}
	}
}
