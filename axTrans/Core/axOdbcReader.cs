using axTrans.Map;
using axTrans.Exceptions;
using System.Data.Odbc;

namespace axTrans.Core
{
	/// <summary>
	/// Reader for ODBC sources: the data path is the connection string; each prepared query is
	/// run by Read, and IsEOF moves to the next row, reporting true when none is left.
	/// </summary>
	public class axOdbcReader:axReader
	{
		private OdbcConnection m_odbcConnection = null;
		private OdbcCommand m_odbcCommand = null;
		private OdbcDataReader m_dataReader = null;

		public axOdbcReader(axMapRoot mapRoot):base(mapRoot)
		{
		}

		override public bool Open(axInputParams prInput,axMap map)
		{
			base.Open(prInput, map);
			// The connection is the only input unit: the builder's read loop gets it once, and
			// the next Open closes it and ends the loop.
			if (m_odbcConnection != null)
			{
				Close();
				return false;
			}
			try
			{
				string strDataPath = DetermineDataPath(prInput, map, m_mapRoot);

				prInput.CurrentInputFile = strDataPath;
				prInput.ReportItem.SetInputReport(map.FileName, m_mapRoot.Name, strDataPath);

				m_odbcConnection = new OdbcConnection(strDataPath);
				m_odbcConnection.Open();
			}
			catch (OdbcException oe)
			{
				axOdbcWriter.Rethrow(oe);
			}
			return true;
		}

		public override void Prepare(string strStatement)
		{
			CloseDataReader();
			m_odbcCommand = new OdbcCommand(strStatement, m_odbcConnection);
		}

		public void AddParameter(OdbcParameter odbcParameter)
		{
			m_odbcCommand.Parameters.Add(odbcParameter);
		}

		override public void Read()
		{
			try
			{
				m_dataReader = m_odbcCommand.ExecuteReader();
			}
			catch (OdbcException oe)
			{
				axOdbcWriter.Rethrow(oe);
			}
		}

		public override bool IsEOF()
		{
			return !m_dataReader.Read();
		}

		/// <summary>
		/// The value of the field's column in the current row; a database NULL gives null.
		/// </summary>
		public string Retrieve(axMapField mapField)
		{
			object objValue = m_dataReader[mapField.Name];
			if (objValue == null || objValue is System.DBNull)
				return null;
			return objValue.ToString();
		}

		/// <summary>
		/// A reader changes nothing, so there is nothing to commit.
		/// </summary>
		public override void Commit()
		{
		}

		private void CloseDataReader()
		{
			if (m_dataReader != null)
				m_dataReader.Close();
			m_dataReader = null;
		}

		override public void Close()
		{
			CloseDataReader();
			if (m_odbcConnection != null)
				m_odbcConnection.Close();
		}
	}
}
