using System;

namespace axTrans.Exceptions
{
	/// <summary>
	/// Summary description for axMapException.
	/// </summary>
	public class axMapException : axException
	{
		/// <summary>
		/// Raised when the map definition is missing required settings.
		/// </summary>
		public axMapException(string strException)
			: base (strException)
		{
		}

		public axMapException(string strException, Exception exp)
			: base (strException,exp)
		{
		}
	}
}
