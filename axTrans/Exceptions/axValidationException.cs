/*
 * Builds the validation exception message from a two-argument format string.
 */
namespace axTrans.Exceptions
{
	public partial class axValidationException
	{
		public axValidationException(string strMsg, object arg0, object arg1)
			: base (string.Format(strMsg,arg0,arg1))
		{
		 }
	}
}
