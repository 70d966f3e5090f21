using System;
using System.IO;
using System.Collections;
using System.Xml;
using System.Runtime.Serialization; //For serialization

using axTrans.Exceptions;
using axTrans.Core;

namespace axTrans.Map
{
	/// <summary>
	/// Summary description for axMap.
	/// </summary>
	[Serializable]
	public class axMap : IEnumerable, ISerializable
	{
		private axMapObject m_mapCopyObj;
		private axInputParams m_prInput=new axInputParams();
		private ArrayList m_arrMapRoots=new ArrayList();
		private String m_strPluginDir = "\\plugins";

		/// <summary>
		/// Constructor.
		/// </summary>
		public axMap()
		{
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		/// <param name="rhs">Map to copy</param>
		/// <param name="bKeepId">Indicates if object ids are kept</param>
		public axMap(axMap rhs, bool bKeepId)
		{
			// Only file-message and database roots are copied. Other root kinds are dropped.
			foreach(axMapRoot mapObj in rhs)
				if(mapObj is axMapFileMsg)
					Add(new axMapFileMsg((axMapFileMsg)mapObj, bKeepId));
				else if(mapObj is axMapDatabase)
					Add(new axMapDatabase((axMapDatabase)mapObj, bKeepId));
		}

		/// <summary>
		/// Deserialize the object.
		/// </summary>
		protected axMap(SerializationInfo info, StreamingContext context)
		{
			// The object counter is a shared static and provides key suffixes. The read order here
			// must mirror GetObjectData exactly or keys won't line up.
			axMapFile.ResetObjCount();
			axMapFile.FileVersion = info.GetString("m_strMapVersion");

			//First set of root objects
			int nMapRootsCount = info.GetInt32("m_nMapRootsCount");
			axMapRoot mapRoot = null;

			int nPlugins = info.GetInt32("m_nMapPluginCount");

			//Load runtime parameters
			int nInputParams = info.GetInt32("m_nRuntimeParams");
			for(int i=0; i<nMapRootsCount; i++)
			{
				axMapFile.IncObjCount();

				// The suffix is the counter after incrementing, so each root and parameter gets
				// its own key.
				axTransType mapRootType = (axTransType)info.GetInt32("m_nMapRootTransType" + axMapFile.GetObjCount());
				switch(mapRootType)
				{
					case axTransType.Txt:
					case axTransType.X12:
					case axTransType.Xml:
					case axTransType.Edifact:
						mapRoot = new axMapFileMsg(info, context);
						break;
					default:
						throw new axException("Unable to load the document");
				}
				m_arrMapRoots.Add(mapRoot);
			}

			for(int i=0; i<nInputParams; i++)
			{
				axMapFile.IncObjCount();
				String strKey = info.GetString("m_strRuntimeParamKey" + axMapFile.GetObjCount());
				if(strKey != null || strKey.Length==0)
				{
					String strValue = info.GetString("m_strRuntimeParamValue" + axMapFile.GetObjCount());
					m_prInput.Add(strKey, strValue);
				}
			}

			//Load external plugins
			if(axMapFile.FileVersionInt > 102)  //Start supporting plugin dir since 1.0.3
				m_strPluginDir = info.GetString("m_strPluginDir" + axMapFile.GetObjCount());
		}

		/// <summary>
		/// Serialize the object.
		/// </summary>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			axMapFile.ResetObjCount();

			//First set of root objects
			int nMapRootsCount = m_arrMapRoots.Count;
			info.AddValue("m_strMapVersion", axMapFile.CurrentVersion);
			info.AddValue("m_nMapRootsCount", nMapRootsCount);

			//Second set of root objects
			int nPlugins = 0;
			info.AddValue("m_nMapPluginCount", nPlugins);

			//Third set of root objects
			int nInputParams = m_prInput.Count;
			info.AddValue("m_nRuntimeParams", nInputParams);
			// Written but never read back.
			info.AddValue("m_bUseRuntimeParams", true); //obsolete, just keep this for compatibility

			for(int i=0; i<nMapRootsCount; i++)
			{
				axMapFile.IncObjCount();

				axMapRoot mapObj = (axMapRoot)m_arrMapRoots[i];
				info.AddValue("m_nMapRootTransType" + axMapFile.GetObjCount(), (Int32)mapObj.TransType);
				mapObj.GetObjectData(info, context);
			}
			
				foreach(DictionaryEntry entry in m_prInput)
				{
					axMapFile.IncObjCount();
					info.AddValue("m_strRuntimeParamKey" + axMapFile.GetObjCount(), (String)entry.Key);
					info.AddValue("m_strRuntimeParamValue" + axMapFile.GetObjCount(), (String)entry.Value);
				}

			//Save external plugins dir
			info.AddValue("m_strPluginDir" + axMapFile.GetObjCount(), m_strPluginDir);
		}

