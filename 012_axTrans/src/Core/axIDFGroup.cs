using System;
using System.Collections;

namespace axTrans.Core
{
	public class axIDFGroup : IEnumerator
	{
		axIDFItem m_idfLastItem = null;
		int m_nCurrItem = 0;
		ArrayList	m_arrItems = new ArrayList();

		public axIDFGroup()	{}

		public int Count
		{
			get { return m_arrItems.Count; }
		}

		public axIDFItem this[int nindex] { get { return (axIDFItem) m_arrItems [nindex]; } }

		public void Reset()
		{
			m_nCurrItem = -1;
		}

		public object Current
		{
			get 
			{ 
				if (m_nCurrItem >= 0 && m_nCurrItem < m_arrItems.Count)
					return m_arrItems[m_nCurrItem]; 

				return null;
			}

			set { m_arrItems[m_nCurrItem] = value; }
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

		public IEnumerator GetEnumerator()
		{
			return m_arrItems.GetEnumerator();
		}

		public override string ToString()
		{
			string strOut = "";

			foreach (axIDFItem idfItem in m_arrItems)
			{
				strOut += idfItem.ToString();
			}

			return strOut;
		}
	}
}
