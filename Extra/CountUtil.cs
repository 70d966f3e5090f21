/*
 * Keeps named integer counters in memory, keyed by the parameter string, plus a second table that
 * holds a snapshot of a counter taken on request. Each public method takes an id, a data string
 * and the counter name. It checks the name, then updates or reads the counter. It returns either
 * the data unchanged or the counter's value as text. A counter that was never set reads as zero.
 */
using System;
using System.Collections;

namespace Extra
{
	public class CountUtil
	{
		/// <summary>
		/// Current values by counter name; a missing key is treated as zero.
		/// </summary>
		private Hashtable m_tabCounts = new Hashtable();
		/// <summary>
		/// Snapshots written only by SaveCount; later increments or resets don't change them.
		/// </summary>
		private Hashtable m_tabSavedCounts = new Hashtable();

		public CountUtil()
		{
		}

		private void CheckParams(String strParameters)
		{
			// Every public method calls this first, so a null or empty name throws before any
			// table is touched.
			if (strParameters == null || strParameters.Length == 0)
				throw new Exception("Wrong parameter");
		}

		private void SetCount(String strCountName, int ncount)
		{
			// Remove then Add replaces the value, because Hashtable.Add throws on a key already
			// present.
			if (m_tabCounts.Contains(strCountName))
				m_tabCounts.Remove(strCountName);
			m_tabCounts.Add(strCountName, ncount);
		}

		private void SaveCount(String strCountName)
		{
			int ncount = GetCount(strCountName);
			if (m_tabSavedCounts.Contains(strCountName))
				m_tabSavedCounts.Remove(strCountName);
			m_tabSavedCounts.Add(strCountName, ncount);
		}

		private void IncCount(String strCountName)
		{
			int ncount = GetCount(strCountName);
			if (m_tabCounts.Contains(strCountName))
				m_tabCounts.Remove(strCountName);
			// A counter that was never set reads 0 and is stored as 1; DecCount likewise stores
			// -1.
			m_tabCounts.Add(strCountName, ++ncount);
		}

		private void DecCount(String strCountName)
		{
			int ncount = GetCount(strCountName);
			if (m_tabCounts.Contains(strCountName))
				m_tabCounts.Remove(strCountName);
			m_tabCounts.Add(strCountName, --ncount);
		}

		private int GetCount(String strCountName)
		{
			if (m_tabCounts.Contains(strCountName))
				return (int)m_tabCounts[strCountName];
			return 0;
		}

		private int GetSavedCount(String strCountName)
		{
			if (m_tabSavedCounts.Contains(strCountName))
				return (int)m_tabSavedCounts[strCountName];
			return 0;
		}

		private String GetCountString(String strCountName)
		{
			return GetCount(strCountName).ToString();
		}

		private String GetSavedCountString(String strCountName)
		{
			return GetSavedCount(strCountName).ToString();
		}

		public String ResetCount(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			SetCount(strParameters, 0);
			// The data is passed through unchanged, and nId is not used here or by any other
			// public method.
			return strData;
		}

		public String GetResetCount(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			SetCount(strParameters, 0);
			return GetCountString(strParameters);
		}

		public String GetCount(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			return GetCountString(strParameters);
		}

		/// <summary>
		/// Returns the last snapshot, or "0" if this name was never saved.
		/// </summary>
		public String GetSavedCount(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			return GetSavedCountString(strParameters);
		}

		public String IncrementCount(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			IncCount(strParameters);
			return strData;
		}

		public String IncrementCountSave(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			IncCount(strParameters);
			// Saving after the increment makes the snapshot equal the new value, e.g. 2 becomes 3
			// and 3 is saved.
			SaveCount(strParameters);
			return strData;
		}
		
		public String GetIncrementCount(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			IncCount(strParameters);
			return GetCountString(strParameters);
		}

		public String GetIncrementCountSave(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			IncCount(strParameters);
			SaveCount(strParameters);
			return GetCountString(strParameters);
		}

		public String DecrementCount(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			DecCount(strParameters);
			return strData;
		}

		public String GetDecrementCount(int nId, String strData, String strParameters)
		{
			CheckParams(strParameters);
			DecCount(strParameters);
			return GetCountString(strParameters);
		}
	}
}
