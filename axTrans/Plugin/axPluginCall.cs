using System;
using System.Reflection;

namespace axTrans.Plugin
{
	/// <summary>
	/// Raised for every plug-in failure so callers can catch one type.
	/// </summary>
	public class axPluginRunException : axTrans.Exceptions.axException
	{
		public axPluginRunException(string str) : base(str)
		{
		}

		public axPluginRunException(string str,
			Exception exp) : base(str, exp)
		{
		}
	}

	/// <summary>
	/// Summary description for CallPlugin.
	/// </summary>
	public class axPluginCall
	{
		private axPluginEngine m_plEngine;

		//Class and method
		private string m_strAssembly;
		private string m_strType;
		private string m_strMethod;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="plEngine"></param>
		/// <param name="strAssembly"></param>
		/// <param name="strType"></param>
		/// <param name="strMethod"></param>
		public axPluginCall(axPluginEngine plEngine, string strAssembly,
			string strType, string strMethod)
		{
			m_plEngine = plEngine;
			m_strAssembly = strAssembly;
			m_strType = strType;
			m_strMethod = strMethod;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="plEngine"></param>
		/// <param name="strPluginName">Plugin name comes in the form [assembly]:[namespace+class name]:[method]</param>
		public axPluginCall(axPluginEngine plEngine, string strPluginName)
		{
			m_plEngine = plEngine;

			//Go through the properties page and determine the plugin call
			int nLength = strPluginName.Length;
			// Splits "assembly:type:method"; any part not found stays null and Execute reports it.
			int nFirst = strPluginName.IndexOf(":", 0, nLength);
			// Finds the second colon after the first; for "Calc:Ns.Tools:Run", nFirst is 4 and
			// nSecond is 13.
			int nSecond = strPluginName.IndexOf(":", nFirst + 1, nLength - nFirst - 1);

			if (nFirst > -1)
				m_strAssembly = strPluginName.Substring(0, nFirst);
			if (nSecond > -1)
			{
				m_strType = strPluginName.Substring(nFirst + 1, nSecond - nFirst - 1);
				// Everything after the second colon is the method name, colons included.
				m_strMethod = strPluginName.Substring(nSecond + 1);
			}
		}

		/// <summary>
		/// Execute the call. Nobody is supposed to make calls to this
		/// plugin other than the engine
		/// </summary>
		/// <param name="nId"></param>
		/// <param name="strData"></param>
		/// <param name="strParams"></param>
		/// <returns></returns>
		public string Execute(int nId, string strData, string strParams)
		{
			if (m_strAssembly == null || m_strAssembly.Length == 0)
				throw new axPluginRunException("Assembly name is not valid for item with Id=" +
					nId.ToString());

			Assembly myAssembly=null;
			try
			{
				//Load the assembly
				myAssembly = m_plEngine.LoadAssembly(m_strAssembly);
			}
			catch (Exception)
			{
				// Any load failure is turned into a "not found" message and the original exception
				// is not kept.
				throw new axPluginRunException(string.Format("Assembly {0}.dll is not found for item with Id={1}",
					m_strAssembly, nId.ToString()));
			}

			if (myAssembly == null)
				throw new axPluginRunException("Assembly is null");

			if (m_strType == null || m_strType.Length == 0)
				throw new axPluginRunException("Type name is not valid for item with Id=" +
					nId.ToString());

			//Load the type
			Type myType = m_plEngine.LoadType(myAssembly, m_strType);
			if (myType == null)
				throw new axPluginRunException("Type is null");

			//Create the instance
			object myObject = m_plEngine.CreateInstance(myAssembly, myType.FullName);
			if (myObject == null)
				throw new axPluginRunException("Instance is null");

			object[] myArgs = new object[3];

			myArgs[0] = nId;
			myArgs[1] = strData;
			myArgs[2] = strParams;

			//Invoke the method
			MethodInfo method = myType.GetMethod(m_strMethod);
			if (method == null)
				throw new axPluginRunException("Plug-in method " + m_strMethod + " not found for map object Id: [" + 
					nId.ToString() + "]");

			object retObj=null;
			try
			{
				// Arguments are always the id, the data and the parameters, in that order.
				retObj = method.Invoke(myObject, myArgs);
			}
			catch (Exception exp)
			{
				throw new axPluginRunException("Plug-in method call [" + m_strMethod + "] map object Id: [" +
					nId.ToString() + "]",
				  exp);
			}

			// A null return is allowed and passed on as null; any other non-string fails.
			if (retObj != null && !(retObj is string))
				throw new axPluginRunException("Plug-in method return type must be a string");

			return (string)retObj;
		}

	}
}
