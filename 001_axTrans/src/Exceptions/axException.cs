using System;

namespace axTrans.Exceptions
{
	/// <summary>
	/// Summary description for axException.
	/// </summary>	
	public class axException : Exception
	{
	
		public axException(string strException):base(strException)			
		{			
		}
		/// <summary>
		/// Keeps the underlying exception as the inner exception.
		/// </summary>
		public axException(string strException,Exception exp):base(strException,exp)			
		{
					
		}

	}

}
