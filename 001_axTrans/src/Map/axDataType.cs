using System;

namespace axTrans.Map
{
	/// <summary>
	/// The first value, undefined, means no type is set.
	/// </summary>
	public enum axDataType
	{
		undefined,
		String,
		Integer,
		Number
	}
}
