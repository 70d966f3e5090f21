namespace axTrans.Core
{
	/// <summary>
	/// Holds a formula together with its parameter.
	/// </summary>
	public partial class axFormula
	{
    }
}
