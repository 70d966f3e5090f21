namespace axTrans.Core
{
	/// <summary>
	/// In message abstraction.
	/// </summary>
	public class axInMessage : axMessage
	{
		public axInMessage() : base() 
		{}
	}
}
