using System;
using System.Collections;
using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Supporting class for input document and map loop synchronizations.
	/// </summary>
	public partial class axIDFTable
	{
		private Hashtable m_tabItemGroupsView = new Hashtable();
		private Hashtable m_tabItemGroups = new Hashtable();
		/// <summary>
		/// Starts at MaxValue so the first SetNextProcSeq lowers it.
		/// </summary>
		private int m_nCurrProcSeq = Int32.MaxValue;
		/// <summary>
		/// -1 means no loop point has been saved yet.
		/// </summary>
		private int m_nCurrLoopId = -1;
		private Hashtable m_tabProcLoops = new Hashtable();
		private axMapObject	m_mapFirstLoop	= null;
		private Hashtable	m_tabParents	= null;

		/// <summary>
		/// Constructor
		/// </summary>
		public axIDFTable()
		{
		}

		/// <summary>
		/// Get/set first loop of the map for which synchronization is created
		/// </summary>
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
		/// Get the pair object-parent for each and every mapped object.
		/// Used for synchronization.
		/// </summary>
		public Hashtable ParentsTable
		{
			set
			{
				m_tabParents = value;
			}
		}

		/// <summary>
		/// Get next item for this id. Used for "TmpMap".
		/// </summary>
		public String Next(int nIndex)
		{
			return Next(nIndex, ":");
		}

		public String Next(int nIndex, String strSubElementSep)
		{
			// Returns the current item and then advances, or null when the id is unknown or the
			// group is exhausted.
			if(m_tabItemGroups.ContainsKey(nIndex))
			{
				axIDFGroup idfGroup = (axIDFGroup)(m_tabItemGroups[nIndex]);
				axIDFItem idfItem = (axIDFItem)idfGroup.Current;
				if(idfItem!=null)
				{
					idfGroup.MoveNext();
					return idfItem.GetData(strSubElementSep);
				}
			}
			return null;
		}

		/// <summary>
		/// Indicate if we're on the new pass for the iterated loop
		/// </summary>
		private bool IsOnNextLoop(axIDFItem idfItem)
		{
			// ParentsTable must be set before GetItem is called, otherwise this line throws on the
			// null table.
			if(m_tabParents.ContainsKey(m_nCurrLoopId))
			{
				axMapObject mapParentLoop = (axMapObject)m_tabParents[m_nCurrLoopId];
				if(m_tabProcLoops.ContainsKey(mapParentLoop.Id))
				{
					int nCurrSeq = (int)m_tabProcLoops[mapParentLoop.Id];
					if(nCurrSeq == -1) //This is symbol outside the nested loops
						return false;

					if(idfItem.ProcSeq > nCurrSeq) //If proc seq greater then current loop index then we're on next iteration
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Save point and proc sequence where loop is interrupted by data
		/// </summary>
		private void SavePoint(int nId)
		{
			// The first call only records the loop id. Later calls store the proc seq reached in
			// the previous loop and reset it to -1, so SetNextProcSeq takes the next item's value
			// unconditionally.
			if(m_nCurrLoopId == -1)
				m_nCurrLoopId = nId;
			else
			{
				if(m_tabProcLoops.ContainsKey(m_nCurrLoopId))
					m_tabProcLoops[m_nCurrLoopId] = m_nCurrProcSeq;
				else
					m_tabProcLoops.Add(m_nCurrLoopId, m_nCurrProcSeq);
				m_nCurrProcSeq = -1;
				m_nCurrLoopId = nId;
			}
		}

		/// <summary>
		/// Get item from list. Extract first object from the list. We need to get object by procseq first
		/// since objects can belong to the list but comes after iterated one
		/// </summary>
		public axIDFItem GetItem(axMapObject mapObj, bool bKeepSync)
		{
			if(m_tabItemGroups.ContainsKey(mapObj.Id))
			{
				axIDFGroup idfGroup = (axIDFGroup)(m_tabItemGroups[mapObj.Id]);
				axIDFItem idfItem = (axIDFItem)idfGroup.Current;
				// An item that belongs to the next pass of the parent loop is withheld and not
				// advanced past.
				if(idfItem!=null && !IsOnNextLoop(idfItem))
				{
					if(bKeepSync)
						SavePoint(mapObj.Id);
					idfGroup.SetNextProcSeq(ref m_nCurrProcSeq);
					return idfItem;
				}
			}
			// The sync point is saved even when no item is returned.
			if(bKeepSync)
				SavePoint(mapObj.Id);
			return null;
		}

		public void AddForView(int nId, String strData, int nPart)
		{
			if(m_tabItemGroupsView.ContainsKey(nId))
			{
				axIDFGroup itemGroup = (axIDFGroup)(m_tabItemGroupsView[nId]);
				// All view items use proc seq 0.
				itemGroup.Add(strData,0,nPart);
			}
			else
			{
				axIDFGroup itemGroup = new axIDFGroup();
				itemGroup.Add(strData,0,nPart);
				m_tabItemGroupsView.Add(nId, itemGroup);
			}
		}

		public void Add(int nId, String strData, long nProcSeq, int nPart)
		{
			if(m_tabItemGroups.ContainsKey(nId))
			{
				axIDFGroup itemGroup = (axIDFGroup)(m_tabItemGroups[nId]);
				itemGroup.Add(strData, nProcSeq, nPart);
			}
			else
			{
				axIDFGroup itemGroup = new axIDFGroup();
				itemGroup.Add(strData, nProcSeq, nPart);
				m_tabItemGroups.Add(nId, itemGroup);
			}
		}

		/// <summary>
		/// Only the processing groups are reset, not the view groups. Each group's Current is its
		/// first item again.
		/// </summary>
		public void Reset()
		{
			IEnumerator enumerator = m_tabItemGroups.Values.GetEnumerator();
			
			while(enumerator.MoveNext())
			{
				axIDFGroup idfGroup = (axIDFGroup)enumerator.Current;
				idfGroup.Reset();
			}
		}

		public void Clear()
		{
			// View groups and saved loop state are kept.
			m_tabItemGroups.Clear();
		}

		/// <summary>
		/// Returns the list of contents of entire container.
		/// </summary>
		public override String ToString()
		{
			string strVal="";
			IDictionaryEnumerator enumerator = m_tabItemGroups.GetEnumerator();
			
			while(enumerator.MoveNext())
				strVal += string.Format("ID={0}, Data={1}", enumerator.Key, enumerator.Value);

			return strVal;
		}
	}
}
