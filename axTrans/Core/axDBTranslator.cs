using System;
using System.Collections;
using System.Data.Odbc;
using axTrans.Map;
using axTrans.Exceptions;
using axTrans.Plugin;

namespace axTrans.Core
{
	/// <summary>	
	/// axDBTranslator extends the axTranslator for handling ODBC compatible databases 
	/// when DataFormat for RootType is set to VariableDataFormat  or ODBCDataFormat.
	/// It provides capability for inserting/updating records to ODBC compatible databases. 
	/// </summary>
	public class axDBTranslator : axTranslator
	{
		/// <summary>
		/// Record built on the previous pass of the write loop; the key and the fields standing before
		/// it in the input record are written from it, and a non-null value means at least one record
		/// was already assembled for the current table.
		/// </summary>
		private axDBRecord m_dbPrevRecord = null;
        
		public axDBTranslator(axInputParams prInput, axMapRoot mapRoot, axPluginEngine plEngine, viScriptEngine scriptEngine)
			:base(prInput, mapRoot, plEngine, scriptEngine)
		{
		}

		/// <summary>
		/// First we prepare the query according to the SQLType of the query. We then use axIDFFrame.LookAhead()
		/// method to peek at the next item values to see it is time to step over another record or not. If we see
		/// that time has come to step over to next record we save the previous record and construct a new one. 
		/// The new record value of each field is considered null until time of replacement comes.
		/// And in case of SQLType=InsertOrUpdate we check if the record exists or not in output table.
		/// </summary>
		/// <param name="outWriter">Writer for the current output file.</param>
		/// <param name="idfTable">The IDF Table used in the this translation session.</param>
		public override void Write(axWriter outWriter, axIDFTable idfTable, axExpList expList)
		{
			// The output root is taken to hold only SQL queries, one per destination table, each
			// cast to axMapSQLQuery below.
			axMapDatabase dbMapRoot = (axMapDatabase)m_mapRoot;
			foreach( axIDFFrame idfFrame in idfTable )
			{
				for(int nTable=0; nTable < dbMapRoot.ItemsCount; nTable++)
				{
					axMapSQLQuery sqlQuery = (axMapSQLQuery)dbMapRoot[nTable];;

					if( sqlQuery.SQLType == axSQLType.Select )
                        throw new axException("Table: " + sqlQuery.Name + 
                            ". SQLType=Select is not supported on output side tables.");

					// FindKey throws when the table has no PrimaryKey field, so mapKeyField is
					// non-null for the rest of this loop.
					axMapField mapKeyField = FindKey(sqlQuery, expList, idfTable.Map);
					
					axDBRecord dbNextRecord = null;
					bool bRecordExists = false;
					
					// Each pass builds one record but writes the one before it, so the first pass
					// only primes m_dbPrevRecord and writing lags one record behind.
					while(true)
					{
						m_dbPrevRecord = dbNextRecord;
						dbNextRecord = new axDBRecord();
                        
						long nNextProcSeq = 0;
						bool bEOF = false;
						axIDFItem idfNext = null;
                        
						if( mapKeyField != null )
						{
							// The ProcSeq of the next key item marks where the current record
							// ends; items with a higher ProcSeq belong to a later record.
							idfNext = idfFrame.LookAhead(mapKeyField.Id);
							if( idfNext != null )
								nNextProcSeq = idfNext.ProcSeq;
							else
							{
								bEOF = true;

								// With no further key item, this bound lets every remaining item
								// fall into the last record.
								nNextProcSeq = Int32.MaxValue; // Add all left fields in table 
							}
						}

						string strInsertQuery = "";
						switch( sqlQuery.SQLType )
						{
							case axSQLType.Insert:
								strInsertQuery = PrepareInsert( sqlQuery, dbNextRecord, mapKeyField );
								break;

							case axSQLType.InsertOrUpdate:
								// bRecordExists was set at the end of the previous pass for the
								// key of this record, so the first record of a table is always
								// inserted.
								if( bRecordExists )
									strInsertQuery = PrepareUpdate( sqlQuery, dbNextRecord, mapKeyField );
								else
									strInsertQuery = PrepareInsert( sqlQuery, dbNextRecord, mapKeyField );
								break;

							case axSQLType.Update:
								strInsertQuery = PrepareUpdate( sqlQuery, dbNextRecord, mapKeyField );
								break;
						}
						
						// Reopen comes before Prepare because CheckRecordExists prepares its own
						// SELECT on the same writer.
						outWriter.Reopen();
						// Prepare SQL Query//
						outWriter.Prepare(strInsertQuery);

						// Prepare the new record for filling it with fields
						PrepareRecord(sqlQuery, dbNextRecord);

						IEnumerator enumFields = sqlQuery.GetEnumerator();
						while(enumFields.MoveNext()) 
						{
							axMapField mapField = (axMapField)enumFields.Current;

							axIDFItem idfItem = idfFrame.GetItem(mapField, false);

							// Add field
							if( idfItem != null )
							{
								bool bFieldPreExists = false;
								
								// An item past the next key boundary belongs to a later record, so
								// this record gets only the ExtraFunctions value computed from
								// null.
								bFieldPreExists = idfItem.ProcSeq > nNextProcSeq;
					
								if( !bFieldPreExists )
								{
									string strValue = "";
									if( mapKeyField.Id != mapField.Id )
										strValue = LookAheadUntil(idfFrame, mapField, mapField.Id, nNextProcSeq);
									else
										strValue = idfFrame.Next(mapField, mapField.Id, false);
                                    
									strValue = ExtraFunctions(mapField, strValue, 0);
									dbNextRecord.SetField(mapField, strValue, m_dbPrevRecord);
								}
								else
								{
									string strValue = ExtraFunctions(mapField, null, 0);
									dbNextRecord.SetField(mapField, strValue, m_dbPrevRecord);
								}
							}
							else
							{
								// Field does not exist in the IDFTable
								// Create a field and set its value to null
								string strValue = ExtraFunctions(mapField, null, 0);
								dbNextRecord.SetField(mapField, strValue, m_dbPrevRecord);
							}
						}
						
						// Do we have previous record?
						if( m_dbPrevRecord != null )
							WriteQuery(sqlQuery, dbNextRecord, idfTable, idfFrame, outWriter, mapKeyField);
						
						// Leaving only after the write above means the last record gathered is
						// also written before the loop ends.
						if( bEOF )
							break;
						
						// The key item peeked at the top of this pass decides between insert and
						// update for the next pass.
						if( sqlQuery.SQLType == axSQLType.InsertOrUpdate )
							bRecordExists = CheckRecordExists(sqlQuery, mapKeyField, idfNext, outWriter);
					}
				}
			}
		}

