using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Input builder for ODBC sources. Only Create does anything; Open always returns false.
	/// </summary>
	public class axOdbcInputBuilder:axInputBuilder
	{
		axOdbcReader m_sqlReader=null;
		
		public axOdbcInputBuilder(axInputParams prInput,axMap prMap):base(prInput,prMap)
		{
		}

		override public axReader Create(axMapRoot mapRoot)
		{
			// The reader is kept in a field as well as returned.
			m_sqlReader = new axOdbcReader(mapRoot);
			return m_sqlReader;
		}

		override public bool Open(axMapRoot mapRoot)
		{
			return false;
		}

		override public void Close()
		{
			
		}
	}
}
