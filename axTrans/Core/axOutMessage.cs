using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// An outgoing message. It adds nothing to axMessage.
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
