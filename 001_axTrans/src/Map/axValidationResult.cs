namespace axTrans.Map
{
	/// <summary>
	/// None, Error or Warning from a validation.
	/// </summary>
	public enum axValidationResult
	{
		None,
		Error,
		Warning
	}
}
