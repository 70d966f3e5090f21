using System;

namespace axTrans.Exceptions
{
	/// <summary>
	/// Summary description for axLicensceException.
	/// </summary>
	public class axLicenseException : axException
	{
		/// <summary>
		/// Exception type for license errors.
		/// </summary>
		public axLicenseException(string strException) : base(strException)
		{}

		public axLicenseException(string strException, Exception exp) : base (strException,exp)
		{}
	}
}
