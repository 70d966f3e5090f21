using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axOutMessage.
	/// </summary>
	public partial class axOutMessage : axMessage
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public axOutMessage()
		{
		}
	}
}
