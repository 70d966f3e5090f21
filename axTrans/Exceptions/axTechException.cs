using System;

namespace axTrans.Exceptions
{
	/// <summary>
	/// This utility class is called when a critical exception
	/// cannot be short-circuted, for example, a Map has
	/// been corrupted.
	/// </summary>
	public class axTechException : Exception
	{
		/// <summary>
		/// Every message begins with the same fixed text, and the module name is appended at the
		/// end.
		/// </summary>
		public axTechException(string strModule) : base("Critical error please contact technical support. Module: " + strModule)
		{
		}
	}

}
