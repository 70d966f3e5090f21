using System;
using System.Collections;
using System.Reflection;
using System.IO;
using axTrans;
using axTrans.Core;
using axTrans.Exceptions;

namespace axTrans.Plugin
{
	public class axPluginInfo
	{
		private ArrayList m_arrPlugin = new ArrayList();

		public axPluginInfo()
		{
		}

		/// <summary>
		/// Lists every public method that takes exactly three parameters as "assembly:type:method".
		/// Names accumulate in m_arrPlugin across calls, so scanning twice lists each entry twice.
		/// </summary>
		public ArrayList SearchDir(String strPluginDir)
		{
			String[] strFiles = Directory.GetFiles(strPluginDir,"*.dll");
			foreach(String strFile in strFiles)
			{
				int nPos = strFile.LastIndexOf("\\");
				// Takes the file name after the last backslash and drops the 4-character ".dll"
				// extension, e.g. "C:\p\Calc.dll" gives "Calc".
				String strAssemblyName = strFile.Substring(nPos+1,strFile.Length-nPos-5);
	
				Assembly assy = Assembly.LoadFrom(strFile);
				foreach(Module mod in assy.GetLoadedModules())
				{
					foreach(System.Type typ in mod.GetTypes())
					{
						foreach(MemberInfo memberinfo in typ.GetMembers())
						{
							if(memberinfo.MemberType!=MemberTypes.Method)
								continue;

							MethodInfo methodinfo = (MethodInfo)memberinfo;
							int nParamCount = methodinfo.GetParameters().Length;
							if(methodinfo.GetParameters().Length!=3)
								continue;

							m_arrPlugin.Add(strAssemblyName+":"+typ.FullName+":"+methodinfo.Name);
						}
					}
				}
			}
			return m_arrPlugin;
		}
	}
}
