using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Input builder for ODBC sources: Create makes the reader, Open opens it on the connection.
	/// </summary>
	public partial class axOdbcInputBuilder
	{
		axOdbcReader m_sqlReader=null;
	}
}
