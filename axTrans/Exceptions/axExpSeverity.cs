/*
 * Two severity levels, one for errors and one for warnings.
 */
namespace axTrans.Exceptions
{
	public enum axExpSeverity
	{
		enError,
		enWarning
	}	
}
