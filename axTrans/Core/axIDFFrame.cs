using System.Xml.Schema;
using System.Collections;

using axTrans.Map;

namespace axTrans.Core
{
	public class axIDFFrame
	{
		public Hashtable m_tabItemGroups = new Hashtable();

		axMapObject m_mapFirstLoop = null;
		Hashtable m_tabParents = null;
		axMapRoot m_mapRoot = null;
		axIDFItem m_idfItem = null;
		long m_nLoopSeq = -1;

		public int m_nCurrLoopId = -1;
		public Hashtable m_tabProcLoops = new Hashtable();

		axIDFProcSeqArray m_idfProcSeq = new axIDFProcSeqArray();

		public axIDFFrame(axMapRoot mapRoot)
		{
			m_mapRoot = mapRoot;
		}


		public Hashtable ParentsTable
		{
			set 
			{
				m_tabParents = value;
			}
		}


		public axMapObject FirstLoop
		{
			get 
			{
				return m_mapFirstLoop;
			}
			set 
			{
				m_mapFirstLoop = value;
			}
		}

		/// <summary>
		/// Get root of the map
		/// </summary>
		public axMapRoot MapRoot
		{
			get { return m_mapRoot; }
			set { m_mapRoot = value; }
		}

		/// <summary>
		/// Returns data of the current item in the group with passed index
		/// and moves that group to its next item.
		/// </summary>
		public string Next(axMapObject mapObj, int nIndex, bool bUseProcSeq)
		{
			return Next (mapObj, nIndex, ":", null, bUseProcSeq);

		}

		public string Next(axMapObject mapObj, int nIndex, string strSubElementSep, string escape, bool bUseProcSeq)
		{
			if (m_tabItemGroups.ContainsKey(nIndex))
			{
				axIDFGroup idfGroup = (axIDFGroup) m_tabItemGroups[nIndex];
				m_idfItem = (axIDFItem) idfGroup.Current;

				if (m_idfItem!=null)
				{
					if (!bUseProcSeq || (bUseProcSeq && !IsOnNextLoop(mapObj, m_idfItem.ProcSeq)))
					{
						idfGroup.MoveNext();
						return m_idfItem.GetData (strSubElementSep, escape);
					}
				}
			}

			return null;
		}

		public long GetProcSeq()
		{
			if (m_idfItem!=null) return m_idfItem.ProcSeq;
			return -1;
		}

		public axIDFItem LookAhead(int nIndex)
		{
			if (m_tabItemGroups.ContainsKey(nIndex))
			{
				axIDFItem idfItem = null;

				axIDFGroup idfGroup = (axIDFGroup) m_tabItemGroups[nIndex];
				idfItem = (axIDFItem) idfGroup.Current;

				return idfItem;
			}

			return null;
		}

		/// <summary>
		/// Returns array of parent loops ProcSeqs in top-bottom direction
		/// </summary>
		/// <returns></returns>
		private ArrayList GetParentProcSeqArray()
		{
			ArrayList arrProcSeqs = new ArrayList();

			int nParentId = m_nCurrLoopId;

			long nParentProcSeq;
			if (m_tabProcLoops.ContainsKey(nParentId))
			{
				nParentProcSeq = (long) m_tabProcLoops[nParentId];
				arrProcSeqs.Add (nParentProcSeq);
			}

			while (m_tabParents.ContainsKey (nParentId))
			{
				axMapObject mapObjParent = (axMapObject) m_tabParents[nParentId];

				if (m_tabProcLoops.ContainsKey(mapObjParent.Id))
				{
					nParentProcSeq = (long) m_tabProcLoops[mapObjParent.Id];
					arrProcSeqs.Add (nParentProcSeq);
				}

				nParentId = mapObjParent.Id;
			}

			return arrProcSeqs;
		}

