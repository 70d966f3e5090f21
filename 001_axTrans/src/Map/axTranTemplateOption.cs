using System;
using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Map
{
	/// <summary>
	/// Names a template, its file and a page. System defaults to true.
	/// </summary>
	public class axTranTemplateOption
	{
		private String m_strTemplName;		
		private String m_strTemplFileName;		
		private int m_nPage;
		private bool m_bSystem=true;
		public axTranTemplateOption()
		{
		}

		public String TemplateName
		{
			get{return m_strTemplName;}
			set{m_strTemplName = value;}
		}
		
		public String TemplateFileName
		{
			get{return m_strTemplFileName;}
			set{m_strTemplFileName = value;}
		}

		public int Page
		{
			get{return m_nPage;}
			set{m_nPage = value;}
		}

		public bool System
		{
			get{return m_bSystem;}
			set{m_bSystem = value;}
		}		
	}

}
