using axTrans.Map;

namespace axTrans.Detect
{
	/// <summary>
	/// detects separated values input by counting separator characters
	/// </summary>
	public class axCSVInputDetector : axInputDetector
	{
		private int[] m_arrCounts;

		private static char[] m_sep = new char[]{',', ';', ':', '|', '^', '}', '{', ')', '(', '"', '\''};

		public axCSVInputDetector()
		{
			m_arrCounts = new int[m_sep.Length];
		}

		public override axDetectInfo Detect(string strFragment)
		{
			// Counts are cleared because one instance may be asked to detect several fragments.
			for(int i=0; i<m_arrCounts.Length; i++)
				m_arrCounts[i] = 0;

			for(int i=0; i<strFragment.Length; i++)
			{
				// CSV is reported as soon as any single listed character reaches five occurrences.
				// That character is reported as the separator, e.g. the fifth comma in
				// "a,b,c,d,e,f".
				if(CheckSeparator(strFragment[i]))
					return new axDetectInfo(axTransType.Txt, "Comma separated values (CSV) file", "Separator : [" + strFragment[i] + "]");
			}
			return null;
		}

		/// <summary>
		/// counts the character if it is a separator
		/// </summary>
		/// <returns>true when the separator was seen more than 4 times</returns>
		private bool CheckSeparator(char ch)
		{
			for(int i=0; i<m_sep.Length; i++)
			{
				if(ch==m_sep[i])
				{
					m_arrCounts[i] = m_arrCounts[i] + 1;
					if(m_arrCounts[i]>4)
						return true;
					return false;
				}
			}
			return false;
		}
	}
}
