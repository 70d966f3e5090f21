using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Input builder for ODBC sources. Only Create does anything; Open always returns false.
	/// </summary>
	public partial class axOdbcInputBuilder
	{
		axOdbcReader m_sqlReader=null;
	}
}
