namespace axTrans.Map
{
	/// <summary>
	/// These values name where data comes from.
	/// </summary>
	public enum axSourceType
	{
		File,
		Queue,
		Odbc
	}
}
