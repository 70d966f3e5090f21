namespace axTrans.Map
{
	/// <summary>
	/// These values name the supported message formats.
	/// </summary>
	public enum axTransType
	{
		Txt,
		Xml,
		X12,
		Edifact
	}
}
