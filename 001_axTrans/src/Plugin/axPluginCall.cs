using System;
using System.Reflection;
using axTrans;
using axTrans.Core;
using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Plugin
{
	public class axPluginCall
	{
		private axPluginEngine m_plEngine;
		private String m_strAssembly;
		private String m_strType;
		private String m_strMethod;

		public axPluginCall(axPluginEngine plEngine,String strAssembly,String strType,String strMethod)
		{
			m_plEngine = plEngine;
			m_strAssembly = strAssembly;
			m_strType = strType;
            m_strMethod = strMethod;
		}
		
		/// <summary>
		/// Parses "assembly:type:method". With fewer than two colons, type and method stay null.
		/// </summary>
		public axPluginCall(axPluginEngine plEngine,String strPluginName)
		{
			m_plEngine = plEngine;
			int nLen = strPluginName.Length;
			int nPos1 = strPluginName.IndexOf(":",0,nLen);
			int nPos2 = strPluginName.IndexOf(":",nPos1+1,nLen-(nPos1+1));
			if(nPos1>-1)
				m_strAssembly = strPluginName.Substring(0,nPos1);
			if(nPos2>-1)
			{
				m_strType = strPluginName.Substring(nPos1+1,nPos2-nPos1-1);
				m_strMethod = strPluginName.Substring(nPos2+1);
			}
		}

		/// <summary>
		/// Invokes the named method with (id, data, params) and requires it to return a string.
		/// </summary>
		public String Execute(int nId,String strData,String strParams)
		{
			Assembly assy = m_plEngine.LoadAssembly(m_strAssembly);
			if(assy==null)
				throw new axPluginRunException("Assembly is null");

			System.Type typ1 = m_plEngine.LoadType(assy,m_strType);
			if(typ1==null)
				throw new axPluginRunException("Type is null");

			Object obj1 = m_plEngine.CreateInstance(assy,typ1.FullName);
			if(obj1==null)
				throw new axPluginRunException("Instance is null");

			Object[] params1 = new object[3];
			params1[0] = nId;
			params1[1] = strData;
			params1[2] = strParams;

			// GetMethod by name alone; an overloaded method name makes this lookup ambiguous.
			MethodInfo methodinfo1 = typ1.GetMethod(m_strMethod);
			if(methodinfo1==null)
				throw new axPluginRunException("Plugin method "+m_strMethod+" not found");

			Object objRes = methodinfo1.Invoke(obj1,params1);
			if(objRes is String)
				return (String)objRes;

			throw new axPluginRunException("Plugin method return type must be a string");
		}
	}
}
