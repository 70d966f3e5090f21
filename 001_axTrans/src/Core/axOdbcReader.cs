using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Reader for ODBC sources. Open always reports failure and Read does nothing.
	/// </summary>
	public class axOdbcReader:axReader
	{
		public axOdbcReader(axMapRoot mapRoot):base(mapRoot)
		{
		}

		override public bool Open(axInputParams prInput,axMap map)
		{
			return false;
		}

		override public void Read()
		{
			
		}

		override public void Close()
		{
		
		}
	}
}
