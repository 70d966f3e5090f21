using System;
using axTrans.Exceptions;


namespace axTrans.Map
{
	/// <summary>
	/// Describes how to find a field in text: a start tag followed by one of two end tags, or a
	/// fixed length.
	/// </summary>
	public partial class axTextSearchable
	{
		public int FixenLen
		{
			get{return m_nFixedLen;}
			set{m_nFixedLen = value;}
		}
	}
}