		/// <summary>
		/// Indicates if given ojbect mapped from input document or not.
		/// </summary>
		/// <param name="mapObj">Documen object to check</param>
		/// <returns>true or false</returns>
		public bool IsMappedFrom(axMapObject mapObj)
		{
			ArrayList arrObjs = FindMappedFrom(mapObj);
			return (arrObjs.Count > 0) ? true : false;
		}

		/// <summary>
		/// Returns list mapped objects from given one.
		/// </summary>
		/// <param name="mapObj">Documen object to check</param>
		/// <returns>List of map objects</returns>
		public ArrayList FindMappedFrom(axMapObject mapObj)
		{
			ArrayList arrObjs = new ArrayList();
			// A null argument returns null, so IsMappedFrom(null) would fail on Count.
			if(mapObj == null)
				return null;
			for(int i=0; i<m_arrMapRoots.Count; i++)
			{
				axMapRoot mapRoot = (axMapRoot)m_arrMapRoots[i];
				axMapRoot.axMapEnumerator enumer = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
				while(enumer.MoveNext())
				{
					axMapObject objMapObj = (axMapObject)enumer.Current;
					if(objMapObj.IsMappedTo(mapObj.Id))
						arrObjs.Add(objMapObj);
				}
			}

			return arrObjs;
		}

		/// <summary>
		/// Returns document object by its ID.
		/// </summary>
		public axMapObject FindObj(int nIndex)
		{
			for(int i=0; i<m_arrMapRoots.Count; i++)
			{
				axMapRoot mapRoot = (axMapRoot)m_arrMapRoots[i];
				axMapRoot.axMapEnumerator enumer = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
				if(mapRoot.Id == nIndex)
					return mapRoot;
				while(enumer.MoveNext())
				{
					axMapObject mapObj = (axMapObject)enumer.Current;
					if(mapObj.Id == nIndex)
						return mapObj;
				}
			}
			return null;
		}

		/// <summary>
		/// Remove map object.
		/// </summary>
		/// <param name="mapObj">Object to be deleted</param>
		private void Remove(axMapObject mapObj)
		{
			//Look down through all roots objects
			int nRootCounter=0;
			// After RemoveAt the loop breaks at once, so the enumerator is not advanced over a
			// changed list.
			foreach(axMapRoot mapRoot in this) //first level
			{
				if(mapRoot.Id == mapObj.Id)
				{
					m_arrMapRoots.RemoveAt(nRootCounter);
					break;
				}
				//Look down through the loops
				for(int nItem=0; nItem<mapRoot.ItemsCount; nItem++)
				{
					axMapLoop loopRoot = (axMapLoop)mapRoot[nItem];
					if(loopRoot.Id == mapObj.Id)
						mapRoot.RemoveItem(nItem);
					else
						RemoveStepIntoLoop(loopRoot, mapObj);
				}
				nRootCounter++;
			}

			// The table is built after removal, so it lists only surviving objects when each
			// object prunes its mappings.
			Hashtable tabMapObjs = CreateMapTable();
			foreach(axMapRoot mapRoot in this) //first level
			{
				axMapRoot.axMapEnumerator enumer = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
				while(enumer.MoveNext())
				{
					axMapObject objMapObj = (axMapObject)enumer.Current;
					objMapObj.RemoveMappings(tabMapObjs);
				}
			}
		}

		/// <summary>
		/// Create lighter table of all map objects to speedup remove operations
		/// </summary>
		private Hashtable CreateMapTable()
		{
			Hashtable tabMapObjs = new Hashtable();
			foreach(axMapRoot mapRoot in this) //first level
			{
				axMapRoot.axMapEnumerator enumer = (axMapRoot.axMapEnumerator)mapRoot.GetEnumerator();
				while(enumer.MoveNext())
				{
					axMapObject objMapObj = (axMapObject)enumer.Current;
					// Hashtable.Add throws if two objects share an id.
					tabMapObjs.Add(objMapObj.Id, objMapObj);
				}
			}
			return tabMapObjs;
		}

		/// <summary>
		/// Create parent lighter hash table
		/// </summary>
		public Hashtable CreateParentTable()
		{
			Hashtable tabParents = new Hashtable();
			foreach(axMapRoot mapRoot in this)
				for(int nItem=0; nItem<mapRoot.ItemsCount; nItem++)
				{
					axMapLoop loopRoot = (axMapLoop)mapRoot[nItem];
					CreateParentTableInLoop(loopRoot, tabParents);
				}
			return tabParents;
		}

