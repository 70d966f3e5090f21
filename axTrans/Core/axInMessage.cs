namespace axTrans.Core
{
	/// <summary>
	/// Incoming document being transformed.
	/// </summary>
	public partial class axInMessage : axMessage
	{
		public axInMessage() : base() 
		{}
	}
}
