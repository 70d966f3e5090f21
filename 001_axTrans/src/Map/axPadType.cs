namespace axTrans.Map
{
	/// <summary>
	/// Left or right padding.
	/// </summary>
	public enum axPadType
	{
		Left,
		Right
	}
}
