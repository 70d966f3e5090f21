using System;
using System.Reflection;
using System.Collections;

namespace axTrans.Plugin
{
	/// <summary>
	/// Summary description for axPluginEngine.
	/// </summary>
	public class axPluginEngine
	{
		//Plugin folder
		private string m_strPluginDir;

		//Table of assemblies as objects
		private Hashtable m_assyTable = new Hashtable();

		//Table of types as objects
		private Hashtable m_typeTable = new Hashtable();

		//Table of instances of assembly x type as objects
		private Hashtable m_objTable = new Hashtable();

		/// <summary>
		/// Constructor
		/// </summary>
		public axPluginEngine()
		{

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strPluginDir">Loaction of files</param>
		public axPluginEngine(string strPluginDir)
		{
			// Assemblies are loaded from this folder as name plus ".dll".
			m_strPluginDir = strPluginDir;
		}

		/// <summary>
		/// Property to set the plugin directory
		/// </summary>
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

		/// <summary>
		/// Load the assembly
		/// </summary>
		/// <param name="strAssembly"></param>
		/// <returns></returns>
		public Assembly LoadAssembly(string strAssembly)
		{
			//Check to see if already loaded
			if (m_assyTable.ContainsKey(strAssembly))
				return (Assembly)m_assyTable[strAssembly];
			//Load it
			Assembly myAssembly = Assembly.LoadFrom(m_strPluginDir + "\\" + strAssembly + ".dll");
			//Cache it
			m_assyTable.Add(strAssembly, myAssembly);
			// Cached by the bare name, so a later change of PluginDir does not reload a name
			// already loaded.
			return myAssembly;
		}

		/// <summary>
		/// Load the type
		/// </summary>
		/// <param name="assy"></param>
		/// <param name="strType"></param>
		/// <returns></returns>
		public Type LoadType(Assembly assy, string strType)
		{
			string strKey = assy.FullName + ":" + strType;
			//Check to see if already loaded
			if (m_typeTable.ContainsKey(strKey))
				return (Type)m_typeTable[strKey];
			//Load it
			Type myType = assy.GetType(strType);
			//Cache it
			m_typeTable.Add(strKey, myType);
			// Cached by assembly and type name, so the same name in two assemblies gives each
			// its own type; a null result is cached too.
			return myType;
		}

		/// <summary>
		/// Create the instance
		/// </summary>
		/// <param name="assy"></param>
		/// <param name="fullName"></param>
		/// <returns></returns>
		public object CreateInstance(Assembly assy, string fullName)
		{
			string strKey = assy.FullName + ":" + fullName;
			//Check to see if already loaded
			if (m_objTable.ContainsKey(strKey))
				return m_objTable[strKey];
			//Create it
			object myObject = assy.CreateInstance(fullName);
			//Cache it
			m_objTable.Add(strKey, myObject);
			// One shared instance per assembly and full type name, reused for every call, so
			// plug-in state lasts between calls.
			return myObject;
		}
	}
}
