/*
 * Writes mapped records to an ODBC data source over one connection, with a new command for each
 * record. Open resolves the data path, records it on the input and its report, then uses it as the
 * connection string. Prepare, AddParameter and Write or Exists all use the command that Reopen
 * creates, so Reopen must run first for each record. Every OdbcException is turned into an
 * axDBException by Rethrow.
 */
using System;
using axTrans.Map;
using axTrans.Exceptions;
using System.Data.Odbc;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for OdbcWriter.
	/// </summary>
	public class axOdbcWriter : axWriter
	{
		//ODBC connection
		private OdbcConnection m_odbcConnection = null;

		//ODBC command
		private OdbcCommand m_odbcCommand = null;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="mapRoot"></param>
		public axOdbcWriter(axMapRoot mapRoot) : base (mapRoot)
		{
		}
	
		/// <summary>
		/// Puts every ODBC error entry into one message, with its index, message, native code,
		/// source and SQLState on separate lines. It always throws.
		/// </summary>
		public static void Rethrow(OdbcException exp)
		{
			string strError = "";
			for (int ii=0; ii<exp.Errors.Count; ii++)
			{
				strError = strError + "Index #" + ii + "\n" +
					"Message: " + exp.Errors[ii].Message + "\n" +
					"Native: " + exp.Errors[ii].NativeError.ToString() + "\n" +
					"Source: " + exp.Errors[ii].Source + "\n" +
					"SQL: " + exp.Errors[ii].SQLState + "\n";
			}
			throw new axDBException(strError);
		}

		/// <summary>
		/// Open the ODBC connection
		/// </summary>
		/// <param name="prInput"></param>
		/// <param name="map"></param>
		/// <returns></returns>
		public override bool Open(axInputParams prInput, axMap map)
		{
			base.Open(prInput, map);
			
			try
			{
				string strDataPath = DetermineDataPath(prInput, map, m_mapRoot);

				prInput.CurrentOutputFile = strDataPath;
				prInput.ReportItem.SetOutputReport(map.FileName,
					m_mapRoot.Name, strDataPath);

				// The data path is passed unchanged as the ODBC connection string.
				m_odbcConnection = new OdbcConnection(strDataPath);
				
				m_odbcConnection.Open();
			}
			catch (OdbcException oe)
			{
				Rethrow(oe);
			}

			return true;
		}

		public override void Reopen()
		{
			base.Reopen();

			m_odbcCommand = new OdbcCommand();
		}

		public override void Write()
		{
			try
			{
				m_odbcCommand.ExecuteNonQuery();

				m_odbcCommand.Parameters.Clear();
				// The command is disposed after each write, so Reopen must run before the next
				// record.
				m_odbcCommand.Dispose();
			}
			catch (OdbcException oe)
			{
				Rethrow(oe);
			}
		}

		public override void Close()
		{
			// Does nothing if Open never created a connection.
			if (m_odbcConnection != null)
				m_odbcConnection.Close();
		}

		public override void Prepare(string strStatement)
		{
			try
			{
				m_odbcCommand.Connection = m_odbcConnection;
				m_odbcCommand.CommandText = strStatement;
				m_odbcCommand.Prepare();
			}
			catch (OdbcException oe)
			{
				Rethrow(oe);
			}
		}


		public override void AddParameter(axMapObject mapObject, string strData)
		{
			try
			{
				axMapField mapField = (axMapField)mapObject;

				// A null value becomes DBNull. An empty string becomes DBNull for non-String
				// fields but stays an empty string for String fields.
				if (strData == null || (strData.Length == 0 && mapField.DataType != axDataType.String))
					m_odbcCommand.Parameters.Add(mapField.Name,
						mapField.OdbcDataType,
						mapField.Size).Value = System.DBNull.Value;
				else
					m_odbcCommand.Parameters.Add(mapField.Name,
						mapField.OdbcDataType,
						mapField.Size).Value = strData;
			}
			catch (OdbcException oe)
			{
				Rethrow(oe);
			}
		}
	
		public override bool Exists()
		{
			try
			{
				// Only the first row is read, so the result is true when the query returns at
				// least one row.
				OdbcDataReader dataReader = m_odbcCommand.ExecuteReader();
				bool bResult = dataReader.Read();
				dataReader.Close();
				dataReader = null;
				m_odbcCommand.Dispose();
				// After this, Reopen is needed before the writer runs another statement.
				m_odbcCommand = null;
				return bResult;
			}
			catch (OdbcException oe)
			{
				Rethrow(oe);
			}
			return false;
		}

		/// <summary>
		/// Commit changes so far
		/// </summary>
		public override void Commit()
		{
		}

	}
}
