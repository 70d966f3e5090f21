/*
 * Builds up text in one per-instance string across calls; each method shares one signature and
 * appends, prepends or clears that buffer. AppendtoStart returns the finished text and empties the
 * buffer.
 */
using System;

namespace Extra
{
	public class Append
	{
		public string AppendText(int nId, string strData, string strParameters)
		{
			if (null != strData) _full += strData;
			return _full;
		}
		public string ResetText(int nId, string strData, string strParameters)
		{
			_full = "";
			return strData;
		}
		public string AppendWithParamtoEnd(int nId, string strData, string strParameters)
		{
			// Without strData, only strParameters is appended; a null adds nothing.
			if (null != strData && null != strParameters)
				_full = _full + strParameters + strData;
			else
				_full += strParameters;

			return null;
		}
		public string AppendWithParamtoStart(int nId, string strData, string strParameters)
		{
			if (null != strData && null != strParameters)
				_full = strData + strParameters + _full;
			return _full;
		}

		public string AppendtoStart(int nId, string strData, string strParameters)
		{
			if (null != strData)
				_full = strData + _full;
			// Trailing copies of strParameters' first character are removed: "ab;;" with ";" gives
			// "ab".
			string r = _full.TrimEnd(strParameters[0]);
			_full = "";
			return r;
		}
		private string _full = "";
	}
}
