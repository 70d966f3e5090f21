using axTrans.Map;

namespace axTrans.Detect
{
	/// <summary>
	/// Check for UNH+ edifact tag.
	/// </summary>
	public class axEdifactInputDetector : axInputDetector
	{
		public axEdifactInputDetector()
		{
		}


		/// <summary>
		/// Detect EDIFACT logic.
		/// </summary>
		/// <param name="strFragment"></param>
		/// <returns></returns>
		public override axDetectInfo Detect(string strFragment)
		{
			// quick detect of UNH+ and the standard code
			bool bFound = false;
			int nPlusCount = 0;
			// Stops four characters short so the UNH+ test can read nPos+3 without leaving the
			// string.
			for(int nPos = 0;nPos < strFragment.Length - 4; nPos++)
			{
				// After the UNH+ and one more plus sign, the text from this point up to the next
				// colon or apostrophe is returned as the standard code.
				if(nPlusCount > 1)
				{
					//extract the standard code
					int nStart = nPos;
					for(;nPos < strFragment.Length;nPos++)
					{
						if(strFragment[nPos] == ':' || strFragment[nPos] == '\'')
							return(new axDetectInfo(axTransType.Edifact, strFragment.Substring(nStart, nPos - nStart), ""));
					}
					return(new axDetectInfo(axTransType.Edifact, "", ""));
				}
				else if(strFragment[nPos]   == 'U' &&
					strFragment[nPos+1] == 'N' &&
					strFragment[nPos+2] == 'H' &&
					strFragment[nPos+3] == '+')
				{
					bFound = true;
				}
				// The plus sign of UNH+ is counted only when nPos reaches it, three characters
				// after the match.
				if(bFound && strFragment[nPos] == '+') nPlusCount++;
			}
			return(null);
		}
	}
}