		private bool IsOnNextLoop (axMapObject mapObj, long nCurrProcSeq)
		{
			if (!(m_mapRoot is axMapFileMsg)) return false;

			if (m_tabParents.ContainsKey (m_nCurrLoopId))
			{
				axMapFileMsg mapFileMsg = (axMapFileMsg) m_mapRoot;

				if (mapFileMsg.Looping == axLoopingType.BasedOnAllParents)
				{
					ArrayList a_nProcSeqsParents = GetParentProcSeqArray();

					// Have in mind that if its the child, we also need to have something
					// different than -1 in tabProcLoops, the first one is starter, so its ok
					// not to check it
					for (int i=0; i<a_nProcSeqsParents.Count; i++)
					{
						long nProcSeq = (long) a_nProcSeqsParents[i];
						if (nProcSeq == -1) return false;

						if (nCurrProcSeq > nProcSeq) return true;
					}
				}
				else if (mapFileMsg.Looping == axLoopingType.BasedOnParentOnly)
				{
					axMapObject mapObjParent = (axMapObject) m_tabParents[m_nCurrLoopId];

					if (m_tabProcLoops.ContainsKey(mapObjParent.Id))
					{
						long nProcSeq = (long) m_tabProcLoops[mapObjParent.Id];
						if (nProcSeq == -1) return false;   // Your parent is still running, wait for him

						if (nCurrProcSeq < nProcSeq) return false;
						else return true;
					}
				}
			}
			else
			{
				if (mapObj.SpecialInstruction != axSpecialInstruction.FlatOutput && mapObj.SpecialInstruction != axSpecialInstruction.FlatOutputInline)
				{
					if (m_nLoopSeq != -1 && nCurrProcSeq >= m_nLoopSeq)	return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Save current loop ID - it is used for fine control
		/// on what data will come (which loop hierarchy)
		/// </summary>
		/// <param name="nId"></param>
		public void SaveLoopIdPoint(int nId)
		{
			m_nCurrLoopId = nId;
		}

		public void InitSavePoint (long nCurrProcSeq)
		{
			if (!m_tabProcLoops.ContainsKey (m_nCurrLoopId))
				m_tabProcLoops.Add (m_nCurrLoopId, nCurrProcSeq);
		}

		/// <summary>
		/// Save last taken item procseq into temporary HS: 
		/// ID=LoopId, ProcSeq=procseq of ID mapObj.
		/// </summary>
		/// <param name="nCurrProcSeq"></param>
		public void SavePoint(long nCurrProcSeq)
		{
			if (m_nCurrLoopId == -1) return;

			if (m_tabProcLoops.ContainsKey (m_nCurrLoopId))
			{
				long nPrVal = (long) m_tabProcLoops[m_nCurrLoopId];

				nCurrProcSeq = m_idfProcSeq.Compute (m_nCurrLoopId, nCurrProcSeq);

				nPrVal = (nPrVal >= nCurrProcSeq && nCurrProcSeq != -1) ? nPrVal : nCurrProcSeq;
				m_tabProcLoops [m_nCurrLoopId] = nPrVal;
			}
			else
			{
				long nVal = -1;
				m_tabProcLoops.Add(m_nCurrLoopId, nVal);
			}
		}


		/// <summary>
		/// Returns next available or LookAhead from IDFGrpupItem. Changes const interface into object type.
		/// </summary>
		/// <param name="mapObj"></param>
		/// <returns>IDFItem</returns>
		public axIDFItem GetItem (axMapObject mapObj, bool bKeepSync)
		{
			if (m_tabItemGroups.ContainsKey (mapObj.Id))
			{
				axIDFGroup idfGroup = (axIDFGroup) m_tabItemGroups[mapObj.Id];

				axIDFItem idfItem = (axIDFItem) idfGroup.Current;

				if (idfItem!=null)
				{

					long nCurrProcSeq = idfItem.ProcSeq;

					if (!IsOnNextLoop(mapObj, nCurrProcSeq))
					{
						if (mapObj.SpecialInstruction == axSpecialInstruction.OutOfLoopData) return idfItem;	// Just return first item no matter what (this is custom usage, intended to provide data out from loops - ex. header row extracted with something like substring)

						nCurrProcSeq = idfGroup.GetNextProcSeq();

						if (mapObj.SpecialInstruction == axSpecialInstruction.None) SavePoint (nCurrProcSeq);
						if (mapObj.SpecialInstruction == axSpecialInstruction.FlatOutput) m_nLoopSeq = idfItem.ProcSeq;
						if (mapObj.SpecialInstruction == axSpecialInstruction.FlatOutputInline) m_nLoopSeq = nCurrProcSeq;

						return idfItem;
					}
					else
					{
						InitSavePoint (nCurrProcSeq);
					}
				}
			}

			return null;
		}


		/// <summary>
		/// Adds new element to current item ArrayList.
		/// </summary>
		public void Add (int nId, string strData, long nProcSeq, int nPart)
		{
			if (m_tabItemGroups.ContainsKey (nId))
			{
				axIDFGroup idfItemGroup = (axIDFGroup) m_tabItemGroups [nId];

				idfItemGroup.Add (strData, nProcSeq, nPart);
			}
			else
			{
				axIDFGroup idfItemGroup = new axIDFGroup();
				idfItemGroup.Add (strData, nProcSeq, nPart);
				m_tabItemGroups.Add (nId, idfItemGroup);
			}
		}

		/// <summary>
		/// Resets Group element indexer.
		/// </summary>
		public void Reset() 
		{
			IEnumerator iEnum = m_tabItemGroups.Values.GetEnumerator();
			while (iEnum.MoveNext())
			{
				axIDFGroup idfGroup = (axIDFGroup) iEnum.Current;
				idfGroup.Reset();
			}
		}

		/// <summary>
		/// Clears entire structure.
		/// </summary>
		public void Clear() 
		{
			m_tabItemGroups.Clear();
		}

		public override string ToString()
		{
			string strOut = "";

			IDictionaryEnumerator iEnum = m_tabItemGroups.GetEnumerator();
			while (iEnum.MoveNext())
			{
				strOut += string.Format ("ID={0}, Data={1}", iEnum.Key, iEnum.Value);
			}
			return strOut;
		}
	}
}
