using System;
using System.Collections;

namespace axTrans.Core
{
	/// <summary>
	/// Single data item of the input document, split into parts.
	/// </summary>
	public class axIDFItem
	{
		private long m_nProcSeq;
		private ArrayList m_arrData = new ArrayList();

		/// <summary>
		/// Constructor.
		/// </summary>
		public axIDFItem(String strData, long nProcSeq, int nPart)
		{
			// The data lands at index nPart, with nulls before it.
			for(int i=0; i<nPart; i++)
				m_arrData.Add(null);
			m_arrData.Add(strData);
			m_nProcSeq = nProcSeq;
		}

		/// <summary>
		/// Empty constructor.
		/// </summary>
		protected axIDFItem()
		{
		}

		/// <summary>
		/// Put data into the given part.
		/// </summary>
		public void AddPart(String strData, int nPart)
		{
			if(m_arrData.Count <= nPart)
			{
				for(int i=m_arrData.Count; i<nPart; i++)
					m_arrData.Add(null);
				m_arrData.Add(strData);
			}
			else
				m_arrData[nPart] = strData;
		}

		/// <summary>
		/// Indicates if the given part already holds data.
		/// </summary>
		public bool IsPartTaken(long nProcSeq, int nPart)
		{
			// An item holding a single entry always counts as taken, so the next Add starts a new
			// item.
			if(m_arrData.Count == 1)
				return true;
			else if(m_arrData.Count <= nPart)
				return false;
			else if(m_arrData[nPart] == null)
				return false;
			else
				return true;
		}

		/// <summary>
		/// Returns the data with parts joined by the sub element separator. With an escape
		/// string, a separator inside a part is written escaped.
		/// </summary>
		public String GetData(String strSubElementSep, String strEscape = null)
		{
			// A null separator defaults to ':'. Only the first character is ever used.
			if(strSubElementSep == null)
				strSubElementSep = ":";

			string strData = "";
			// Index 0 is skipped for multi-part items; each part is prefixed with the separator and
			// the first one is dropped, so [null,"A",null,"B"] gives "A::B".
			if(m_arrData.Count > 1)
			{
				for(int i=1; i<m_arrData.Count; i++)
					if(m_arrData[i] == null)
						strData += strSubElementSep[0];
					else
						strData += strSubElementSep[0] + (strEscape == null ? m_arrData[i].ToString() : m_arrData[i].ToString().Replace(strSubElementSep.Substring(0, 1), strEscape + strSubElementSep[0]));
			}
			else
				return m_arrData[0] != null ? m_arrData[0].ToString() : null;

			return strData.Substring(1);
		}

		/// <summary>
		/// Process sequence number.
		/// </summary>
		public long ProcSeq
		{
			get { return m_nProcSeq; }
			set { m_nProcSeq = value; }
		}

		public override String ToString()
		{
			return GetData(":");
		}
	}
}
