/*
 * Holds a translation map as an ordered list of root trees (message or database roots), together
 * with runtime parameters, a plugin directory, pre and post external function settings and
 * scripts. It also edits those trees: lookup by id, deletion, copy, cut and paste, reordering and
 * mapping toggles. Serialization writes and reads keys suffixed with the shared counter in
 * axMapFile, so both constructors and both writers must visit roots, parameters and trailing
 * values in the same order. Copy or Cut stores a deep copy and the tree side it came from, and
 * m_arrCopyMappings collects mapping pairs that AddInto replays onto a pasted copy. The FindMatch
 * methods propose input-to-output pairs for automatic mapping.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Runtime.Serialization;
using axTrans.Exceptions;

namespace axTrans.Map
{
	/// <summary>
	/// Summary description for axMap.
	/// </summary>
	/// 
	[Serializable]
	public partial class axMap : IEnumerable, ISerializable, IaxSerializable
	{
		private String m_strFileName = null;
		private String m_strLocalDir = null;
		/// <summary>
		/// Clipboard for Copy, Cut and PasteInto; it stays a private deep copy, and each paste
		/// inserts a further copy of it.
		/// </summary>
		private axMapObject m_mapCopyObj = null;
		private String m_strPreExtFunction = null;
		private String m_strPreParameters = null;
		private String m_strPostExtFunction = null;
		private String m_strPostParameters = null;
		/// <summary>
		/// Tree side the clipboard came from; PasteInto does nothing when the active side differs.
		/// </summary>
		private bool m_bCopySource = true;
		/// <summary>
		/// axMapPair entries recorded by DeepCopyMappingsFrom and replayed by AddMappingsTo; Copy
		/// empties it.
		/// </summary>
		private ArrayList m_arrCopyMappings = new ArrayList();
		/// <summary>
		/// Records that m_mapOrigObj holds the mapping m_mapMapping, which is to be recreated
		/// toward the copy m_mapNewObj.
		/// </summary>
		private class axMapPair
		{
			public axMapObject m_mapOrigObj = null;
			public axMapObject m_mapNewObj = null;
			public axMapMapping m_mapMapping = null;
			public int m_nId = 0;

			public axMapPair(axMapObject mapOrigObj, axMapObject mapNewObj, axMapMapping mapMapping)
			{
				// m_nId is taken from the new object; DeepCopyMappingsFrom compares it with an
				// original id to decide whether to update pairs instead of adding them.
				m_nId = mapNewObj.Id;
				m_mapOrigObj = mapOrigObj;
				m_mapNewObj = mapNewObj;
				m_mapMapping = mapMapping;
			}
		}
		/// <summary>
		/// Runtime parameters, serialized as key/value string pairs.
		/// </summary>
		private axInputParams m_prInput = new axInputParams();
		/// <summary>
		/// Default is a path starting with a backslash, which GetFullPluginDir prefixes with
		/// CurrentDirectory.
		/// </summary>
		private String m_strPluginDir = "\\plugins";
		/// <summary>
		/// Every element is an axMapRoot; the enumerator, indexer and Count expose this list.
		/// </summary>
		private ArrayList m_arrMapRoots = new ArrayList();
		private ArrayList m_arrScripts = new ArrayList();
		
		public axMap()
		{
		}

		/// <summary>
		/// Initialization constructor
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="context">The Context</param>
		protected axMap(SerializationInfo info, StreamingContext context)
		{
			// The shared counter is reset before reading because every suffixed key below must be
			// rebuilt with the same counter values the writer produced.
			axMapFile.ResetObjCount();

			axMapFile.FileVersion = info.GetString("m_strMapVersion");

			// Counts are read before any suffixed key, in the order they were written.
			int nMapRootsCount = info.GetInt32("m_nMapRootsCount");
			axMapRoot el = null;
			int nMapPluginCount = info.GetInt32("m_nMapPluginCount");
			int nCount = info.GetInt32("m_nRuntimeParams");

			for (int i = 0; i < nMapRootsCount; i++)
			{
				// Each root advances the counter once before its type key is read; the root
				// constructor then reads its own keys from the same info, so roots must be read in
				// saved order.
				axMapFile.IncObjCount();
				axTransType transType = (axTransType)info.GetInt32("m_nMapRootTransType" + axMapFile.GetObjCount());
				// msg mapping map roots will deserialize their
				// element map (plugin) information if necessary
				if (transType == axTransType.Txt ||
					transType == axTransType.X12 ||
					transType == axTransType.Xml ||
					transType == axTransType.Edifact ||
					transType == axTransType.HL7)
					el = new axMapFileMsg(info, context);
				else if (transType == axTransType.Database)
					el = new axMapDatabase(info, context);
				else
				{
					// A type outside the message types and Database stops the whole load.
					throw new axException("Unable to load the document");
				}
				m_arrMapRoots.Add(el);
			}
			
			// Parameters follow the roots, one counter step per key/value pair.
			for (int i = 0; i < nCount; i++)
			{
				axMapFile.IncObjCount();
				String strKey = info.GetString("m_strRuntimeParamKey" + axMapFile.GetObjCount());
				if (strKey != null || strKey.Length == 0)
				{
					String strValue = info.GetString("m_strRuntimeParamValue" + axMapFile.GetObjCount());
					m_prInput.Add(strKey, strValue);
				}
			}

			// Older files lack later fields: the plugin directory is read only above version 102,
			// the external function settings above 105 and scripts from 114; skipped fields keep
			// their defaults.
			if (axMapFile.FileVersionInt > 102)
			{
				// Trailing keys reuse the last counter value without advancing it, exactly as they
				// were written.
				this.m_strPluginDir = info.GetString("m_strPluginDir" + axMapFile.GetObjCount());
			}

			if (axMapFile.FileVersionInt > 105)
			{
				m_strPreExtFunction = info.GetString("m_strPreExtFunction" + axMapFile.GetObjCount());
				m_strPreParameters = info.GetString("m_strPreParameters" + axMapFile.GetObjCount());
				m_strPostExtFunction = info.GetString("m_strPostExtFunction" + axMapFile.GetObjCount());
				m_strPostParameters = info.GetString("m_strPostParameters" + axMapFile.GetObjCount());
			}

			if (axMapFile.FileVersionInt >= 114)
			{
				// Each viScriptDef reads its own keys from the same info, in saved order.
				int nScripts = info.GetInt32("m_nScriptCount" + axMapFile.GetObjCount());
				for (int i = 0; i < nScripts; i++)
				{
					m_arrScripts.Add(new viScriptDef(info, context));
				}
			}
		}

		/// <summary>
		/// Custom Initialization constructor
		/// </summary>
		/// <param name="info">SerializationInfo</param>
		/// <param name="bKeepId">Keep the Id</param>
		public axMap(axSerializationInfo info, bool bKeepId)
		{
			// Follows the same read sequence as the ISerializable constructor, but for
			// axSerializationInfo; bKeepId is passed on to every root and script constructor.
			axMapFile.ResetObjCount();
			
			axMapFile.FileVersion = info.GetString("m_strMapVersion");

			int nMapRootsCount = info.GetInt32("m_nMapRootsCount");
			axMapRoot el = null;
			int nMapPluginCount = info.GetInt32("m_nMapPluginCount");
			int nCount = info.GetInt32("m_nRuntimeParams");

			for (int i = 0; i < nMapRootsCount; i++)
			{
				axMapFile.IncObjCount();
				axTransType transType = (axTransType)info.GetInt32("m_nMapRootTransType" + axMapFile.GetObjCount());
				// msg mapping map roots will deserialize their
				// element map (plugin) information if necessary
				if (transType == axTransType.Txt ||
					transType == axTransType.X12 ||
					transType == axTransType.Xml ||
					transType == axTransType.Edifact ||
					transType == axTransType.HL7)
					el = new axMapFileMsg(info, bKeepId);
				else if (transType == axTransType.Database)
					el = new axMapDatabase(info, bKeepId);
				else
				{
					throw new axException("Unable to load the document");
				}
				m_arrMapRoots.Add(el);
			}
			
			for (int i = 0; i < nCount; i++)
			{
				axMapFile.IncObjCount();
				String strKey = info.GetString("m_strRuntimeParamKey" + axMapFile.GetObjCount());
				if (strKey != null || strKey.Length == 0)
				{
					String strValue = info.GetString("m_strRuntimeParamValue" + axMapFile.GetObjCount());
					m_prInput.Add(strKey, strValue);
				}
			}

			if (axMapFile.FileVersionInt > 102)
			{
				this.m_strPluginDir = info.GetString("m_strPluginDir" + axMapFile.GetObjCount());
			}

			if (axMapFile.FileVersionInt > 105)
			{
				m_strPreExtFunction = info.GetString("m_strPreExtFunction" + axMapFile.GetObjCount());
				m_strPreParameters = info.GetString("m_strPreParameters" + axMapFile.GetObjCount());
				m_strPostExtFunction = info.GetString("m_strPostExtFunction" + axMapFile.GetObjCount());
				m_strPostParameters = info.GetString("m_strPostParameters" + axMapFile.GetObjCount());
			}

			if (axMapFile.FileVersionInt >= 114)
			{
				int nScripts = info.GetInt32("m_nScriptCount" + axMapFile.GetObjCount());
				for (int i = 0; i < nScripts; i++)
				{
					m_arrScripts.Add(new viScriptDef(info, bKeepId));
				}
			}
		}


		/// <summary>
		/// Serializer implementation
		/// </summary>
		/// <param name="info">Collection of name-values pair</param>
		/// <param name="context">The context</param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Writes always use the current version and every field, so a file written here passes
			// all version checks in the constructors.
			axMapFile.ResetObjCount();
			int nCount = m_arrMapRoots.Count;
			info.AddValue("m_strMapVersion", axMapFile.CurrentVersion);
			info.AddValue("m_nMapRootsCount", nCount);
            info.AddValue("m_nMapPluginCount", 0);

			info.AddValue("m_nRuntimeParams", m_prInput.Count);
			info.AddValue("m_bUseRuntimeParams", true);

			// Example: if the roots add no counter steps of their own, two roots and one parameter
			// give m_nMapRootTransType1, m_nMapRootTransType2, m_strRuntimeParamKey3, and trailing
			// keys suffixed 3.
			for (int i = 0; i < nCount; i++)
			{
				axMapFile.IncObjCount();
				axMapRoot mapGrp = (axMapRoot)m_arrMapRoots[i];
				info.AddValue("m_nMapRootTransType" + axMapFile.GetObjCount(), (int)mapGrp.TransType);
				mapGrp.GetObjectData(info, context);
			}
            
			IDictionaryEnumerator enumRuntime = m_prInput.GetEnumerator();
			while (enumRuntime.MoveNext())
			{
				axMapFile.IncObjCount();
				info.AddValue("m_strRuntimeParamKey" + axMapFile.GetObjCount(), (string)enumRuntime.Key);
				info.AddValue("m_strRuntimeParamValue" + axMapFile.GetObjCount(), (string)enumRuntime.Value);
			}

			// The counter is not advanced here; these keys share the suffix of the last parameter
			// or root, and the readers build the same names.
			info.AddValue("m_strPluginDir" + axMapFile.GetObjCount(), this.m_strPluginDir);

			info.AddValue("m_strPreExtFunction" + axMapFile.GetObjCount(), m_strPreExtFunction);
			info.AddValue("m_strPreParameters" + axMapFile.GetObjCount(), m_strPreParameters);
			info.AddValue("m_strPostExtFunction" + axMapFile.GetObjCount(), m_strPostExtFunction);
			info.AddValue("m_strPostParameters" + axMapFile.GetObjCount(), m_strPostParameters);

			// The count is written before the scripts, matching the read order.
			info.AddValue("m_nScriptCount" + axMapFile.GetObjCount(), m_arrScripts.Count);
			for (int i = 0; i < m_arrScripts.Count; i++)
			{
				viScriptDef sd = (viScriptDef)m_arrScripts[i];
				sd.GetObjectData(info, context);
			}
		}
		
		// IaxSerializable interface implementation
		public virtual void GetObject(axSerializationInfo info)
		{
			// Mirrors GetObjectData for axSerializationInfo; key names and order must stay
			// identical to it and to the constructors.
			axMapFile.ResetObjCount();
			int nCount = m_arrMapRoots.Count;
			info.AddValue("m_strMapVersion", axMapFile.CurrentVersion);
			info.AddValue("m_nMapRootsCount", nCount);
			info.AddValue("m_nMapPluginCount", 0);

			info.AddValue("m_nRuntimeParams", m_prInput.Count);
			info.AddValue("m_bUseRuntimeParams", true);

			for (int i = 0; i < nCount; i++)
			{
				axMapFile.IncObjCount();
				axMapRoot mapGrp = (axMapRoot)m_arrMapRoots[i];
				info.AddValue("m_nMapRootTransType" + axMapFile.GetObjCount(), (int)mapGrp.TransType);
				mapGrp.GetObject(info);
			}
            
			IDictionaryEnumerator enumRuntime = m_prInput.GetEnumerator();
			while (enumRuntime.MoveNext())
			{
				axMapFile.IncObjCount();
				info.AddValue("m_strRuntimeParamKey" + axMapFile.GetObjCount(), (string)enumRuntime.Key);
				info.AddValue("m_strRuntimeParamValue" + axMapFile.GetObjCount(), (string)enumRuntime.Value);
			}

			info.AddValue("m_strPluginDir" + axMapFile.GetObjCount(), this.m_strPluginDir);

			info.AddValue("m_strPreExtFunction" + axMapFile.GetObjCount(), m_strPreExtFunction);
			info.AddValue("m_strPreParameters" + axMapFile.GetObjCount(), m_strPreParameters);
			info.AddValue("m_strPostExtFunction" + axMapFile.GetObjCount(), m_strPostExtFunction);
			info.AddValue("m_strPostParameters" + axMapFile.GetObjCount(), m_strPostParameters);

			info.AddValue("m_nScriptCount" + axMapFile.GetObjCount(), m_arrScripts.Count);
			for (int i = 0; i < m_arrScripts.Count; i++)
			{
				viScriptDef sd = (viScriptDef)m_arrScripts[i];
				sd.GetObject(info);
			}
		}

		/// <summary>
		/// True when any object in any root maps to mapObj.
		/// </summary>
		public bool IsMappedFrom(axMapObject mapObj)
		{
			ArrayList arrMappedFrom = FindMappedFrom(mapObj);

			return (arrMappedFrom.Count > 0);
		}

		public ArrayList FindMappedFrom(axMapObject mapObj)
		{
			ArrayList arr = new ArrayList();

			// A null argument yields null, not an empty list.
			if (mapObj == null) return null;

			// Linear scan of every enumerated object in every root, collecting those whose
			// mappings include mapObj.Id.
			for (int i = 0; i < m_arrMapRoots.Count; i++)
			{
				axMapRoot mapRoot = (axMapRoot)m_arrMapRoots[i];
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();

				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;

					if (mapRootObj.IsMappedTo(mapObj.Id))
					{
						arr.Add(mapRootObj);
					}
				}
			}

			return arr;
		}
		
		public ArrayList FindMappedTo(axMapObject mapObj)
		{
			ArrayList arr = new ArrayList();

			if (mapObj == null) return null;

			// Resolves each of mapObj's mappings to its target through FindObj; an id that no
			// longer resolves adds a null entry.
			IEnumerator enumMapping = mapObj.GetMappedEnumerator();
			while (enumMapping.MoveNext())
			{
				axMapMapping mapping = (axMapMapping)enumMapping.Current;
				axMapObject obj = FindObj(mapping.Id);
				arr.Add(obj);
			}

			return arr;
		}

		public axMapObject FindObj(int nId)
		{
			// Returns the first object whose Id equals nId, checking each root itself before its
			// enumerated contents, or null if there is none.
			for (int i = 0; i < m_arrMapRoots.Count; i++)
			{
				axMapRoot mapRoot = (axMapRoot)m_arrMapRoots[i];
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();

				if (mapRoot.Id == nId) return mapRoot;

				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;

					if (mapRootObj.Id == nId) return mapRootObj;
				}
			}

			return null;
		}

		public ArrayList GetSQLQueryNames()
		{
			ArrayList arr = new ArrayList();

			// Collects the names of all axMapSQLQuery objects across all roots, duplicates
			// included.
			for (int i = 0; i < m_arrMapRoots.Count; i++)
			{
				axMapRoot mapRoot = (axMapRoot)m_arrMapRoots[i];
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();

				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;

					if (mapRootObj is axMapSQLQuery)
						arr.Add(mapRootObj.Name);
				}
			}

			return arr;
		}
		
		public axMapObject FindObjRoot(int nId)
		{
			// Same search as FindObj, but returns the root that holds the match.
			for (int i = 0; i < m_arrMapRoots.Count; i++)
			{
				axMapRoot mapRoot = (axMapRoot)m_arrMapRoots[i];
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();

				if (mapRoot.Id == nId) return mapRoot;

				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;

					if (mapRootObj.Id == nId) return mapRoot;
				}
			}

			return null;
		}

		private void Remove(axMapObject mapObj)
		{
			// Deletes mapObj from the trees, then prunes mappings against the objects that remain.
			int nRootIndex = 0;
			// A matching root is removed whole and the loop stops at once, so enumeration does not
			// continue over the changed list; otherwise each top-level item is removed if it
			// matches or searched recursively.
			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				// Delete Root Node
				if (mapRoot.Id == mapObj.Id)
				{
					m_arrMapRoots.RemoveAt(nRootIndex);
					break;
				}

				// Delete Branch
				for (int i = 0; i < mapRoot.ItemsCount; i++)
				{
					axMapLoop mapItem = (axMapLoop)mapRoot[i];
					if (mapItem.Id == mapObj.Id)
					{
						mapRoot.RemoveItem(i);
					}
					else RemoveStepIntoLoop(mapItem, mapObj);
				}
				nRootIndex++;
			}

			// The table is built after removal, so it holds only ids that still exist; each
			// remaining object receives it through RemoveMappings.
			Hashtable tabMaps = CreateMapTable();
			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;
					mapRootObj.RemoveMappings(tabMaps);
				}
			}
		}

		private Hashtable CreateMapTable()
		{
			// Maps Id to object for every enumerated object; Hashtable.Add throws if two objects
			// share an id.
			Hashtable tabMaps = new Hashtable();
			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;
					tabMaps.Add(mapRootObj.Id, mapRootObj);
				}
			}
			return tabMaps;
		}

		public Hashtable CreateParentTable()
		{
			// Maps the Id of each nested loop that has items to the loop containing it, starting
			// below each root's top-level items; a top-level loop appears only as a parent value.
			Hashtable tabParents = new System.Collections.Hashtable();
			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				for (int i = 0; i < mapRoot.ItemsCount; i++)
				{
					axMapLoop mapItem = (axMapLoop)mapRoot[i];
					CreateParentTableInLoop(mapItem, tabParents);
				}
			}
			return tabParents;
		}
	
		private void CreateParentTableInLoop(axMapLoop currLoop, Hashtable tabParents)
		{
			foreach (axMapObject mapItem in currLoop)
			{
				if (mapItem is axMapLoop && mapItem.ItemsCount > 0)
				{
					// The first parent found for an id is kept.
					if (!tabParents.ContainsKey(mapItem.Id))
						tabParents.Add(mapItem.Id, currLoop);
					CreateParentTableInLoop((axMapLoop)mapItem, tabParents);
				}
			}
		}
		private void RemoveStepIntoLoop(axMapLoop currLoop, axMapObject mapObj)
		{
			// Removes the first direct child matching mapObj.Id by its position and returns;
			// nested loops are searched depth first before later siblings.
			int i = 0;
			foreach (axMapObject mapItem in currLoop)
			{
				if (mapItem.Id == mapObj.Id)
				{
					currLoop.RemoveItem(i);
					return;
				}
				else if (mapItem is axMapLoop)
				{
					RemoveStepIntoLoop((axMapLoop)mapItem, mapObj);
				}
				i++;
			}
		}

		// Reverse the mapping direction of the map
		public void SwapIO()
		{
			// All mappings are cleared before the roles are flipped, so no old mapping survives
			// the swap.
			RemoveMappings();

			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				// Any root type other than Output becomes Output, and Output becomes Input.
				mapRoot.RootType = (mapRoot.RootType == axRootType.Output) ? axRootType.Input : axRootType.Output;
			}
		}

		public void RemoveMappings()
		{
			
			// Clears mappings on every root and, through RemoveMappingsStepIntoLoop, on every
			// object below it.
			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				mapRoot.RemoveAllMappings();
				for (int i = 0; i < mapRoot.ItemsCount; i++)
				{
					axMapLoop mapItem = (axMapLoop)mapRoot[i];
					mapItem.RemoveAllMappings();
					RemoveMappingsStepIntoLoop(mapItem);
				}
			}
		}
	
		private void RemoveMappingsStepIntoLoop(axMapLoop currLoop)
		{
			currLoop.RemoveAllMappings();
			int i = 0;
			foreach (axMapObject mapItem in currLoop)
			{
				mapItem.RemoveAllMappings();
				if (mapItem is axMapLoop)
				{
					RemoveMappingsStepIntoLoop((axMapLoop)mapItem);
				}
				i++;
			}
		}

		public void DeepCopyMappingsFrom(axMapObject mapOrigObj, axMapObject mapNewObj)
		{
			// Records a pair for each object in any root that maps to mapOrigObj, so AddMappingsTo
			// can recreate that mapping toward mapNewObj.
			bool bFound = false;
			// If any recorded pair's id equals mapOrigObj.Id, each such pair is repointed at
			// mapNewObj and no new pairs are recorded.
			foreach (axMapPair mpItem in m_arrCopyMappings)
			{
				if (mpItem.m_nId == mapOrigObj.Id) 
				{
					mpItem.m_mapNewObj = mapNewObj;
					bFound = true;
				}
			}
			if (bFound) return;
			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
                                                          
				// The root itself is checked as well as its enumerated objects.
				axMapMapping m = mapRoot.IsMappedToGetMapping(mapOrigObj.Id);
				if (m != null) m_arrCopyMappings.Add(new axMapPair(mapRoot, mapNewObj, m));

				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;
					m = mapRootObj.IsMappedToGetMapping(mapOrigObj.Id);
					if (m != null) m_arrCopyMappings.Add(new axMapPair(mapRootObj, mapNewObj, m));
				}
			}
		}
		private void AddMappingsTo(axMapObject mapObj)
		{
			// Adds to every recorded source object a mapping to its pair's new object, keeping the
			// original PartFrom and PartTo; each paste adds these mappings again.
			foreach (axMapPair mpItem in m_arrCopyMappings)
			{
				mpItem.m_mapOrigObj.AddMapping(new axMapMapping(mpItem.m_mapNewObj.Id, mpItem.m_mapMapping.PartFrom, mpItem.m_mapMapping.PartTo, mpItem.m_mapNewObj));
			}
		}

		public axMapObject AddInto(axMapObject mapCurrObj, axMapObject mapOrigObj, bool bRemoveMappings)
		{
			// Pastes a deep copy of mapOrigObj under mapCurrObj, or as a new root when mapCurrObj
			// is null and the copy is a root; a non-root copy with no target is returned
			// unattached. The guard only rejects direct self-insertion by id.
			if (mapCurrObj != null && mapCurrObj.Id == mapOrigObj.Id) throw new axMapException("Can not copy or move same item to itself");
			axMapObject mapNewObj = DeepCopy(mapOrigObj);

			// Stripping happens on the copy, so mapOrigObj keeps its own mappings.
			if (bRemoveMappings)
				mapNewObj.RemoveAllMappings();
			if (mapCurrObj != null)
				mapCurrObj.Add(mapNewObj);
			else if (mapNewObj is axMapRoot)
				Add((axMapRoot)mapNewObj);
			// Add mappings to/from new object

			if (!bRemoveMappings)
				AddMappingsTo(mapNewObj);

			return mapNewObj;
		}
		public axMapObject AddInto(axMapObject mapCurrObj, int nOffset, axMapObject mapOrigObj, bool bRemoveMappings)
		{
			// Same as the other AddInto, but places the copy at nOffset among mapCurrObj's items.
			if (mapCurrObj != null && mapCurrObj.Id == mapOrigObj.Id) throw new axMapException("Can not copy or move same item to itself");
			axMapObject mapNewObj = DeepCopy(mapOrigObj);

			if (bRemoveMappings)
				mapNewObj.RemoveAllMappings();
			if (mapCurrObj != null)
			{
				if (nOffset == -1)	// Check for Add to the end
					mapCurrObj.Add(mapNewObj);
				else
					mapCurrObj.Insert(mapNewObj, nOffset);
			}
			else if (mapNewObj is axMapRoot)
				Add((axMapRoot)mapNewObj);

			// Add mappings to/from new object
			if (!bRemoveMappings)
				AddMappingsTo(mapNewObj);

			return mapNewObj;
		}
		/// <summary>
		/// Moves mapCurrObj one place up (down) among the items of mapObj, the object that holds
		/// it, or among the map's roots when mapObj is null. At the first (last) place it stays.
		/// </summary>
		public void MoveUp(axMapObject mapCurrObj, axMapObject mapObj)
		{
			Move(mapCurrObj, mapObj, -1);
		}
		public void MoveDown(axMapObject mapCurrObj, axMapObject mapObj)
		{
			Move(mapCurrObj, mapObj, 1);
		}
		private void Move(axMapObject mapCurrObj, axMapObject mapObj, int nStep)
		{
			// Finds mapCurrObj by position among the items, or among the roots when mapObj is
			// null, and moves it nStep places by removing and reinserting it. With three items,
			// moving index 1 down inserts it at 2, while moving index 0 up is skipped because 0 +
			// -1 < 0.
			int nCount = mapObj == null ? m_arrMapRoots.Count : mapObj.ItemsCount;
			for (int i = 0; i < nCount; i++)
			{
				if ((mapObj == null ? m_arrMapRoots[i] : mapObj[i]) != mapCurrObj || i + nStep < 0 || i + nStep >= nCount)
					continue;
				if (mapObj == null)
				{
					m_arrMapRoots.RemoveAt(i);
					m_arrMapRoots.Insert(i + nStep, mapCurrObj);
				}
				else
				{
					mapObj.RemoveItem(i);
					mapObj.Insert(mapCurrObj, i + nStep);
				}
				// Stops after the first move, so the item is not moved again when the loop reaches
				// its new place.
				return;
			}
		}
		public bool MapUnmap(axMapObject mapLeftObj, axMapObject mapRightObj)
		{
			// Toggles a mapping from mapLeftObj to mapRightObj: returns true when one was added
			// and false when an existing one was removed.
			if (mapLeftObj.IsMappedTo(mapRightObj.Id)) 
			{
				mapLeftObj.RemoveMapping(mapRightObj.Id);	// Remove Mapping
				return false;
			}

			mapLeftObj.AddMapping(mapRightObj.Id);			// Add Mapping
			return true;
		}
		public void Cut(axMapObject mapObj, bool bActiveTreeLeft)
		{
			if (mapObj == null) return;

			m_mapCopyObj = null;
			// Copy runs before Delete, so the clipboard holds the object as it was before removal.
			Copy(mapObj, bActiveTreeLeft);
			Delete(mapObj);
		}
		public void Copy(axMapObject mapObj, bool bActiveTreeLeft)
		{
			// Pairs from earlier copies are cleared before the new deep copy is taken.
			m_arrCopyMappings.Clear();
			m_mapCopyObj = DeepCopy(mapObj);
			// Remembers which tree the copy came from, for the check in PasteInto.
			m_bCopySource = bActiveTreeLeft;
		}

		private axMapObject DeepCopy(axMapObject mapObj)
		{
			// Picks the copy constructor by runtime type, passing this map; a type not listed
			// yields null.
			axMapObject mapNewObj = null;
			if (mapObj == null) return null;

			if (mapObj is axMapFileMsg) 
			{
				mapNewObj = new axMapFileMsg(this, (axMapFileMsg)mapObj, false);
			}
			else if (mapObj is axMapSegment) 
			{
				mapNewObj = new axMapSegment(this, (axMapSegment)mapObj, false);
			}
			else if (mapObj is axMapElement) 
			{
				mapNewObj = new axMapElement(this, (axMapElement)mapObj, false);
			}
			else if (mapObj is axMapDatabase) 
			{
				mapNewObj = new axMapDatabase(this, (axMapDatabase)mapObj, false);
			}
			else if (mapObj is axMapSQLQuery) 
			{
				mapNewObj = new axMapSQLQuery(this, (axMapSQLQuery)mapObj, false);
			}
			else if (mapObj is axMapField) 
			{
				mapNewObj = new axMapField(this, (axMapField)mapObj, false);
			}
			return mapNewObj;
		}
		public void PasteInto(axMapObject mapCurrObj, bool bRemoveMappings, bool bActiveTreeLeft)
		{
			// Pastes only when a clipboard object exists and the active tree is the side it was
			// copied from; AddInto copies it again, so one clipboard can be pasted many times as
			// separate objects.
			if (false == (m_mapCopyObj == null || m_bCopySource != bActiveTreeLeft))
			{
				AddInto(mapCurrObj, m_mapCopyObj, bRemoveMappings);
			}
		}
		public void PasteInto(axMapObject mapCurrObj, int nOffset, bool bRemoveMappings, bool bActiveTreeLeft)
		{
			if (false == (m_mapCopyObj == null || m_bCopySource != bActiveTreeLeft))
			{
				AddInto(mapCurrObj, nOffset, m_mapCopyObj, bRemoveMappings);
			}
		}

		public void Delete(axMapObject mapObj)
		{
			// A null argument is ignored.
			if (mapObj == null) return;

			Remove(mapObj);
		}

		public void Add(axMapRoot rootMap)
		{
			m_arrMapRoots.Add(rootMap);
		}

		public axMapRoot this[int nIndex]
		{
			get
			{
				// An index outside the root list throws, as ArrayList does.
				return (axMapRoot)m_arrMapRoots[nIndex];
			}
		}

		public axInputParams InputParams
		{
			get
			{
				return m_prInput;
			}
			set
			{
				m_prInput = value;
			}
		}

		public string FileName
		{
			get
			{
				return m_strFileName;
			}
			set
			{
				m_strFileName = value;
			}
		}
		
		public string PluginDir
		{
			get
			{
				return m_strPluginDir;
			}
			set
			{
				m_strPluginDir = value;
			}
		}
		
		public string PreExtFunction
		{
			get
			{
				return m_strPreExtFunction;
			}
			set
			{
				m_strPreExtFunction = value;
			}
		}

		public string PreParameters
		{
			get
			{
				return m_strPreParameters;
			}
			set
			{
				m_strPreParameters = value;
			}
		}

		public string PostExtFunction
		{
			get
			{
				return m_strPostExtFunction;
			}
			set
			{
				m_strPostExtFunction = value;
			}
		}

		public string PostParameters
		{
			get
			{
				return m_strPostParameters;
			}
			set
			{
				m_strPostParameters = value;
			}
		}
		
		public string CurrentDirectory
		{
			get
			{
				return m_strLocalDir;
			}
			set
			{
				m_strLocalDir = value;
			}
		}

		public ArrayList Scripts
		{
			get
			{
				return m_arrScripts;
			}
			set
			{
				m_arrScripts = value;
			}
		}
		
		public string GetFullPluginDir()
		{
			String strPluginDir = m_strPluginDir;
			// A path starting with two backslashes is returned unchanged; null, empty, or starting
			// with a slash or backslash is appended to CurrentDirectory; anything else is returned
			// unchanged.
			if (m_strPluginDir != null && m_strPluginDir.Length > 2
				&& m_strPluginDir[0] == '\\' && m_strPluginDir[1] == '\\')
			{
				return m_strPluginDir;
			}
			if (m_strPluginDir == null || m_strPluginDir.Length == 0
				|| m_strPluginDir[0] == '\\' || m_strPluginDir[0] == '/')
			{
				// Falls back to the process working directory and stores it in m_strLocalDir, so
				// later calls and CurrentDirectory see that value.
				if (m_strLocalDir == null || m_strLocalDir.Length == 0)
					m_strLocalDir = Directory.GetCurrentDirectory();
				// Example: \plugins with CurrentDirectory C:\maps gives C:\maps\plugins; a null
				// plugin directory gives the local directory alone.
				strPluginDir = m_strLocalDir + m_strPluginDir;
			}
			return strPluginDir;
		}

		public int Count
		{
			get
			{
				return m_arrMapRoots.Count;
			}
		}
		
		public axMapObject MapObjectCopy
		{
			get
			{
				return m_mapCopyObj;
			}
			set
			{
				m_mapCopyObj = value;
			}
		}

		public bool CopySource
		{
			get
			{
				return m_bCopySource;
			}
		}

		/// Implement IEnumerable
		public IEnumerator GetEnumerator()
		{
			return m_arrMapRoots.GetEnumerator();
		}

		public void SetDataPath(axRootType rootType, string dataPath)
		{
			// Sets DataPath only on the first root of rootType; nothing happens if no root
			// matches.
			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				if (mapRoot.RootType == rootType)
				{
					mapRoot.DataPath = dataPath;
					break;
				}
			}
		}

		public axTransType GetFirstTransType(axRootType rootType)
		{
			// Returns the type of the first root with rootType, or Txt when there is none.
			foreach (Object obj in this)
			{
				axMapRoot mapRoot = (axMapRoot)obj;
				if (mapRoot.RootType == rootType)
				{
					return mapRoot.TransType;
				}
			}
			return axTransType.Txt;
		}

		public ArrayList FindMatchByName(int nCharCount, bool bBasedOnType, bool caseSensitive)
		{
			// Proposes input/output pairs whose names share a run of nCharCount characters; inputs
			// come from Input roots, and candidates from all other roots.
			ArrayList arrMatches = new ArrayList();

			// Get Input Segments
			IEnumerator enumRoot = m_arrMapRoots.GetEnumerator();
			ArrayList arrInput = new ArrayList();
			ArrayList arrMapped = new ArrayList();
			ArrayList arrStrMapped = new ArrayList();
			
			while (enumRoot.MoveNext())
			{
				bool bUseSegments = true;
				bool bUseElements = true;
				bool bUseQueries = true;
				bool bUseFields = true;

				axMapRoot mapRoot = (axMapRoot)enumRoot.Current;
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
				
				// With bBasedOnType, segments of X12, Edifact, HL7 and Txt roots and SQL queries
				// of Database roots are left out; elements and fields are always kept.
				if (bBasedOnType)
				{
					if (mapRoot.TranslationType == axTransType.X12 ||
						mapRoot.TranslationType == axTransType.Edifact ||
						mapRoot.TranslationType == axTransType.HL7 ||
						mapRoot.TranslationType == axTransType.Txt)
					{
						bUseSegments = false;
					}
					if (mapRoot.TranslationType == axTransType.Database)
					{
						bUseQueries = false;
					}
				}
				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;
					if (bUseSegments == false && mapRootObj is axMapSegment)
					{ }
					else if (bUseElements == false && mapRootObj is axMapElement)
					{ }
					else if (bUseQueries == false && mapRootObj is axMapSQLQuery)
					{ }
					else if (bUseFields == false && mapRootObj is axMapField)
					{ }
					else
					{
						if (mapRoot.RootType == axRootType.Input)
							arrInput.Add(mapRootObj);
						else
						{
							String strMapped = mapRootObj.Name;
							// Output names are upper-cased once here when matching ignores case;
							// the windows are upper-cased the same way below.
							strMapped = (caseSensitive) ? strMapped : strMapped.ToUpper();
							arrStrMapped.Add(strMapped);
							arrMapped.Add(mapRootObj);
						}
					}
				}
			}
			Hashtable cache = new Hashtable();

			for (int i = 0; i < arrInput.Count; i++)
			{
				axMapObject mapObj = (axMapObject)arrInput[i];
				// Inputs that already have any mapping are skipped.
				if (mapObj.IsMapped()) continue;
				
				string strObj = mapObj.Name;
				// A name shorter than nCharCount gives a negative count and no windows.
				int nCount = strObj.Length - nCharCount;
				// Example: nCharCount 3 and the name Name give the windows Nam and ame; Nam is
				// found in LastName, so the two are paired.
				for (int sp = 0; sp <= nCount; sp++)
				{
					String strMapObj =  (caseSensitive) ?
						strObj.Substring(sp,nCharCount) : strObj.Substring(sp, nCharCount).ToUpper();
					for (int j = 0; j < arrStrMapped.Count; j++)
					{
						string strMapped = (string)arrStrMapped[j];
						if (strMapped.IndexOf(strMapObj) > -1)
						{
							axMapObject mapCompareObj = (axMapObject)arrMapped[j];
							// The cache holds every id already paired, so each object appears in
							// at most one proposed pair, taken in input and output order.
							if (!mapObj.IsMappedTo(mapCompareObj.Id) && !cache.ContainsKey(mapObj.Id) && !cache.ContainsKey(mapCompareObj.Id))
							{
								arrMatches.Add(new axObjectPair(mapObj, arrMapped[j]));
								cache.Add(mapObj.Id, true);
								cache.Add(mapCompareObj.Id, true);
							}
						}
					}
				}
			}
			return arrMatches;
		}
		
		public ArrayList FindMatchByType()
		{
			// Pairs inputs with outputs by position alone, always applying the type filter of
			// FindMatchByName: each unmapped input takes the first output not yet paired and not
			// already its target, so inputs A, B and outputs X, Y give A-X and B-Y.
			ArrayList arrMatches = new ArrayList();

			// Get Input Segments
			IEnumerator enumRoot = m_arrMapRoots.GetEnumerator();
			ArrayList arrInput = new ArrayList();
			ArrayList arrMapped = new ArrayList();
			
			while (enumRoot.MoveNext())
			{
				bool bUseSegments = true;
				bool bUseElements = true;
				bool bUseQueries = true;
				bool bUseFields = true;

				axMapRoot mapRoot = (axMapRoot)enumRoot.Current;
				axMapRoot.axMapEnumerator enumMapRoot = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
				
				if (mapRoot.TranslationType == axTransType.X12 ||
					mapRoot.TranslationType == axTransType.Edifact ||
					mapRoot.TranslationType == axTransType.HL7 ||
					mapRoot.TranslationType == axTransType.Txt)
				{
					bUseSegments = false;
				}
				if (mapRoot.TranslationType == axTransType.Database)
				{
					bUseQueries = false;
				}
				while (enumMapRoot.MoveNext())
				{
					axMapObject mapRootObj = (axMapObject)enumMapRoot.Current;
					if (bUseSegments == false && mapRootObj is axMapSegment)
					{ }
					else if (bUseElements == false && mapRootObj is axMapElement)
					{ }
					else if (bUseQueries == false && mapRootObj is axMapSQLQuery)
					{ }
					else if (bUseFields == false && mapRootObj is axMapField)
					{ }
					else
					{
						if (mapRoot.RootType == axRootType.Input)
							arrInput.Add(mapRootObj);
						else
							arrMapped.Add(mapRootObj);
					}
				}
			}
			Hashtable cache = new Hashtable();
			for (int i = 0; i < arrInput.Count; i++)
			{
				axMapObject mapObj = (axMapObject)arrInput[i];
				if (mapObj.IsMapped()) continue;
				
				for (int j = 0; j < arrMapped.Count; j++)
				{
					axMapObject mapCompareObj = (axMapObject)arrMapped[j];
					if (!mapObj.IsMappedTo(mapCompareObj.Id) &&
						!cache.ContainsKey(mapObj.Id) && !cache.ContainsKey(mapCompareObj.Id))
					{
						arrMatches.Add(new axObjectPair(mapObj, arrMapped[j]));
						cache.Add(mapObj.Id, true);
						cache.Add(mapCompareObj.Id, true);
					}
				}
			}
			return arrMatches;
		}
	}
}
