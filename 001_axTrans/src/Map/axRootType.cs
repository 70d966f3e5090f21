namespace axTrans.Map
{
	/// <summary>
	/// Translator jobs run Input roots in RunInput and Output roots in RunOutput.
	/// </summary>
	public enum axRootType
	{
		Input,
		Output
	}
}
