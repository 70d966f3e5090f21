namespace axTrans.Map
{
	/// <summary>
	/// None means no condition applies.
	/// </summary>
	public enum axConditionType
	{
		None,
		EqualsTo,
		FirstNestedItemEqualsTo,
		SecondNestedItemEqualsTo
	}
}
