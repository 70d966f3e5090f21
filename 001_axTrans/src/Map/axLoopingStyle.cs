namespace axTrans.Map
{
	/// <summary>
	/// These values name the looping styles.
	/// </summary>
	public enum axLoopingStyle
	{
		enSegmentTerminated,
		enDataTerminated,
		enDataSearch
	}
}