		/// <summary>
		/// Checks if the given record's key is present in the output table or not.
		/// </summary>
		/// <param name="query">Output query object.</param>
		/// <param name="mapField">The key field of the query.</param>
		/// <param name="idfNext">Next item in idf table.</param>
		/// <param name="outWriter">Writer for the output file.</param>
		/// <returns>true if the record exists, false otherwise.</returns>
		private bool CheckRecordExists(axMapSQLQuery query, axMapField mapField, 
			axIDFItem idfNext, axWriter outWriter)
		{
			if( idfNext == null )
				return false;
            // SELECT mapField.Name FROM query.Name WHERE mapField.Name = value
			outWriter.Reopen();
            outWriter.Prepare("SELECT " +  mapField.Name  + " FROM " + query.Name + 
                " WHERE " + mapField.Name  + " = ?");
			// The parameter value is bound through a ? placeholder, while table and column names
			// are concatenated straight into the statement.
			outWriter.AddParameter(mapField, idfNext.GetData(null, null));
			
			return outWriter.Exists();
		}

		/// <summary>
		/// Fill record fields with null values.
		/// </summary>
		/// <param name="query">Query.</param>
		/// <param name="dbRecord">dbRecord.</param>
		private void PrepareRecord(axMapSQLQuery query, axDBRecord dbRecord)
		{
			IEnumerator enumFields = query.GetEnumerator();
			while(enumFields.MoveNext())
			{
				axMapField mapField = (axMapField)enumFields.Current;
				dbRecord.Add(mapField);
			}
		}
        
