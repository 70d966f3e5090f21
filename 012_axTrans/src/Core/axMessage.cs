namespace axTrans.Core
{
	/// <summary>
	/// Common message.
	/// </summary>
	public class axMessage
	{
		public axMessage()
		{}
	}
}
