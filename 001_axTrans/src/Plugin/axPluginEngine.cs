using System;
using System.Collections;
using System.Reflection;
using axTrans;
using axTrans.Core;
using axTrans.Exceptions;

namespace axTrans.Plugin
{
	/// <summary>
	/// Caches loaded assemblies, types and instances by name, so each plug-in object is created
	/// once and reused on every call.
	/// </summary>
	public class axPluginEngine
	{
		private String m_strPluginDir;
		private Hashtable m_assyTable = new Hashtable();
		private Hashtable m_typeTable = new Hashtable();
		private Hashtable m_objTable = new Hashtable();

		public axPluginEngine()
		{
		}
		
		public axPluginEngine(String strPluginDir)
		{
			m_strPluginDir = strPluginDir;
		}

		public String PluginDir
		{
			get{return m_strPluginDir;}
			set{m_strPluginDir = value;}
		}

		public Assembly LoadAssembly(String strAssembly)
		{
			if(m_assyTable.ContainsKey(strAssembly))
				return (Assembly)m_assyTable[strAssembly];

			// The assembly is loaded from PluginDir plus "\" plus the name plus ".dll".
			Assembly assy = Assembly.LoadFrom(m_strPluginDir+"\\"+strAssembly+".dll");
			m_assyTable.Add(strAssembly,assy);
			return assy;
		}

		public System.Type LoadType(Assembly assy,String strType)
		{
			// Types are cached by type name alone, so the same type name in two assemblies
			// resolves to whichever was loaded first.
			if(m_typeTable.ContainsKey(strType))
				return (System.Type)m_typeTable[strType];

			System.Type typ = assy.GetType(strType);
			// A null type is cached too, so a failed lookup is never retried.
			m_typeTable.Add(strType,typ);
			return typ;
		}

		public Object CreateInstance(Assembly assy,String fullName)
		{
			// Instances are cached by full name only, so every call on a type shares one object
			// and its state.
			if(m_objTable.ContainsKey(fullName))
				return m_objTable[fullName];

			Object obj = assy.CreateInstance(fullName);
			m_objTable.Add(fullName,obj);
			return obj;
		}
	}
}
