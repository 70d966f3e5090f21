using System.Reflection;
using System.Data.Odbc;
using System.Resources;

using axTrans.Map;
using axTrans.Exceptions;
using axTrans.Core;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axResourceManager.
	/// </summary>
	public class axResourceManager
	{
		private System.Resources.ResourceManager m_resManager;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="strResourceName"></param>
		public axResourceManager(string strResourceName)
		{
			// Resources are looked up in the assembly holding this class, not the caller's.
			Assembly myAssembly=this.GetType().Assembly;
			m_resManager = new ResourceManager(strResourceName,
				myAssembly);
		}

		/// <summary>
		/// Get the string
		/// </summary>
		/// <param name="strName"></param>
		/// <returns></returns>
		public string GetString(string strName)
		{
			// Gives null when the name is not found.
			return m_resManager.GetString(strName);
		}

		/// <summary>
		/// Indexer
		/// </summary>
		public string this[string strName]
		{
			get
			{
				return m_resManager.GetString(strName);
			}
		}
	}
}
