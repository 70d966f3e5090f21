using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Output builder for ODBC targets. Create returns null and Open and Close do nothing.
	/// </summary>
	public class axOdbcOutputBuilder:axOutputBuilder
	{

		public axOdbcOutputBuilder(axInputParams prInput,axMap prMap):base(prInput,prMap)
		{
		}

		override public axWriter Create(axMapRoot mapRoot)
		{
			return null;
		}

		override public void Open(axMapRoot mapRoot)
		{

		}

		override public void Close()
		{
			
		}
	}
}
