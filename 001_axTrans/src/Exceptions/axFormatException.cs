using System;

namespace axTrans.Exceptions
{
	/// <summary>
	/// Summary description for axFormatException.
	/// </summary>
	public class axFormatException : axException
	{
		/// <summary>
		/// Exception type for formatting errors.
		/// </summary>
		public axFormatException(string strException)
			: base (strException)
		{
		}

		public axFormatException(string strException, Exception exp)
			: base (strException,exp)
		{
		}
	}
}