		/// <summary>
		/// Find the key field of the table from the list of fields.
		/// </summary>
		/// <param name="query">Query.</param>
		/// <param name="expList">Exception list to record any exceptions found during run-time.</param>
		/// <param name="map">Map to check whether the key is mapped or not.</param>
		/// <returns></returns>
		private axMapField FindKey(axMapSQLQuery query, axExpList expList, axMap map)
		{
			// Find the destination key
			IEnumerator enumFields = query.GetEnumerator();
			while(enumFields.MoveNext())
			{
				axMapField mapField = (axMapField)enumFields.Current;

				// Only the first PrimaryKey field counts; any later ones are treated as ordinary
				// fields.
				if( mapField.FieldType == axFieldType.PrimaryKey )
				{
					// An unmapped key only raises a warning, and the field is still returned as
					// the key.
					if( !map.IsMappedFrom(mapField) )
						expList.AddWarning("Table: [" + query.Name + "] Field: [" + mapField.Name + "] set to FieldType=PrimaryKey but is not mapped.");

					return mapField;
				}
			}
			
			throw new axException("Table: [" + query.Name + "] at least one field in the map needs to be with property FieldType=PrimaryKey");
		}

		private string PrepareInsert(axMapSQLQuery query, axDBRecord dbRecord, axMapField mapKeyField)
		{
			int nFieldCount = 0;
			// Names that contain a space are wrapped in brackets; no other quoting is applied.
			string strTableName = query.Name.IndexOf(" ") > -1 ? 
				"[" + query.Name + "]" :
				query.Name;

			string strInsertQuery = "INSERT INTO " + strTableName + "("; 
			string strValues = "VALUES(";

			IEnumerator enumFields = query.GetEnumerator();
			while(enumFields.MoveNext()) //For each field 
			{
				//Add the field
				axMapField mapField = (axMapField)enumFields.Current;

				// The key is left out here and appended last, so the parameter order matches
				// WriteQuery, which also adds the key last.
				if( mapKeyField.Id == mapField.Id )
					continue;

				if( nFieldCount != 0 )
				{
					strInsertQuery += ",";
					strValues += ",";
				}
				
				if( mapField.Name.IndexOf(" ") > -1 )
					strInsertQuery += "[" + mapField.Name + "]";
				else
					strInsertQuery += mapField.Name;
				
				strValues += "?";
				nFieldCount++;
			}

			// With a key only, e.g. a table holding just Id, this gives INSERT INTO T(Id)
			// VALUES(?).
			if( nFieldCount != 0 )
			{
				strInsertQuery += ",";
				strValues += ",";
			}

			if( mapKeyField.Name.IndexOf(" ") > -1 )
				strInsertQuery += "[" + mapKeyField.Name + "]";
			else
				strInsertQuery += mapKeyField.Name;
			strValues += "?";
			
			return strInsertQuery + ") " + strValues + ")";
		}

		private string PrepareUpdate(axMapSQLQuery query, axDBRecord dbRecord, axMapField mapKeyField)
		{
			bool bStart = true;
			string strTableName = query.Name.IndexOf(" ") > -1 ? 
				"[" + query.Name + "]" :
				query.Name;

			string strUpdateQuery = "UPDATE " + strTableName + " SET ";
			string strWhere = " WHERE ";

			IEnumerator enumFields = query.GetEnumerator();
			while(enumFields.MoveNext()) //For each field 
			{
				//Add the field
				axMapField mapField = (axMapField)enumFields.Current;

				if( mapKeyField.Id == mapField.Id )
					continue;
                
				if( !bStart )
					strUpdateQuery += ", ";
				
				bStart = false;

				if( mapField.Name.IndexOf(" ") > -1 )
					strUpdateQuery += "[" + mapField.Name + "]= ? ";
				else
					strUpdateQuery += mapField.Name + "= ? ";
			}

			if( mapKeyField.Name.IndexOf(" ") > -1 )
				strWhere += "[" + mapKeyField.Name + "]= ? " + query.SQL;
			else
				strWhere += mapKeyField.Name + "= ? " + query.SQL;
			
			return strUpdateQuery + strWhere;
		}

