namespace axTrans.Map
{
	/// <summary>
	/// None means no validation is applied.
	/// </summary>
	public enum axValidationType
	{
		None,
		MustEqualTo,
		SchemaFile
	}
}
