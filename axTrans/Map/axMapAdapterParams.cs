/*
 * Holds adapter settings as plain get/set properties with no validation or logic: two separator
 * strings that start as null and three flags that start as false.
 */
namespace axTrans.Map
{
	/// <summary>
	/// Summary description for axMapAdapterParams.
	/// </summary>
	public class axMapAdapterParams
	{
		/// <summary>
		/// Neither separator is checked here; whatever callers assign, including null or empty, is
		/// returned as is.
		/// </summary>
		private string m_strSep1;
		private string m_strSep2;
		private bool m_bColumnRow;
		private bool m_bRemoveDuplicates;
		private bool m_bIATAEdifact;

		public axMapAdapterParams()
		{
		}

		public string Sep1
		{
			get
			{
				return m_strSep1;
			}
			set
			{
				m_strSep1 = value;
			}
		}
		public string Sep2
		{
			get
			{
				return m_strSep2;
			}
			set
			{
				m_strSep2 = value;
			}
		}
		public bool ColumnRow
		{
			get
			{
				return m_bColumnRow;
			}
			set
			{
				m_bColumnRow = value;
			}
		}

		public bool RemoveDuplicates
		{
			get
			{
				return m_bRemoveDuplicates;
			}
			set
			{
				m_bRemoveDuplicates = value;
			}
		}
		public bool IATAEdifact
		{
			get
			{
				return m_bIATAEdifact;
			}
			set
			{
				m_bIATAEdifact = value;
			}
		}
	}
}
