/*
 * License keys start with a three-character check prefix: two digits from a weighted digit sum
 * plus an edition digit. After the prefix come the expiry's file-time digits, split by hyphens,
 * with each '0' written as 'X'. GenerateFor builds a key through ToString. CheckValid and
 * GetExpiration reverse it through ToNumbers, which checks the prefix, and then compare the expiry
 * with local time.
 */
using System;
using axTrans.Exceptions;

namespace axTrans.Core
{
	public enum axEdition { Lite, Enterprise }

	public sealed partial class axLicenseKey
	{
		public axLicenseKey()
		{}

		/// <summary>
		/// Throw new exception which we catch and handle properly down the line.
		/// </summary>
		private static void Warn()
		{
			throw new axLicenseException("Product is not licensed. License key is not valid.");
		}

		/// <summary>
		/// Returns remaining day number.
		/// </summary>
		public static int CheckValid(string strLicenseKey, axEdition level)
		{
			// Null or short keys throw here, before ToNumbers reads the three-character prefix.
			if (strLicenseKey == null || strLicenseKey.Length < 8) Warn();

			string sNumbers = ToNumbers(strLicenseKey, level);

			for (int i=0; i<sNumbers.Length; i++)
			{
				if (!Char.IsDigit(sNumbers[i])) Warn();
			}

			DateTime dtShouldBeValid = DateTime.FromFileTime (long.Parse(sNumbers));
			DateTime dtTrue = DateTime.Now;

			if (DateTime.Compare (dtTrue, dtShouldBeValid) > 0) throw new axLicenseException("License expired or not valid. Please obtain valid license key.");

			// Days truncates, so an expiry 36 hours away returns 1.
			return dtShouldBeValid.Subtract (dtTrue).Days;
		}

		/// <summary>
		/// Generates license key for specified days number.
		/// </summary>
		public static string GenerateFor(int nDays, axEdition level)
		{
			DateTime dtTrue = DateTime.Now;
			dtTrue = dtTrue.AddDays (nDays);

			// ToFileTime gives the expiry as a decimal tick count, which ToString turns into the
			// key.
			return ToString (dtTrue.ToFileTime().ToString(), level);
		}

		/// <summary>
		/// Computes 3-digit key part for specified file time bin.
		/// </summary>
		static private string GetCheckNumber(string str, int nOffset, axEdition edLevel)
		{
			int nSum = 10;
			for (int nI= nOffset; nI < str.Length; nI++)
			{
				char chAtI = str[nI];

				if (!Char.IsNumber (chAtI))
				{
					Warn();
				}

				int n = int.Parse (chAtI.ToString());
				
				// Digits 4 and 2 add nothing. For example, "1234" sums 1*7 + 3*7 = 28 onto 10,
				// giving 38.
				if (n == 4 || n == 2) continue;

				nSum += (nI < 4) ? n * 7 : n;
			}

			// Sums under 100 are scaled by 7, so 38 becomes 266. Digits two and three give "66",
			// and Lite adds "1" to make "661".
			if (nSum < 100) nSum *= 7;

			string sResult = nSum.ToString();

			sResult = sResult.Substring (1, 2);

            if (axEdition.Lite == edLevel)
                sResult += "1";
            else if (axEdition.Enterprise == edLevel)
                sResult += "2";

			return sResult;
		}

		/// <summary>
		/// Interprets passed string as key number, checks it 
		/// and returns file time string (numbers only, range 1-9).
		/// </summary>
		static private string ToNumbers(string str, axEdition edLevel)
		{
			string sResult = "";

			// Starts at index 3 to skip the prefix. Hyphens are dropped and each 'X' becomes '0'
			// again.
			for (int i = 3; i<str.Length; i++)
			{
				char ch = str[i];

				switch (ch)
				{
					case '-':
					break;

					case 'X':
						sResult += "0";
					break;

					default:
						sResult += ch;
					break;
				}
			}

			string sKeyCheck = str.Substring (0, 3);

            if (axEdition.Lite == edLevel)
            {
                // A Lite check accepts a prefix built for either edition. An Enterprise check
                // accepts only the Enterprise prefix.
                if (sKeyCheck != GetCheckNumber(sResult, 0, axEdition.Enterprise) &&
                    sKeyCheck != GetCheckNumber(sResult, 0, axEdition.Lite))
                {
                    Warn();
                }
            }
            else if (sKeyCheck != GetCheckNumber(sResult, 0, axEdition.Enterprise))
            {
                Warn();
            }

			return sResult;
		}
		
		/// <summary>
		/// Interprets passed 19-digit string as file date
		/// and returns its key representation.
		/// </summary>
		static private string ToString(string str, axEdition edLevel)
		{
			string sCheckNumber = GetCheckNumber (str, 0, edLevel).ToString();

			for (int i = 0; i < str.Length; i++)
			{		
				// A hyphen goes before digits 0, 5, 10 and 14, so 19 digits form groups of 5, 5, 4
				// and 5 after the prefix.
				if (i ==  0 || i == 5 || i == 10 || i == 14) sCheckNumber += "-";

				char ch = str[i];

				switch (ch)
				{
					case '0':
						sCheckNumber += "X";
					break;

					default:
						sCheckNumber += ch;
					break;
				}
			}

			return sCheckNumber;
		}

		/// <summary>
		/// Runs the same checks as CheckValid but returns the expiry as a local-time string instead
		/// of the days left.
		/// </summary>
		public static string GetExpiration(string strLicenseKey, axEdition level)
		{
			if (strLicenseKey == null || strLicenseKey.Length < 8) Warn();

			string sNumbers = ToNumbers(strLicenseKey, level);

			for (int i=0; i<sNumbers.Length; i++)
			{
				if (!Char.IsDigit(sNumbers[i])) Warn();
			}

			DateTime dtShouldBeValid = DateTime.FromFileTime (long.Parse(sNumbers));
			DateTime dtTrue = DateTime.Now;

			if (DateTime.Compare (dtTrue, dtShouldBeValid) > 0) throw new axLicenseException("License expired or not valid. Please obtain valid license key.");

			return dtShouldBeValid.ToString();
		}
	}
}
