/*
 * Applies command-line arguments of the form ID:n.Property=Value to objects of a loaded map.
 * ParseForId turns matching arguments into axCmdIdProperty records in argument order, and
 * SetMapProperties then finds each object by Id and calls its public property setter through
 * reflection, converting the text value to the setter's parameter type. Any argument that cannot
 * be applied aborts the whole run with an axException.
 */
using System;
using System.Collections;
using axTrans.Map;
using System.Data;
using System.Data.Odbc;
using System.Reflection;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axCmdIdProperty.
	/// </summary>
	public class axCmdIdProperty
	{
		/// <summary>
		/// Map object Id taken from the digits between "ID:" and the first period.
		/// </summary>
		private int m_nId;
		private string m_strProperty;
		private string m_strValue;

		public axCmdIdProperty(int id, string strProperty, string strValue)
		{
			m_nId = id;
			m_strProperty = strProperty;
			m_strValue = strValue;
		}

		public int Id
		{
			get{return m_nId;}
		}
		public string Property
		{
			get{return m_strProperty;}
		}
		public string Value
		{
			get{return m_strValue;}
		}
	}

	/// <summary>
	/// Summary description for axCommandLineParser.
	/// </summary>
	public class axCommandLineParser
	{
		public axCommandLineParser()
		{
		}

		/// <summary>
		/// Records are applied in argument order, so a later argument for the same Id and property
		/// overwrites an earlier one.
		/// </summary>
		public void SetMapProperties(axMap map, string[] args)
		{
			// parse map-specific arguments into Id.Properties and Expressions where Id is map object's Id
			ArrayList arrList = ParseForId(args);

			// edit maps

			for(int i=0; i<arrList.Count; i++)
			{
				axCmdIdProperty idObj = (axCmdIdProperty) arrList[i];
				axMapObject mapObj;
				mapObj = map.FindObj(idObj.Id);
				if(mapObj==null)
					throw new axException("Unable to find object with Id = " + idObj.Id.ToString());
				MethodInfo mi;
				// Setter lookup is by exact, case-sensitive name, so "statementtype" will not find
				// a StatementType property.
				mi = mapObj.GetType().GetMethod("set_"+idObj.Property);
				if(mi==null)
					throw new axException("Unable to accept parameter passed to Id = " + idObj.Id);
				Object[] parameters = new Object[1];
				ParameterInfo[] aParams;
				aParams = mi.GetParameters();
				try
				{
					// Only string, int, long and bool setters are handled; a parse failure, an
					// unsupported type or an exception thrown by the setter all surface as the
					// same "Unable to accept parameter" message.
					foreach(ParameterInfo info in aParams)
					{
						Type infoType = info.ParameterType;
						if(infoType == typeof(string)) {
							parameters[0] = idObj.Value;
						}
						else if(infoType == typeof(int)) {
							parameters[0] = int.Parse(idObj.Value);
						}
						else if(infoType == typeof(long)) {
							parameters[0] = long.Parse(idObj.Value);
						}
						else if(infoType == typeof(bool)) {
							parameters[0] = bool.Parse(idObj.Value);
						}
						else
							throw new axException("Unknown type");
					}
					mi.Invoke(mapObj, parameters);
				}
				catch(Exception)
				{
					throw new axException("Unable to accept parameter passed to Id = " + idObj.Id);
				} 
			}

		}

		// --------------
		// Look for stuff like ...
		// ID:3.StatementType=value
		// --------------
		private ArrayList ParseForId(string[] args)
		{
			// get command line arguments

			ArrayList retList = new ArrayList();
			for(int i=0; i<args.Length; i++)
			{
				string temp = args[i];
				// The prefix test ignores case; other arguments, and ID arguments lacking a period
				// or an equals sign, are skipped silently.
				if(temp.ToUpper().StartsWith("ID:"))
				{
					int ixPeriod;
					ixPeriod = temp.IndexOf(".");
					int ixEquals;
					ixEquals = temp.IndexOf("=");
					if(ixPeriod>=0 && ixEquals>=0)
					{
						// For "ID:3.StatementType=Select" this gives Id "3", property
						// "StatementType" and value "Select"; everything after the first equals
						// sign is the value.
						string strId=temp.Substring(3, ixPeriod-3);
						string strProperty = temp.Substring(ixPeriod+1, ixEquals-ixPeriod-1);
						string strValue = temp.Substring(ixEquals+1);
						if(strProperty.Length==0 || strValue.Length==0)
							throw new axException("Error in passing parameters");
						// A non-numeric Id throws int.Parse's FormatException rather than an
						// axException.
						int nId=int.Parse(strId);
						
						retList.Add(new axCmdIdProperty(nId,strProperty,strValue));
					}
				} 
			}
			return retList;
		}
	}
}
