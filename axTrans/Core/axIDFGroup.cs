/*
 * Adds cursor movement and lookahead to the item list. MoveNext and MovePrev shift the shared
 * current index. The lookahead methods read the sequence number of the item one or two places past
 * that index, and return -1 when no such item exists.
 */
using System;
using System.Collections;

namespace axTrans.Core
{
	public partial class axIDFGroup : IEnumerator
	{
		public int Count
		{
			get { return m_arrItems.Count; }
		}

		public long GetNextProcSeq()
		{
			int nNext = m_nCurrItem + 1;

			if (nNext >=0 && nNext < m_arrItems.Count)
			{
				axIDFItem idfItem = (axIDFItem) m_arrItems[nNext];
				return idfItem.ProcSeq;
			}

			return -1;
		}

		public long GetNextNextProcSeq()
		{
			int nNextNext = m_nCurrItem + 2;

			if (nNextNext >=0 && nNextNext < m_arrItems.Count)
			{
				axIDFItem idfItem = (axIDFItem) m_arrItems[nNextNext];
				return idfItem.ProcSeq;
			}

			return -1;
		}


		public bool MoveNext ()
		{
			m_nCurrItem ++;

			// The index stays incremented even when this returns false, so Current then returns
			// null until Reset or MovePrev.
			if (m_nCurrItem < m_arrItems.Count) return true;
			return false;
		}

		public void MovePrev ()
		{
			m_nCurrItem --;
		}

		/// <summary>
		/// Adds new element to current item ArrayList.
		/// </summary>
		public void Add (string strData, long nProcSeq, int nPart)
		{
			// Same grouping rule as the int overload, but it takes a long sequence number, which
			// is what AddForView passes through.
			if (m_idfLastItem == null || m_idfLastItem.IsPartTaken (nProcSeq, nPart))
			{
				axIDFItem idfItem = new axIDFItem (strData, nProcSeq, nPart);
				m_arrItems.Add (idfItem);
				m_idfLastItem = idfItem;
			}
			else
			{
				m_idfLastItem.AddPart (strData, nPart);
			}
		}

	}
}