		/// <summary>
		/// Recursive method to add the parent of each nested loop.
		/// </summary>
		/// <param name="currLoop"></param>
		/// <param name="tabParents"></param>
		private void CreateParentTableInLoop(axMapLoop currLoop, Hashtable tabParents)
		{
			foreach(axMapObject objMap in currLoop)
				if(objMap is axMapLoop)
				{
					// Only loops nested inside loops get an entry. Top-level loops under a root
					// have no parent here.
					tabParents.Add(objMap.Id, currLoop);
					CreateParentTableInLoop((axMapLoop)objMap, tabParents);
				}
		}

		/// <summary>
		/// Lookdown recursive method to find and delete the item.
		/// </summary>
		/// <param name="currLoop"></param>
		/// <param name="mapObj"></param>
		private void RemoveStepIntoLoop(axMapLoop currLoop, axMapObject mapObj)
		{
			int nCounter = 0;
			foreach(axMapObject objMap in currLoop)
			{
				if(objMap.Id == mapObj.Id)
				{
					currLoop.RemoveItem(nCounter);
					// Returns right after removal so the loop's enumeration is not continued.
					return;
				}
				if(objMap is axMapLoop)
					RemoveStepIntoLoop((axMapLoop)objMap, mapObj);
				++nCounter;
			}
		}

		/// <summary>
		/// Remove all mappings in the tree.
		/// </summary>
		public void RemoveMappings()
		{
			foreach(axMapRoot mapRoot in this) //first level
			{
				mapRoot.RemoveAllMappings();
				for(int nItem=0; nItem<mapRoot.ItemsCount; nItem++)
				{
					axMapLoop loopRoot = (axMapLoop)mapRoot[nItem];
					loopRoot.RemoveAllMappings();
					RemoveMappingsStepIntoLoop(loopRoot);
				}
			}
		}

		/// <summary>
		/// Recursive method to remove all mapping recursively.
		/// </summary>
		/// <param name="currLoop"></param>
		private void RemoveMappingsStepIntoLoop(axMapLoop currLoop)
		{
			currLoop.RemoveAllMappings();
			int nCounter = 0;
			foreach(axMapObject objMap in currLoop)
			{
				objMap.RemoveAllMappings();
				if(objMap is axMapLoop)
					RemoveMappingsStepIntoLoop((axMapLoop)objMap);
				++nCounter;
			}
		}

		/// <summary>
		/// Add.
		/// </summary>
		/// <param name="mapCurrObj">Current selected object</param>
		/// <param name="mapOrigObj">Object beeing added</param>
		/// <param name="bRemoveMappings">Indicates if mappings should be deleted</param>
		public void AddInto(axMapObject mapCurrObj, axMapObject mapOrigObj, bool bRemoveMappings)
		{
			// The copy gets new ids (bKeepId false), so pasting the same object twice does not
			// duplicate ids.
			axMapObject mapNewObj = DeepCopy(mapOrigObj);
			if(bRemoveMappings)
				mapNewObj.RemoveAllMappings();

			if(mapCurrObj != null)
				mapCurrObj.Add(mapNewObj);
			else if(mapNewObj is axMapRoot)
				Add((axMapRoot)mapNewObj);
		}

		/// <summary>
		/// Add.
		/// </summary>
		/// <param name="mapCurrObj">Current selected object</param>
		/// <param name="nOffset">Offset is greater or equal to 0 if we need to insert</param>
		/// <param name="mapOrigObj">Object beeing added</param>
		/// <param name="bRemoveMappings">Indicates if mappings should be deleted</param>
		public void AddInto(axMapObject mapCurrObj, int nOffset, axMapObject mapOrigObj, bool bRemoveMappings)
		{
			axMapObject mapNewObj = DeepCopy(mapOrigObj);
			if(bRemoveMappings)
				mapNewObj.RemoveAllMappings();

			if(mapCurrObj != null)
				if(nOffset==-1)
					mapCurrObj.Add(mapNewObj);
				else
					mapCurrObj.Insert(mapNewObj, nOffset);
			else if(mapNewObj is axMapRoot)
				Add((axMapRoot)mapNewObj);
		}
		
		/// <summary>
		/// Move up current object.
		/// </summary>
		/// <param name="mapCurrObj">Object moved up.</param>
		public void MoveUp(axMapObject mapCurrObj, axMapObject mapObj)
		{
		}
		
		/// <summary>
		/// Move down current object.
		/// </summary>
		/// <param name="mapCurrObj">Object moved down.</param>
		public void MoveDown(axMapObject mapCurrObj, axMapObject mapObj)
		{
		}
		
