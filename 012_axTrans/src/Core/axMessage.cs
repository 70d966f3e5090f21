namespace axTrans.Core
{
	/// <summary>
	/// Common message.
	/// </summary>
	public partial class axMessage
	{
	}
}
