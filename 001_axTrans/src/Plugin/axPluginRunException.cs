using System;
using axTrans.Exceptions;

namespace axTrans.Plugin
{
	/// <summary>
	/// Thrown when a plug-in cannot be loaded, found or invoked, or returns something other than a
	/// string.
	/// </summary>
	public class axPluginRunException:axException
	{
		public axPluginRunException(String str):base(str)
		{
		}
	}
}
