using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Writer for ODBC targets. Open always reports success and Write does nothing.
	/// </summary>
	public class axOdbcWriter:axWriter
	{
		public axOdbcWriter(axMapRoot mapRoot):base(mapRoot)
		{
		}

		override public bool Open(axInputParams prInput,axMap map)
		{
			return true;
		}

		override public void Write()
		{
		}

		override public void Close()
		{
		}
		
	}
}
