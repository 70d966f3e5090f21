using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axOutMessage.
	/// </summary>
	public class axOutMessage : axMessage
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public axOutMessage()
		{
		}
	}
}
