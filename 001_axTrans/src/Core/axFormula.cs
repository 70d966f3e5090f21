namespace axTrans.Core
{
	/// <summary>
	/// Holds a formula together with its parameter.
	/// </summary>
	public class axFormula
	{
        string m_strFormula;
        string m_strParam;

        public axFormula(string strFormula, string strParam)
        {
            m_strFormula = strFormula;
            m_strParam   = strParam;
        }

        public string Formula
        {
            get {return m_strFormula;}
            set {m_strFormula = value;}
        }

        public string Param
        {
            get {return m_strParam;}
            set {m_strParam = value;}
        }
    }
}