		/// <summary>
		/// Look into IDF until the next item is not met.
		/// </summary>
		/// <param name="idfFrame">IDF FRame.</param>
		/// <param name="mapObj">Field Map.</param>
		/// <param name="nId">field id.</param>
		/// <param name="nNextProcSeq">Next ProcSeq acts as break point.</param>
		/// <returns>next value.</returns>
		private string LookAheadUntil( axIDFFrame idfFrame, axMapObject mapObj, int nId, long nNextProcSeq)
		{
			string strValue = "";
			axIDFItem idfItem = null;
			// Moves past every item of this field before the boundary and keeps the last value, so
			// with several matches the latest one wins.
			for(;;) 
			{
				idfItem = idfFrame.LookAhead(nId);
				if( idfItem != null && idfItem.ProcSeq < nNextProcSeq ) 
				{
					strValue = idfFrame.Next(mapObj, nId, false);
				} 
				else
					return strValue;
			}
		}

		/// <summary>
		/// Write Generated SQL Query to table using the previous record.
		/// </summary>
		/// <param name="query">Query.</param>
		/// <param name="dbRecord">Current record.</param>
		/// <param name="idfTable">IDF Table.</param>
		/// <param name="idfFrame">IDF Frame the records were gathered from.</param>
		/// <param name="outWriter">Output writer..</param>
		/// <param name="mapKeyField">The key field of the destination table.</param>
		public void WriteQuery(axMapSQLQuery query, axDBRecord dbRecord, axIDFTable idfTable, axIDFFrame idfFrame,
			axWriter outWriter, axMapField mapKeyField)
		{
			string strValue;
			IEnumerator enumFields = query.GetEnumerator();
			while(enumFields.MoveNext()) //For each field 
			{
				//Add the field
				axMapField mapField = (axMapField)enumFields.Current;

				// Do not write key to updates
				if( mapField.Id == mapKeyField.Id )
					continue;

				// Each pass gathers the next key and the items before it, so a field standing after
				// the key in the input record (its first item not before the key's) takes the newly
				// built record, while a field standing before it, like the key below, takes the
				// previous record.
				axIDFGroup idfGroup = (axIDFGroup)idfFrame.m_tabItemGroups[mapField.Id];
				bool bNewRecordExists = idfGroup != null && idfGroup[0].ProcSeq >= ((axIDFGroup)idfFrame.m_tabItemGroups[mapKeyField.Id])[0].ProcSeq;
				if( bNewRecordExists )
					strValue = dbRecord[mapField];
				else
					strValue = m_dbPrevRecord[mapField];

				outWriter.AddParameter(mapField, strValue);
				idfTable.AddForView(mapField.Id, strValue, 0, 0);   
			}

			// The key goes last, to match the final ? in both PrepareInsert and PrepareUpdate.
			strValue = m_dbPrevRecord[mapKeyField];
			outWriter.AddParameter(mapKeyField, strValue);
			idfTable.AddForView(mapKeyField.Id, strValue, 0, 0);   

			outWriter.Write();
		}


		private ArrayList GetDetailParamNames( ArrayList arrQueries)
		{
			ArrayList arrNames = new ArrayList();

			for( int nQuery =0; nQuery < arrQueries.Count; nQuery++ )
			{
				axMapSQLQuery queryDetailItem = (axMapSQLQuery)arrQueries[nQuery];
				arrNames.AddRange(queryDetailItem.GetParameterNames());
			}
			
			return arrNames;
		}

