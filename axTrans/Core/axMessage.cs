namespace axTrans.Core
{
	/// <summary> This is a class for handling the document being transformed.</summary>
	public partial class axMessage
	{
		/// <summary> Constructor</summary>
		public axMessage()
		{
		}
	}
}
