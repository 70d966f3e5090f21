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
		SecondNestedItemEqualsTo,
		// Added after the first four in the order 012's translator tests them; stored as numbers.
		ThirdNestedItemEqualsTo, FourthNestedItemEqualsTo, FifthNestedItemEqualsTo, SixthNestedItemEqualsTo,
		SeventhNestedItemEqualsTo, EighthNestedItemEqualsTo, NinthNestedItemEqualsTo,
		FirstNestedItemStartsWith, FirstAndSecondNestedItemEqualsTo, FirstNestedItemContains,
		TenthNestedItemEqualsTo, EleventhNestedItemEqualsTo, TwelfthNestedItemEqualsTo
	}
}
