using axTrans.Map;
using axTrans.Exceptions;
using axTrans;

namespace axTrans.Core
{
	/// <summary>
	/// An outgoing message. It adds nothing to axMessage.
	/// </summary>
	public partial class axOutMessage
	{
	}
}
