namespace axTrans.Core
{
	/// <summary>
	/// In message abstraction.
	/// </summary>
	public partial class axInMessage : axMessage
	{
		public axInMessage() : base() 
		{}
	}
}
