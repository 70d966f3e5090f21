/*
 * Holds the frames created from map roots and a view table of item groups keyed by id. Every frame
 * gets the same parents table reference. AddForView caps each group at 100 data items plus one
 * notice. A separate helper tracks, per current id, the highest non-negative processing sequence
 * seen so far.
 */
using System;
using System.Collections;
using System.Data;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Represents all idfs
	/// </summary>
	public partial class axIDFTable : ArrayList
	{
		public axIDFTable(axMap map)
		{
			m_map = map;
		}
		
		public axMap	Map
		{
			get { return m_map; }
		}
		
		/// <summary>
		/// Creates an idf as an item in the arraylist 
		/// </summary>
		/// <param name="mapRoot">to be used as a frame</param>
		public axIDFFrame  CreateFrame(axMapRoot mapRoot)
		{
			axIDFFrame  idfFrame = new axIDFFrame (mapRoot);
			Add(idfFrame);
			// Every frame shares this one parents table, so a change made through one frame is
			// seen by all.
			idfFrame.ParentsTable = m_tabParents;
			return idfFrame;
		}

		
		public void Prepare()
		{			
			
		}

		public axIDFGroup GetGroupForView(int nIndex)
		{
			if(m_tabItemGroupsView.ContainsKey(nIndex))
			{
				return (axIDFGroup)m_tabItemGroupsView[nIndex];
			}
			return null;
		}

        internal string GetData(int nIndex)
        {
			if(m_tabItemGroupsView.ContainsKey(nIndex))
			{
				axIDFGroup grp = (axIDFGroup)m_tabItemGroupsView[nIndex];
                if (grp.Count > 0)
                {
                    // Only the first item of the group is returned. An id with no group, or an
                    // empty one, gives "".
                    axIDFItem item = grp[0];
                    if (item != null) 
                        return item.GetData(null, null);
                }                    
			}
			return "";
        }
		
		public void AddForView(int nId, string strData, long nProcSeq, int nPart)
		{
			axIDFGroup grp;
			if(m_tabItemGroupsView.ContainsKey(nId))
			{
				grp = (axIDFGroup)m_tabItemGroupsView[nId];
				// The 101st item is replaced by the notice text, and the group then stops growing.
				// Items 1 to 100 are kept as given.
				if (grp.Count < 101)
				{
					if (grp.Count == 100)
						strData = "Display is limited to 100 items. There were more items however...";
					grp.Add(strData, nProcSeq, nPart);
				}
			}
			else
			{
				grp = new axIDFGroup();
				grp.Add(strData, nProcSeq, nPart);
				m_tabItemGroupsView.Add(nId, grp);
			}
		}

		
        axMap m_map = null;

	}

    class axIDFProcSeqArray
    {
        System.Collections.ArrayList m_arrProcSeq = new ArrayList();
        int m_nCurrId = 0;
        public axIDFProcSeqArray()
        {
            
        }
        /// <summary>
        /// A change of id clears the history. The result is the largest non-negative value seen for
        /// the id, or -1 when the current value is -1. For id 5 with 3, 7, 4 and -1 the results are
        /// 3, 7, 7 and -1.
        /// </summary>
        public long Compute(int nCurrId, long nCurrProcSeq)
        {
            if (m_nCurrId != nCurrId)
                m_arrProcSeq.Clear();
            m_nCurrId = nCurrId;
            m_arrProcSeq.Add(nCurrProcSeq);
            long nMaxProcSeq = -1;
                foreach (long n in m_arrProcSeq)
                {
                    if (n > -1 && n > nMaxProcSeq)
                        nMaxProcSeq = n;
                }
            // Past 100 entries the history is cut to the current value and the maximum, so the
            // maximum survives.
            if (m_arrProcSeq.Count > 100)
            {
                m_arrProcSeq.Clear();
                m_arrProcSeq.Add(nCurrProcSeq);
                m_arrProcSeq.Add(nMaxProcSeq);
            }
            if (nCurrProcSeq == -1)
                return -1;
            else
                return nMaxProcSeq;
        }
    }

}
