/*
 * Stores a map file's database segment, adding trim-spaces and change-case settings to what the
 * base map item keeps. Both read constructors and both write methods let the base class handle its
 * part first, then bump the shared object counter on axMapFile and read or write the two settings
 * under keys suffixed with that counter, so a file reads back correctly only when objects are
 * visited in the same order as when written.
 */
using System;
using System.Data.Odbc;
using System.Runtime.Serialization;
using axTrans.Core;
using bradato.epreport;

namespace axTrans.Map
{
	//Map file SQL database definition
	[Serializable]
	public class axMapDatabase : axMapRoot
	{
		//Default Constructor for Map file database segment
		public axMapDatabase(axSourceType enSourceType, axTransType enTransType) : base(enSourceType,enTransType)
		{			
			m_enItemType = axItemType.Database;		
		}

		//Copy constructor for Map file database segment
		public axMapDatabase(axMap map, axMapDatabase rhs, bool bKeepId) : base(map, rhs, bKeepId)
		{
			m_enItemType = axItemType.Database;
		}     

		public axMapDatabase(System.Runtime.Serialization.SerializationInfo info,
			System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
			axMapFile.IncObjCount();
			// Files below version 115 hold neither setting, so both then keep the value the base
			// constructor left.
			if(axMapFile.FileVersionInt >= 115)
				m_enTrimSpaces =	(axTrimSpaces)info.GetInt32("m_enTrimSpaces" + axMapFile.GetObjCount());
			if(axMapFile.FileVersionInt >= 115)
				m_enChangeCase = (axChangeCase)info.GetInt32("m_enChangeCase" + axMapFile.GetObjCount());						
		}


		public axMapDatabase(axSerializationInfo info, bool bKeepId) : base(info, bKeepId)
		{
			axMapFile.IncObjCount();
			if(axMapFile.FileVersionInt >= 115)
				m_enTrimSpaces =	(axTrimSpaces)info.GetInt32("m_enTrimSpaces" + axMapFile.GetObjCount());
			if(axMapFile.FileVersionInt >= 115)
				m_enChangeCase = (axChangeCase)info.GetInt32("m_enChangeCase" + axMapFile.GetObjCount());
		}
		

		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			base.GetObjectData(info, context);
			axMapFile.IncObjCount();
			// A counter of 3, for example, gives the keys m_enTrimSpaces3 and m_enChangeCase3,
			// each stored as an int.
			info.AddValue("m_enTrimSpaces" + axMapFile.GetObjCount(), (int)	m_enTrimSpaces);
			info.AddValue("m_enChangeCase" + axMapFile.GetObjCount(), (int)m_enChangeCase);						
		}

		#region ISerializable Members

		public override void GetObject(axSerializationInfo info)
		{
			base.GetObject(info);
			axMapFile.IncObjCount();
			info.AddValue("m_enTrimSpaces" + axMapFile.GetObjCount(), (int)	m_enTrimSpaces);
			info.AddValue("m_enChangeCase" + axMapFile.GetObjCount(), (int)m_enChangeCase);	
		}

		#endregion

	}
}
