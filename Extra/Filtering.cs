/*
 * Filters that return the given data to let it pass or null to drop it, keyed by an integer id.
 * Single and Limit share a table of per-id counts that ResetLimits empties, while Keep stores
 * whether its latest call matched so that KeepIt can pass or drop data on that result.
 */
using System;
using System.Collections;

namespace Extra
{
    public class Filtering
    {
        public String Single(int nId, String strData, String strParameters)
        {
            if (strData == null || strData.Length == 0)
                return null;

            if (!m_tabCounts.ContainsKey(nId))
            {
                m_tabCounts.Add(nId, 1);
                return strData;
            }
            return null;
        }

        public String ResetLimits(int nId, String strData, String strParameters)
        {
            m_tabCounts.Clear();
            return strData;
        }

        public String Limit(int nId, String strData, String strParameters)
        {
            if (strData == null || strData.Length == 0 || strParameters == null || strParameters.Length == 0)
                return null;

            if (!m_tabCounts.ContainsKey(nId))
            {
                // The first call for an id stores the limit and passes. With "3", calls two and
                // three decrement it to 2 and then 1, and the fourth call sees 1 and returns null.
                int nCount = int.Parse(strParameters);
                m_tabCounts.Add(nId, nCount);
            }
            else
            {
                int nCurCount = (int)m_tabCounts[nId];
                if (nCurCount <= 1)
                    return null;
                m_tabCounts[nId] = --nCurCount;
            }
            return strData;
        }

        private bool _keep = false;

        public String Keep(int nId, String strData, String strParameters)
        {
            // Cleared first so that empty input or no match leaves KeepIt dropping data.
            _keep = false;

            if (strData == null || strData.Length == 0 || strParameters == null || strParameters.Length == 0)
                return null;

            String[] astrEntries = strParameters.Split(',');

            for (int i = 0; i < astrEntries.Length; ++i)
            {
                // Entries are compared exactly, so a space after a comma stops a match.
                if (astrEntries[i] == strData)
                {
                    _keep = true;
                    return strData;
                }
            }

            return null;
        }

        public String KeepIt(int nId, String strData, String strParameters)
        {
            if (_keep)
                return strData;
            return null;
        }

        private Hashtable m_tabCounts = new Hashtable();		// nId -> limit count for <limit> and <single> filters
    }
}
