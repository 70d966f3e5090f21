namespace axTrans.Map
{
	/// <summary>
	/// The explicit values mean one is absent, so casting one from an int can give a value with no
	/// name.
	/// </summary>
	public enum axSpecialInstruction
	{
		None = 0,
		FlatOutput = 2
	}
}
