using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Input builder for ODBC sources: Create makes the reader, Open opens it on the connection.
	/// </summary>
	public partial class axOdbcInputBuilder : axInputBuilder
	{
	
		/// <summary>
		/// Set only by Create, so Create must run before Open or Commit or these calls find no
		/// reader.
		/// </summary>
		private axOdbcReader m_odbcReader;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="prInput"></param>
		/// <param name="prMap"></param>
		public axOdbcInputBuilder(axInputParams prInput, axMap prMap) : base (prInput, prMap)
		{
		
		}

		/// <summary>
		/// Create an ODBC reader
		/// </summary>
		/// <param name="mapRoot"></param>
		/// <returns></returns>
		public override axReader Create(axMapRoot mapRoot)
		{
			// Each call replaces the reader this builder opens and commits; the one returned is
			// the one used later.
			m_odbcReader = new axOdbcReader(mapRoot);
			return m_odbcReader;
		}

		/// <summary>
		/// Open the ODBC reader
		/// </summary>
		/// <param name="mapRoot"></param>
		public override bool Open(axMapRoot mapRoot)
		{
			return m_odbcReader.Open(m_prInput,
				m_prMap);
		}

		/// <summary>
		/// Nothing is released here; the reader stays with whoever holds it.
		/// </summary>
		public override void Close()
		{
		}

		/// <summary>
		/// Commit the ODBC reader
		/// </summary>
		public override void Commit()
		{
			m_odbcReader.Commit();
		}
	}
}
