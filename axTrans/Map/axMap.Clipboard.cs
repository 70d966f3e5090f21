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
	public partial class axMap
	{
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
					Add(new axMapFileMsg(this, (axMapFileMsg)mapObj, bKeepId));
				else if(mapObj is axMapDatabase)
					Add(new axMapDatabase(this, (axMapDatabase)mapObj, bKeepId));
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
			m_arrCopyMappings.Clear();
			m_mapCopyObj = DeepCopy(mapObj);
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
	}
}
