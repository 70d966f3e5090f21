using System;
using System.Collections;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axIDFGroup.
	/// </summary>
	public partial class axIDFGroup
	{
		/// <summary>
		/// Last item created. It keeps taking parts until a part that is already filled arrives.
		/// </summary>
		private axIDFItem m_idfLastItem = null;
		private int m_nCurrItem = 0;
		private ArrayList m_arrItems = new ArrayList();

		public axIDFGroup()
		{
		}

		public axIDFItem this[int nindex]
		{
			get
			{
				return (axIDFItem)m_arrItems[nindex];
			}
		}

		/// <summary>
		/// Resets the current item to the begin of list
		/// </summary>
		public void Reset()
		{
			// Back to index 0, where a new group starts: Current is the first item again.
			m_nCurrItem = 0;
		}

		/// <summary>
		/// Retrieves the current item
		/// </summary>
		public Object Current
		{
			get
			{
				if(m_nCurrItem >= 0 && m_nCurrItem < m_arrItems.Count)
					return m_arrItems[m_nCurrItem];
				else
					return null;
			}
			set
			{
				m_arrItems[m_nCurrItem] = value;
			}
		}

		/// <summary>
		/// Get next proc seq if less then current
		/// </summary>
		/// <param name="nCurrProcSeq"></param>
		public void SetNextProcSeq(ref int nCurrProcSeq)
		{
			// Lowers the shared proc seq to the next item's value. A value of -1 means unset, and
			// then any value is taken.
			int nNextItem = m_nCurrItem+1;
			if(nNextItem>=0 && nNextItem<m_arrItems.Count)
			{
				axIDFItem idfItem = (axIDFItem)m_arrItems[nNextItem];
				if(idfItem.ProcSeq < nCurrProcSeq || nCurrProcSeq == -1)
					nCurrProcSeq = (int)idfItem.ProcSeq;
			}
		}

		/// <summary>
		/// Add item to the list. Arrange all objects by simbol index and process sequence number
		/// </summary>
		public void Add(String strData, int nProcSeq, int nPart)
		{
			// A new item is started when none exists yet or the part is already filled. Otherwise
			// the part is merged, so parts 1 and 2 arriving in a row form one item.
			if(m_idfLastItem==null || m_idfLastItem.IsPartTaken(nProcSeq, nPart))
			{
				axIDFItem item = new axIDFItem(strData, nProcSeq, nPart);
				m_arrItems.Add(item);
				m_idfLastItem = item;
			}
			else
				m_idfLastItem.AddPart(strData, nPart);
		}

		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_arrItems.GetEnumerator();
		}

		/// <summary>
		/// For test purposes only
		/// </summary>
		public override String ToString()
		{
			string str="";

			foreach(axIDFItem item in m_arrItems)
				str += item.ToString();

			return str;
		}
	}
}
