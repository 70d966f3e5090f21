// Stand-in for the maker's scripting library (viScriptEngine, viScriptDef, viScriptConverter), which is not available here.
// A script's Code is the body of a C# method "static string Run(int nId, string strData)" (System, System.Text,
// System.Text.RegularExpressions and System.Collections in scope), e.g. "return strData.Trim().ToUpper();".
using System;
using System.Collections;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.Serialization;
using Microsoft.CSharp;

namespace axTrans.Map
{
	/// <summary>
	/// A named script stored in the map; each is written under its own key suffix.
	/// </summary>
	public class viScriptDef
	{
		private string m_strName;
		private string m_strCode;

		public viScriptDef(string strName, string strCode)
		{
			m_strName = strName;
			m_strCode = strCode;
		}

		public viScriptDef(SerializationInfo info, StreamingContext context)
		{
			axMapFile.IncObjCount();
			m_strName = info.GetString("m_strScriptDefName" + axMapFile.GetObjCount());
			m_strCode = info.GetString("m_strScriptDefCode" + axMapFile.GetObjCount());
		}

		// A script has no Id, so bKeepId changes nothing here.
		public viScriptDef(axSerializationInfo info, bool bKeepId)
		{
			axMapFile.IncObjCount();
			m_strName = info.GetString("m_strScriptDefName" + axMapFile.GetObjCount());
			m_strCode = info.GetString("m_strScriptDefCode" + axMapFile.GetObjCount());
		}

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			axMapFile.IncObjCount();
			info.AddValue("m_strScriptDefName" + axMapFile.GetObjCount(), m_strName);
			info.AddValue("m_strScriptDefCode" + axMapFile.GetObjCount(), m_strCode);
		}

		public void GetObject(axSerializationInfo info)
		{
			axMapFile.IncObjCount();
			info.AddValue("m_strScriptDefName" + axMapFile.GetObjCount(), m_strName);
			info.AddValue("m_strScriptDefCode" + axMapFile.GetObjCount(), m_strCode);
		}

		public string Name
		{
			get { return m_strName; }
			set { m_strName = value; }
		}

		public string Code
		{
			get { return m_strCode; }
			set { m_strCode = value; }
		}
	}

	/// <summary>
	/// Compiles and runs the scripts of one map (the viScriptDef list of axMap.Scripts).
	/// </summary>
	public class viScriptEngine
	{
		private ArrayList m_arrScripts;
		private Hashtable m_tabCode = new Hashtable();
		private Hashtable m_tabMethods = new Hashtable();

		public viScriptEngine(ArrayList arrScripts)
		{
			m_arrScripts = arrScripts;
		}

		public viScriptDef FindScript(string strName)
		{
			foreach (viScriptDef sd in m_arrScripts)
				if (sd.Name == strName)
					return sd;
			return null;
		}

		/// <summary>
		/// Compiles the code under the name; code already compiled under that name is kept. False on
		/// compile errors, which go to Trace.
		/// </summary>
		public bool Load(string strName, string strCode)
		{
			if (m_tabMethods.ContainsKey(strName) && (string)m_tabCode[strName] == strCode)
				return true;
			m_tabMethods.Remove(strName);
			CompilerParameters cp = new CompilerParameters(new string[] { "System.dll", "System.Data.dll", "System.Xml.dll" });
			cp.GenerateInMemory = true;
			CompilerResults cr = new CSharpCodeProvider().CompileAssemblyFromSource(cp,
				"using System; using System.Text; using System.Text.RegularExpressions; using System.Collections;\n" +
				"public class viScript { public static string Run(int nId, string strData) {\n" + strCode + "\n} }");
			foreach (CompilerError err in cr.Errors)
				Trace.WriteLine("Script " + strName + ": " + err);
			if (cr.Errors.HasErrors)
				return false;
			m_tabMethods[strName] = cr.CompiledAssembly.GetType("viScript").GetMethod("Run");
			m_tabCode[strName] = strCode;
			return true;
		}

		/// <summary>
		/// Runs the loaded script on the data of item nId and returns its string; bTrace writes the
		/// call and its result to Trace.
		/// </summary>
		public object Call(string strName, int nId, string strData, bool bTrace)
		{
			object result = ((MethodInfo)m_tabMethods[strName]).Invoke(null, new object[] { nId, strData });
			if (bTrace)
				Trace.WriteLine("Script " + strName + "(" + nId + ", " + strData + ") = " + result);
			return result;
		}
	}

	/// <summary>
	/// Offers the script names as standard values of a Script property; the editor sets Scripts to
	/// the open map's axMap.Scripts.
	/// </summary>
	public class viScriptConverter : StringConverter
	{
		public static ArrayList Scripts = null;

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList arrNames = new ArrayList();
			if (Scripts != null)
				foreach (viScriptDef sd in Scripts)
					arrNames.Add(sd.Name);
			return new StandardValuesCollection(arrNames);
		}
	}
}
