/*
 * Builds digit-only stamps from the local clock: dates as year, month and day, times as hour and
 * minute, each part zero-padded to two digits except a full year. axAccessor uses the long date
 * and date-time forms to fill the %SystemDate% and %SystemDateTime% data path macros.
 */
using System;

namespace axTrans.Core
{
	/// <summary>
	/// formats current date and time for data paths
	/// </summary>
	internal class axDateTimeHelper
	{
		private axDateTimeHelper()
		{
		}

		private static string GetDate(bool fullYear)
		{
			DateTime tmNow = DateTime.Now;
			return FormatDate(tmNow, fullYear);
		}

		private static string FormatDate(DateTime tm, bool fullYear)
		{
			int nYear = tm.Year;
			string strYear = nYear.ToString();
			if(!fullYear)
			{
				// The short year is the offset from 2000, so years 2000 to 2009 give 00 to 09; the
				// sign flip turns earlier years into positive offsets.
				nYear -= 2000;
				if(nYear<0)
					nYear *= -1;
				strYear = nYear.ToString();
				if(nYear<10)
					strYear = "0" + nYear.ToString();
			}
			else
				strYear = nYear.ToString();

			int nMonth = tm.Month;
			string strMonth = nMonth.ToString();
			if(nMonth<10)
				strMonth = "0" + nMonth.ToString();

			int nDay = tm.Day;
			string strDay = nDay.ToString();
			if(nDay<10)
				strDay = "0" + nDay.ToString();

			return strYear + strMonth + strDay;
		}

		public static string CurrentShortDate()
		{
			return GetDate(false);
		}

		public static string CurrentLongDate()
		{
			return GetDate(true);
		}

		public static string CurrentDateTime()
		{
			// Now is read once so the date and time parts come from the same instant, giving
			// twelve digits.
			DateTime tmNow = DateTime.Now;
			return FormatDate(tmNow, true) + FormatTime(tmNow);
		}

		public static string CurrentTime()
		{
			return FormatTime(DateTime.Now);
		}

		private static string FormatTime(DateTime tmNow)
		{
			int nHour = tmNow.Hour;
			string strHour = nHour.ToString();
			if(nHour<10)
				strHour = "0" + nHour.ToString();
			int nMinute = tmNow.Minute;
			string strMinute = nMinute.ToString();
			if(nMinute<10)
				strMinute = "0" + nMinute.ToString();
			return strHour + strMinute;
		}
	}
}