		/// <summary>
		/// Create mapping between input and output documents.
		/// </summary>
		public bool MapUnmap(axMapObject mapLeftObj, axMapObject mapRightObj)
		{
			// Toggles the mapping. Returns true when a mapping was added and false when one was
			// removed.
			if(mapLeftObj.IsMappedTo(mapRightObj.Id))
			{
				mapLeftObj.RemoveMapping(mapRightObj.Id);
				return false;
			}
			else
			{
				mapLeftObj.AddMapping(mapRightObj.Id);
				return true;
			}
		}

		/// <summary>
		/// Cut current map object.
		/// </summary>
		public void Cut(axMapObject mapObj)
		{		
			if(mapObj == null)
				return;

			m_mapCopyObj = null;
			Copy(mapObj);
			Delete(mapObj);
		}

		/// <summary>
		/// Copy the object.
		/// </summary>
		public void Copy(axMapObject mapObj)
		{
			m_mapCopyObj = DeepCopy(mapObj);
		}

		/// <summary>
		/// Copy the object.
		/// </summary>
		public axMapObject DeepCopy(axMapObject mapObj)
		{
			axMapObject mapReturnObj = null; 

			if(mapObj==null)
				return null;

			// Only these three types are copied. Any other object yields null.
			if(mapObj is axMapFileMsg)
				mapReturnObj = new axMapFileMsg((axMapFileMsg)mapObj, false);
			else if(mapObj is axMapSegment)
				mapReturnObj = new axMapSegment((axMapSegment)mapObj, false);
			else if(mapObj is axMapElement)
				mapReturnObj = new axMapElement((axMapElement)mapObj, false);

			return mapReturnObj;
		}

		/// <summary>
		/// Paste cut object.
		/// </summary>
		/// <param name="mapCurrObj">Current selected undex in docposition pane</param>
		/// <param name="bRemoveMappings">Indicates if mappings should be deleted</param>
		public void PasteInto(axMapObject mapCurrObj, bool bRemoveMappings)
		{
			if(m_mapCopyObj != null)
				AddInto(mapCurrObj, m_mapCopyObj, bRemoveMappings);
		}

		/// <summary>
		/// Paste cut object.
		/// </summary>
		/// <param name="mapCurrObj">Current selected undex in docposition pane</param>
		/// <param name="bRemoveMappings">Indicates if mappings should be deleted</param>
		public void PasteInto(axMapObject mapCurrObj, int nOffset, bool bRemoveMappings)
		{
			if(m_mapCopyObj != null)
				AddInto(mapCurrObj, nOffset, m_mapCopyObj, bRemoveMappings);
		}

		/// <summary>
		/// Delete map object.
		/// </summary>
		/// <param name="mapObj">Current map object</param>
		public void Delete(axMapObject mapObj)
		{
			if(mapObj == null)
				return;

			Remove(mapObj);
		}

		/// <summary>
		/// Add map object.
		/// </summary>
		public void Add(axMapRoot rootMap)
		{
			m_arrMapRoots.Add(rootMap);
		}
		
		/// <summary>
		/// Get map root object.
		/// </summary>
		public axMapRoot this[int nIndex]
		{
			get
			{
				return (axMapRoot)m_arrMapRoots[nIndex];
			}
		}

		/// <summary>
		/// Return parameter list.
		/// </summary>
		public axInputParams InputParams
		{
			get { return m_prInput; }
			set { m_prInput=value; }
		}

		/// <summary>
		/// External plugin dir.
		/// </summary>
		public String PluginDir
		{
			get { return m_strPluginDir; }
			set { m_strPluginDir=value; }
		}

		/// <summary>
		/// Get full plugin directory.
		/// </summary>
		public String GetFullPluginDir()
		{
			string strPluginDir = m_strPluginDir;
			// A leading backslash means relative to the current directory. For example, "\plugins"
			// with the directory "C:\app" gives "C:\app\plugins". An empty value throws here.
			if(m_strPluginDir[0] == '\\') //Relative path
			{
				string strAppDir = Directory.GetCurrentDirectory(); //Assume start up
				strPluginDir = strAppDir + m_strPluginDir;
			}
			return strPluginDir;
		}

		/// <summary>
		/// Returns object ontents count.
		/// </summary>
		public int Count
		{
			get { return m_arrMapRoots.Count; }
		}

		/// <summary>
		/// Temp object for copy.
		/// </summary>
		public axMapObject MapObjectCopy
		{
			get { return m_mapCopyObj; }
			set { m_mapCopyObj=value; }
		}

		/// <summary>
		/// Enumerator.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator()
		{
			return m_arrMapRoots.GetEnumerator();
		}
	}
}