		private ArrayList GetDetailQueries( axMapDatabase dbRoot, string strMasterQuery)
		{
			ArrayList arrQueries = new ArrayList();

			for( int nQuery=0; nQuery < dbRoot.ItemsCount; nQuery++ )
			{
				axMapSQLQuery queryItem = (axMapSQLQuery)dbRoot[nQuery];
				if( queryItem.MasterQuery == strMasterQuery )
					arrQueries.Add(queryItem);	
			}
			
			return arrQueries;
		}

		/// <summary>
		/// Reads each query in arrQueries once for every parameter line of its master, then
		/// recurses into its detail queries. nProcSeq carries the highest sequence given out so
		/// far, and nLevel is the nesting depth, starting at 0 for master queries.
		/// </summary>
		private void ReadQueries( axOdbcReader odbcReader, axIDFTable idfTable, 
			axIDFFrame idfFrame, axMapDatabase dbRoot, ArrayList arrQueries, 
			axSQLQueryParams arrParams, ref long nProcSeq, ref int nLevel)
		{
			long nLocalProcSeq = 0;
			nLevel = nLevel + 1;
			for( int nQuery=0; nQuery < arrQueries.Count; nQuery++ )
			{
				axMapSQLQuery queryMasterItem = (axMapSQLQuery)arrQueries[nQuery];

				ArrayList arrParamNames = queryMasterItem.GetParameterNames();
				IEnumerator enumSQLQueryParams = arrParams.GetEnumerator();

				// init
				nLocalProcSeq = nProcSeq + 1;
				
				axSQLQueryParamsLine lineParams;
				// With no parameter lines the query runs once, for master queries; otherwise it
				// runs once per line and stops when the lines run out.
				for(;;)
				{
					odbcReader.Prepare(queryMasterItem.SQLIntern);
						
					if( enumSQLQueryParams.MoveNext() )
					{
						lineParams = (axSQLQueryParamsLine)enumSQLQueryParams.Current;
						// Rows of a detail query get numbers just after the master row that
						// supplied its parameters, placing them inside the gap left for that row.
						nLocalProcSeq = lineParams.ProcSeq+ 1;;
						for(int nParam =0; nParam < arrParamNames.Count; nParam++)
						{
							string strParamName = (string)arrParamNames[nParam];
							OdbcParameter odbcParam = lineParams.CreateOdbcParameter(strParamName);

							odbcReader.AddParameter(odbcParam);
						}
					
					}
					else
						if( arrParams.Count > 0 )
							break;

					ArrayList arrDetailBy = GetDetailQueries(dbRoot, queryMasterItem.Name);
					ArrayList arrDetailByParamNames = GetDetailParamNames(arrDetailBy);
						
					axSQLQueryParams arrNextParams = new axSQLQueryParams();
					bool bMasterHasNoRows = true;
					odbcReader.Read();
					int nCount = 0;
					for(; !odbcReader.IsEOF(); )
					{
						bMasterHasNoRows = false;

						nCount++;
						nLocalProcSeq= nLocalProcSeq + 1;
						axSQLQueryParamsLine nextLineParams = null;            
							
						IEnumerator enumFields = queryMasterItem.GetEnumerator();
						while( enumFields.MoveNext() )
						{ 
							axMapField mapField = (axMapField)enumFields.Current;
								
							string strValue = odbcReader.Retrieve(mapField);
							// A NULL column keeps its place in the row as an empty value, as an empty text
							// field does; detail parameters below still get the NULL.
							AddData(idfTable, idfFrame, mapField, strValue == null ? "" : strValue, nLocalProcSeq, 0);

							for(int nParam =0; nParam < arrDetailByParamNames.Count; nParam++)
							{
								string strParamName = (string)arrDetailByParamNames[nParam];
								// Only master columns whose names match a detail parameter are
								// kept, one line per row, keyed by that row's ProcSeq.
								if( strParamName == mapField.Name )
								{
									if( nextLineParams == null )
										nextLineParams = new axSQLQueryParamsLine(nLocalProcSeq);
									nextLineParams.Add(mapField, strValue);
								}
							}
								
						}

						if( nextLineParams != null )
							arrNextParams.Add(nextLineParams);

						// Simulate table with nested tables 
						if( arrDetailBy.Count > 0 )
						{
							// The gap left after a row that has details shrinks with depth, e.g.
							// 2000000 at level 0 and 10000 at level 1. A level deeper than 3
							// leaves no gap, and a level that outgrows its gap runs into the
							// numbers of the next sibling row.
							if( nLevel == 0 )
								nLocalProcSeq += 2000000;
							else
								if( nLevel == 1 )
								nLocalProcSeq += 10000;
							else
									if( nLevel == 2 )
								nLocalProcSeq += 50;
							else
										if( nLevel == 3 )
								nLocalProcSeq += 5;
						}

						nProcSeq = nLocalProcSeq;
						
					}
					// The next detail query of the same master row numbers its rows after these.
					if( arrParams.Count > 0 )
						((axSQLQueryParamsLine)enumSQLQueryParams.Current).ProcSeq = nLocalProcSeq;
					
                			
					// If master has no rows then no need to deal with details ones
					if( !bMasterHasNoRows )
					{
						ReadQueries( odbcReader, idfTable, 
							idfFrame, dbRoot, arrDetailBy, 
							arrNextParams, ref nProcSeq, ref nLevel);
					}

					// Only master queries stop here after a single run.
					if( arrParams.Count == 0 )
						break;
				}
			}
			nLevel = nLevel - 1;
		}

