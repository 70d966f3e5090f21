using System;
using System.ComponentModel;
using System.Collections;
using System.Runtime.Serialization;

namespace axTrans.Map
{
	/// <summary>
	/// axMapSQLQuery - represents SQL query object in map structure
	/// </summary>
	[Serializable]
	public class axMapSQLQuery : axMapLoop
	{
		private string		m_strMasterQuery;
		/// <summary>
		/// The SQL text is null until it is set or deserialized. GetParameterNames then fails, and
		/// SQLIntern and SQLTrimWhere throw axMapException.
		/// </summary>
		private string		m_strSQL = null;
		/// <summary>
		/// A new query defaults to the Select statement type.
		/// </summary>
		private axSQLType	m_enSQLType = axSQLType.Select;
	
		#region Constructor/destructor
		public axMapSQLQuery()
		{
			m_enItemType = axItemType.SQLQuery;
		}
		
		/// <summary>
		/// Copy constructor
		/// </summary>
		/// <param name="map">Map object</param>
		/// <param name="right">Right object to copy</param>
		/// <param name="bKeepId">If this objec should keep or generate new ids</param>
		public axMapSQLQuery(axMap map, axMapSQLQuery right, bool bKeepId) : base(map, right, bKeepId)
		{
			m_enItemType = axItemType.SQLQuery;
			m_strSQL = right.m_strSQL;
			m_enSQLType = right.m_enSQLType;
			m_strMasterQuery = right.m_strMasterQuery;
		}
		#endregion

