/*
 * Supplies date, time and counter values as strings for EDI output. Dates come out as yyyyMMdd or
 * yyMMdd, and times as HHmm. Date-time values join the two with a colon. Date strings read from
 * SQL are reformatted the same way.
 */
namespace EDI {
using System;

/// <summary>
/// Implement a set of EDI functions
/// </summary>
public class X12Util {

	/// <summary>
	/// Per-instance counter read only by SimpleCount; it is never reset.
	/// </summary>
	private int m_nCount = 0;

	////////////////////////////////////////////////////////////////////
	// Constructor functions
	public X12Util()
	{
	}

	private string GetDate(bool fullYear) {
		DateTime tm = DateTime.Now;
		return FormatDate(tm, fullYear);
	}

	/// <summary>
	/// Zero-pads month and day to two digits, so 5 March 2007 gives "20070305" with fullYear and
	/// "070305" without.
	/// </summary>
	private string FormatDate(DateTime tm, bool fullYear) {
		int nYear = tm.Year;
		String sYear = nYear.ToString();

		if(!fullYear) {
			// Two-digit year is the year's last two digits, e.g. 1999 -> "99", 2007 -> "07".
			nYear	%= 100;
			if(nYear < 10) sYear = "0" + nYear.ToString();
			else sYear = nYear.ToString();
		}
		else sYear = nYear.ToString();
		
		int nMonth = tm.Month;
		String sMonth = nMonth.ToString();
		if(nMonth < 10) sMonth = "0" + nMonth.ToString();
		
		int nDay = tm.Day;
		String sDay = nDay.ToString();
		if(nDay < 10) sDay = "0" + nDay.ToString();
		
		return sYear + sMonth + sDay;
	}

	/// <summary>
	/// These public methods share one (id, data, parameters) signature; the date and time methods
	/// ignore all three.
	/// </summary>
	public string CurrentShortDate(int nId, string strData, string strParameters) {
		return GetDate(false);
	}

	public string CurrentLongDate(int nId, string strData, string strParameters) {
		return GetDate(true);
	}

	public string CurrentShortDateTime(int nId, string strData, string strParameters) {
		// The result looks like "070305:0914"; the date and the time each read the clock
		// separately.
		return GetDate(false) + ":" + CurrentTime(nId, "", "");
	}

	public string CurrentLongDateTime(int nId, string strData, string strParameters) {
		return GetDate(true) + ":" + CurrentTime(nId, "", "");
	}

	/// <summary>
	/// Hours follow DateTime.Hour's 24-hour clock, so 9:04 pm gives "2104"; seconds are dropped.
	/// </summary>
	public string CurrentTime(int nId, string strData, string strParameters) {
		DateTime tm = DateTime.Now;

		int nHour = tm.Hour;
		String sHour = nHour.ToString();
		if(nHour < 10) sHour = "0" + nHour.ToString();

		int nMinute = tm.Minute;
		String sMinute = nMinute.ToString();
		if(nMinute < 10)	sMinute = "0" + nMinute.ToString();
		
		return sHour + sMinute;
	}

	public string SimpleCount(int nId, string strData, string strParameters) {
		// The counter is incremented before formatting, so the first call returns "1".
		m_nCount++;
		return m_nCount.ToString();
	}

	public string SQLDateToEDI(int nId, string strData, string strParameters) {
		// Null or empty input returns an empty string; other text goes to DateTime.Parse, which
		// throws if it cannot read it.
		if(strData == null || strData.Length <= 0) return "";

		DateTime tm = DateTime.Parse(strData);
		return FormatDate(tm, true);
	}

	public string SQLDateToShortEDI(int nId, string strData, string strParameters) {
		if(strData == null || strData.Length <= 0) return "";

		DateTime tm = DateTime.Parse(strData);
		return FormatDate(tm, false);
	}
}
}
