/*
 * Names the condition kinds: equality on a whole value or on a numbered nested item, plus prefix,
 * pair and substring tests on nested items.
 */
namespace axTrans.Map
{
	/// <summary>
	/// None means no condition applies.
	/// </summary>
	public enum axConditionType
	{
		/// <summary>
		/// None is zero, so an unset field of this type reads as None.
		/// </summary>
		None,
		EqualsTo,
		FirstNestedItemEqualsTo,
		SecondNestedItemEqualsTo,
		// Stored as numbers.
		ThirdNestedItemEqualsTo, FourthNestedItemEqualsTo, FifthNestedItemEqualsTo, SixthNestedItemEqualsTo,
		SeventhNestedItemEqualsTo, EighthNestedItemEqualsTo, NinthNestedItemEqualsTo,
		FirstNestedItemStartsWith, FirstAndSecondNestedItemEqualsTo, FirstNestedItemContains,
		/// <summary>
		/// Tenth to twelfth follow the mixed tests, so a member's number does not match its nesting
		/// position.
		/// </summary>
		TenthNestedItemEqualsTo, EleventhNestedItemEqualsTo, TwelfthNestedItemEqualsTo
	}
}
