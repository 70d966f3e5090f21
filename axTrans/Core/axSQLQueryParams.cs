/*
 * Holds rows of mapped fields paired with string values and turns a field into an input ODBC
 * parameter by its name.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.Odbc;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// one line of fields and values used as query parameters
	/// </summary>
	internal class axSQLQueryParamsLine : ArrayList
	{
		/// <summary>
		/// Parallel to the base list: entry i holds the value for the axMapField at base index i,
		/// so a line must be filled only through Add(mapField, strData) to keep the two in step.
		/// </summary>
		public ArrayList m_arrData = new ArrayList();
		public long m_nProcSeq = 0;

		public axSQLQueryParamsLine(long nProcSeq)
		{
			m_nProcSeq = nProcSeq;
		}

		public long ProcSeq
		{
			get{return m_nProcSeq;}
			set{m_nProcSeq = value;}
		}

		public void Add(axMapField mapField, string strData)
		{
			Add(mapField);
			m_arrData.Add(strData);
		}

		public string GetFieldName(int nIndex)
		{
			axMapField mapField = (axMapField)this[nIndex];
			return mapField.Name;
		}

		public OdbcParameter CreateOdbcParameter(string strParamName)
		{
			string strName = strParamName.ToUpper();
			// Names match case-insensitively and the first matching field wins; the parameter is
			// named in upper case and typed from the field's OdbcDataType.
			for(int i=0; i<Count; i++)
			{
				axMapField mapField = (axMapField)this[i];
				string strFieldName = mapField.Name.ToUpper();
				if(strFieldName==strName)
				{
					OdbcParameter param = new OdbcParameter(strName, mapField.OdbcDataType);
					param.Value = (string)m_arrData[i];
					param.Direction = ParameterDirection.Input;
					return param;
				}
			}
			throw new axTrans.Exceptions.axMapException("Parameter " + strParamName + " is not mapped as field in master query");
		}
	}

	/// <summary>
	/// list of query parameter lines
	/// </summary>
	internal class axSQLQueryParams : ArrayList
	{
		public axSQLQueryParams()
		{
		}
	}
}
