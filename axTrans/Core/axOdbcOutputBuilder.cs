using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axOdbcOutputBuilder.
	/// </summary>
	public class axOdbcOutputBuilder : axOutputBuilder
	{
		/// <summary>
		/// Set only by Create, so Create must run before Open, Close or Commit.
		/// </summary>
		private axOdbcWriter m_odbcWriter;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="prInput"></param>
		/// <param name="prMap"></param>
		public axOdbcOutputBuilder(axInputParams prInput, axMap prMap) : base (prInput, prMap)
		{
		
		}

		/// <summary>
		/// Create an ODBC writer
		/// </summary>
		/// <param name="mapRoot"></param>
		/// <returns></returns>
		public override axWriter Create(axMapRoot mapRoot)
		{
			// Each call replaces the writer that Open, Close and Commit act on.
			m_odbcWriter = new axOdbcWriter(mapRoot);
			return m_odbcWriter;
		}

		/// <summary>
		/// Open the ODBC connection
		/// </summary>
		/// <param name="mapRoot"></param>
		public override void Open(axMapRoot mapRoot)
		{
			m_odbcWriter.Open(m_prInput,
				m_prMap);
		}

		/// <summary>
		/// Close the ODBC connection
		/// </summary>
		public override void Close()
		{
			// Closes the connection opened by the writer's Open; calling it before Open finds no
			// connection.
			m_odbcWriter.Close();
		}

		/// <summary>
		/// Commit the ODBC writer
		/// </summary>
		public override void Commit()
		{
			m_odbcWriter.Commit();
		}

	}
}
