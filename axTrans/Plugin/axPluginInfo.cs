using System;
using System.Collections;
using System.Reflection;
using System.IO;

namespace axTrans.Plugin
{
	/// <summary>
	/// Summary description for Info.
	/// </summary>
	public class axPluginInfo
	{
		//Plugin list
		private ArrayList m_arrPlugin = new ArrayList();

		/// <summary>
		/// Constructor
		/// </summary>
		public axPluginInfo()
		{
		}

		/// <summary>
		/// /Get files in the directory
		/// </summary>
		/// <param name="strPluginDir"></param>
		/// <returns></returns>
		public ArrayList SearchDir(string strPluginDir)
		{
			// The list is reused, so each search replaces the results of the one before.
			m_arrPlugin.Clear();

			string[] arrFiles = Directory.GetFiles(strPluginDir, "*.dll");

			string  strShortName;
			int nIndex;

			foreach (string strName in arrFiles)
			{
				//Extract the file name without extension
				nIndex = strName.LastIndexOf("\\");
				// Drops the folder and the four-character ".dll", for example "C:\p\Calc.dll"
				// gives "Calc".
				strShortName = strName.Substring(nIndex+1,
					strName.Length-nIndex-5);

				//Load the assembly
				Assembly myAssembly = Assembly.LoadFrom(strName);
			
				//Go through modules
				foreach (Module module in myAssembly.GetLoadedModules())
				{
					foreach(Type type in module.GetTypes())
					{
						foreach (MemberInfo info in type.GetMembers())
						{
							// Only methods count; fields, properties and other members are
							// skipped.
							if (info.MemberType != MemberTypes.Method)
								continue;

							MethodInfo method = (MethodInfo)info;
							//Only interested in the methods
							//that take three parameters
							// Any method with exactly three parameters is listed, whatever their
							// types, as "file:type:method", the form axPluginCall parses.
							if (method.GetParameters().Length == 3)
							{
								m_arrPlugin.Add(strShortName + ":" + 
									type.FullName 
									+ ":" + method.Name);
							}
						}//All types
					}//All loaded types
				}//All modules
			}//For each file name

			return m_arrPlugin;
		}//Method SearchDir
	}
}