		#region Deserialization / serialization methods
		/// <summary>
		/// Deserialization
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		public axMapSQLQuery(SerializationInfo info, StreamingContext context)
			: base(info, context)
		{
			m_strSQL = info.GetString("m_strSQL" + axMapFile.GetObjCount());
			m_enSQLType = (axSQLType)info.GetInt32("m_enSQLType" + axMapFile.GetObjCount());
			// Map files at version 104 or lower have no master query key, so it stays null for
			// them. Writing always adds the key.
			if(axMapFile.FileVersionInt > 104)
				m_strMasterQuery = info.GetString("m_strMasterQuery" + axMapFile.GetObjCount());
			// The increment follows all of this query's own keys, matching the order in
			// GetObjectData.
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// Constructor used to descrielize object from axSerializationInfo
		/// </summary>
		/// <param name="info">Serialization info object</param>
		/// <param name="bKeepId">Keep item id</param>
		public axMapSQLQuery(axSerializationInfo info, bool bKeepId)
			: base(info, bKeepId)
		{
			m_strSQL = info.GetString("m_strSQL" + axMapFile.GetObjCount());
			m_enSQLType = (axSQLType)info.GetInt32("m_enSQLType" + axMapFile.GetObjCount());
			if(axMapFile.FileVersionInt > 104)
				m_strMasterQuery = info.GetString("m_strMasterQuery" + axMapFile.GetObjCount());
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// Serialization
		/// </summary>
		/// <param name="info">Serialization info</param>
		/// <param name="context">Streaming context</param>
		public override void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			base.GetObjectData(info, context);
			// The write order must match the read order: SQL, type, master query, then the
			// increment.
			info.AddValue("m_strSQL" + axMapFile.GetObjCount(), m_strSQL);
			info.AddValue("m_enSQLType" + axMapFile.GetObjCount(), (int)m_enSQLType);
			info.AddValue("m_strMasterQuery" + axMapFile.GetObjCount(), m_strMasterQuery);
			axMapFile.IncObjCount();
		}
		
		/// <summary>
		/// Serialize to axSerializationInfo
		/// </summary>
		/// <param name="info">serialization object</param>
		public override void GetObject(axSerializationInfo info)
		{
			base.GetObject(info);
			info.AddValue("m_strSQL" + axMapFile.GetObjCount(), m_strSQL);
			info.AddValue("m_enSQLType" + axMapFile.GetObjCount(), (int)m_enSQLType);
			info.AddValue("m_strMasterQuery" + axMapFile.GetObjCount(), m_strMasterQuery);
			axMapFile.IncObjCount();
		}
		#endregion
		
		#region Query processing
		/// <summary>
		/// Returns parameter names in query
		/// </summary>
		/// <returns>List of variable names</returns>
		public ArrayList GetParameterNames()
		{
			int nStartPos = 0;
			ArrayList arrRet = new ArrayList();
			
			for(;;)
			{
				// The search resumes just past the previous '@', so each parameter is found once.
				int nIndex = m_strSQL.IndexOf("@", nStartPos);
				if(nIndex > -1)
				{
					string strRet = "";
					nIndex++;
					//'@seg.element' or '@seg.element1 + '
					int nEnd = m_strSQL.IndexOf(" ", nIndex);
					if(nEnd == -1) nEnd = m_strSQL.Length;
					// A parameter name ends at the nearest space, comma, carriage return or quote.
					// For example, "x = @seg.el, y" yields "seg.el".
					int nEnd1 = m_strSQL.IndexOf(',', nIndex);
					if(nEnd1 > -1 && nEnd1 < nEnd) nEnd = nEnd1;
					int nEnd2 = m_strSQL.IndexOf("\r", nIndex);
					if(nEnd2 > -1 && nEnd2 < nEnd) nEnd = nEnd2;
					// A line feed or a closing bracket ends it too.
					nEnd2 = m_strSQL.IndexOf("\n", nIndex);
					if(nEnd2 > -1 && nEnd2 < nEnd) nEnd = nEnd2;
					nEnd2 = m_strSQL.IndexOf(")", nIndex);
					if(nEnd2 > -1 && nEnd2 < nEnd) nEnd = nEnd2;
					// The quote search starts two characters past the name start, so a quote in
					// the first two characters does not end the name.
					int nEnd3 = m_strSQL.IndexOf("'", Math.Min(nIndex + 2, m_strSQL.Length));
					if(nEnd3 > -1 && nEnd3 < nEnd) nEnd = nEnd3;
					// When none of these follows, the rest of the string is taken as the last name.
					if(nEnd < m_strSQL.Length)
					{
						strRet = m_strSQL.Substring(nIndex, nEnd - nIndex);
						arrRet.Add(strRet);
					}
					else //last parameter in the query
					{
						strRet = m_strSQL.Substring(nIndex, m_strSQL.Length - nIndex);
						arrRet.Add(strRet); 
						return arrRet;
					}
				}
				else
					return arrRet;
				nStartPos = nIndex;
			}
		}
		#endregion
		
		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>Query name</returns>
		public override string ToString()
		{
			return base.ToString();
		}
		
		#region SQL
		/// <summary>
		/// Name of the query with theh same SQL statement, but different usage type
		/// </summary>
		[Category("Processing")]
		[Description("Name of the master query to be used during processing")]
		[TypeConverter(typeof(axMasterQueryConverter))]
		public string MasterQuery
		{
			get
			{
				return m_strMasterQuery;
			}
			set
			{
				m_strMasterQuery = value;
			}
		}

		/// <summary>
		/// SQL statement type
		/// </summary>
		[Category("Processing")]
		[Description("SQL statement type")]
		public axSQLType SQLType
		{
			get
			{
				return m_enSQLType;
			}
			set
			{
				m_enSQLType = value;
			}
		}
		
		/// <summary>
		/// Memeber contains SQL statement
		/// </summary>
		[Category("Processing")]
		[Description("SQL statement")]
		public String SQL
		{
			get
			{
				return m_strSQL;
			}
			set
			{
				m_strSQL = value;
			}
		}
		
		/// <summary>
		/// Memeber contains SQL statement
		/// </summary>
		[Browsable(false)]
		public String SQLIntern
		{
			get
			{
				if(m_strSQL == null || m_strSQL.Length == 0)
					throw new axTrans.Exceptions.axMapException("SQL property has no value");
					
				// '@' becomes '?' and the following letters, digits and underscores become spaces,
				// so the length stays the same. For example, "x=@a_b," becomes "x=?   ,".
				bool bParam = false;
				char[] chArray = m_strSQL.ToCharArray();
				for(int n = 0; n < chArray.Length; n++)
				{
					if(bParam)
					{
						// The first other character ends the parameter, and it is still checked
						// for '@' below.
						if(Char.IsLetterOrDigit(chArray[n]) || chArray[n] == '_')
							chArray[n] = ' ';
						else
							bParam = false;
					}
					if(chArray[n] == '@')
					{
						chArray[n] = '?';
						bParam = true;
					}
				}
				return new String(chArray);
			}
		}
		
		/// <summary>
		/// Memeber contains SQL statement, contains data used in where clause, it is espcialy 
		/// usefull for procesing order by clause in @read file sections
		/// </summary>
		[Browsable(false)]
		public String SQLTrimWhere
		{
			get
			{
				if(m_strSQL == null || m_strSQL.Length == 0)
					throw new axTrans.Exceptions.axMapException("SQL property has no value");
					
				// The result is lowercased only on the trimming path. Without an '@' after the
				// first character, the original text is returned unchanged.
				string strLower = m_strSQL.ToLower();
				//only select part should be checked. When translating from map when @ will not be resolved (o < @field.name)
				//It will be found in the where clause and must be avoided.
				int nPos = strLower.IndexOf("@");
				// An '@' at position 0 is not counted, since nPos must be greater than 0.
				if(nPos > 0)
				{
					int nWherePos = strLower.IndexOf("where");
					// Everything from the first "where" onward is dropped, so a parameter inside
					// the where clause is not seen as a select column.
					if(nWherePos > -1)
						strLower = strLower.Substring(0, nWherePos);
					return strLower;
				}
				return m_strSQL;
			}
		}
		#endregion
	}
}
