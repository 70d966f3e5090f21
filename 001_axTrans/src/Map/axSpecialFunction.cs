namespace axTrans.Map
{
	/// <summary>
	/// None means no special function is applied.
	/// </summary>
	public enum axSpecialFunction
	{
		None,
		ProduceSECount,
		ProduceSegmentCount,
		DataTypeConversion
	}
}
