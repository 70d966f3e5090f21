/*
 * Generates and checks license keys that carry an expiry moment as a file-time number. GenerateFor
 * adds the given days to now, and ToString puts a check digit in front and swaps some digits for
 * letters, with dashes between groups. CheckValid undoes this through ToNumbers, verifies the
 * check digit and that only digits remain, and throws axLicenseException once the current time is
 * past the decoded one.
 */
using System;

using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axLicenseKey.
	/// </summary>
	public sealed partial class axLicenseKey
	{
		static public void CheckValid(String strLicenseKey)
		{
			if(strLicenseKey==null || strLicenseKey.Length < 8)
				Warn();

			string strKey = ToNumbers(strLicenseKey);
			
			for(int i=0; i<strKey.Length; i++)
				if(!Char.IsDigit(strKey[i]))
					Warn();

			DateTime dtKey = DateTime.FromFileTime(long.Parse(strKey));
			DateTime dtCurr = DateTime.Now;

			if(DateTime.Compare(dtCurr, dtKey) > 0)
				throw new axLicenseException("License expired. Product can be used for 90 days only");
		}

		static public String GenerateFor(int nDays)
		{
			DateTime dt = DateTime.Now;
			dt = dt.AddDays(nDays);

			return ToString(dt.ToFileTime().ToString());
		}

		/// <summary>
		/// Sums the decimal digits from nOffset onward and returns the first character of that sum;
		/// for example "1934" sums to 17, giving '1'. Any non-digit makes int.Parse throw.
		/// </summary>
		static private char GetCheckNumber(String str, int nOffset)
		{
			int nInt=0;
			for(int i=nOffset; i<str.Length; i++)
			{
				char c=str[i];
				int d = int.Parse(c.ToString());
				nInt += d;
			}
			
			String str2 = nInt.ToString();
			return str2[0];
		}

		static private String ToNumbers(String str)
		{
			String str2="";
			// Index 0 holds the check digit, so decoding starts at 1. Dashes are dropped, and
			// characters outside the table pass through unchanged.
			for(int i=1; i<str.Length; i++)
			{
				char c=str[i];
				switch(c)
				{
					case 'L':
						str2 += "5";
						break;
					case 'F':
						str2 += "0";
						break;
					case 'D':
						str2 += "8";
						break;
					case 'R':
						str2 += "7";
						break;
					case 'U':
						str2 += "9";
						break;
					case 'X':
						str2 += "2";
						break;
					case 'T':
						str2 += "1";
						break;
					case '-':
						break;
					default:
						str2 += c;
						break;
				}
			}

			char cCheck = GetCheckNumber(str2, 0);
			if(cCheck != str[0])
				Warn();
			return str2;
		}

		static private String ToString(String str)
		{
			String str2;
			char cCheck = GetCheckNumber(str, 0);
			str2 = cCheck.ToString();
			for(int i=0; i<str.Length; i++)
			{
				// Dashes go before the digits at indexes 5, 10 and 15, so the digits fall into
				// groups of five after the check digit.
				switch(i)
				{
					case 5:
					case 10:
					case 15:
						str2 += "-";
						break;
				}
				char c=str[i];
				switch(c)
				{
					case '5':
						str2 += "L";
						break;
					case '0':
						str2 += "F";
						break;
					case '8':
						str2 += "D";
						break;
					case '7':
						str2 += "R";
						break;
					case '9':
						str2 += "U";
						break;
					case '2':
						str2 += "X";
						break;
					case '1':
						str2 += "T";
						break;
					default:
						str2 += c;
						break;
				}
			}
			return str2;
		}
	}
}
