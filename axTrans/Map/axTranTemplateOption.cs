/*
 * A plain holder for one template entry that axTranOptions keeps in its template list and saves
 * and restores field by field.
 */
namespace axTrans.Map 
{
	/// <summary>
	/// User option for templates.
	/// </summary>
	public class axTranTemplateOption
	{
		private string m_strTemplName = null;
		private string m_strTemplFileName = null;
		private int m_nPage;
		/// <summary>
		/// Starts true, so a new entry counts as a system template until set otherwise.
		/// </summary>
		private bool m_bSystem = true;

		public axTranTemplateOption()
		{
		}

		public string TemplateName
		{
			get
			{
				return m_strTemplName;
			}
			set
			{
				m_strTemplName = value;
			}
		}

		public string TemplateFileName
		{
			get
			{
				return m_strTemplFileName;
			}
			set
			{
				m_strTemplFileName = value;
			}
		}

		public int Page
		{
			get
			{
				return m_nPage;
			}
			set
			{
				m_nPage = value;
			}
		}

		public bool System
		{
			get
			{
				return m_bSystem;
			}
			set
			{
				m_bSystem = value;
			}
		}

	}
}