		/// <summary>
		/// Loop until idx->No more records are found in the result set.<br>
		/// </summary>
		/// <param name="inReader">Reader for the current input file.</param>
		/// <param name="idfTable">The IDF Table used in the this translation session.</param>
		public override void Read(axReader inReader, axIDFTable idfTable, axExpList expList)
		{
			axMapDatabase dbRoot = (axMapDatabase)m_mapRoot;
			axOdbcReader odbcReader = (axOdbcReader)inReader;

			axIDFFrame idfFrame = idfTable.CreateFrame(m_mapRoot);

			// Hash
			Hashtable htNames = new Hashtable();

			ArrayList arrMasterQueries = new ArrayList();
			for(int nQuery=0; nQuery < dbRoot.ItemsCount; nQuery++ )
			{
				axMapSQLQuery queryItem = (axMapSQLQuery)dbRoot[nQuery];
				// Hashtable.Add throws on a duplicate key, so two queries with the same name abort
				// the read.
				htNames.Add(queryItem.Name, queryItem);
			}

			for(int nQuery=0; nQuery < dbRoot.ItemsCount; nQuery++ )
			{
				axMapSQLQuery queryItem = (axMapSQLQuery)dbRoot[nQuery];
				if( queryItem.SQLType != axSQLType.Select)
					throw new axException("Table: " + queryItem.Name + 
                        ". SQLType=Select should be set on input side query.");

				if( queryItem.MasterQuery == null || queryItem.MasterQuery.Length == 0 )
					arrMasterQueries.Add(queryItem);	
				else
				{
					if( queryItem.MasterQuery == queryItem.Name )
						throw new axMapException("Query " + queryItem.Name + 
							" can not have same MasterQuery property as Name");

					// The query is not removed here; it is left out only because no master query
					// with that name reaches it.
					if( !htNames.ContainsKey(queryItem.MasterQuery) )
					{
						expList.AddWarning("Query name " + queryItem.MasterQuery + 
							" does not exists.Check MasterQuery property");
						expList.AddWarning("Query " + queryItem.Name + 
							" is excluded from execution"); 
					}
				}
			
			}

			long nMasterProcSeq = 1;
			// Starts at -1 because ReadQueries adds one on entry, giving level 0 for master
			// queries.
			int nLevel = -1;
			ReadQueries(odbcReader, idfTable, idfFrame, dbRoot, arrMasterQueries, 
				new axSQLQueryParams(), ref nMasterProcSeq, ref nLevel);

		}

		/// <summary>
		/// Informs the translation engine that the EOR has been reached.
		/// </summary>
		public override bool IsEOR()
		{
			return true;
		}
	}
}
