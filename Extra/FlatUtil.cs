/*
 * Normalizes flat-file string fields with transforms sharing one signature: an id that no method
 * reads, the field data and a parameter string. The trimming methods strip leading and trailing
 * whitespace with regular expressions.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections;
using Extra;

namespace Extra
{
	/// <summary>Provides functions used in flat file integration.</summary>
	public class FlatUtil
	{
		private Hashtable m_tabGlobalValues = new Hashtable();

		public String TrimSpacesToNull(
			Int32 nId,
			String strData,
			String strParameters)
		{
			// Whitespace-only data trims to empty and returns null; null data passes through
			// unchanged.
			if(strData!=null && strData.Length>0)
			{
				String str_out = Regex.Replace(strData, @"^\s+", "");  // trim left
				str_out = Regex.Replace(str_out, @"\s+$", "");  // trim right
				// Non-empty trimmed data gets the parameter as a prefix: "  42 " with "X" gives
				// "X42".
				if(str_out!=null && str_out.Length>0 && strParameters!=null && strParameters.Length>0)
					str_out = strParameters + str_out;
				return (str_out.Length==0?null:str_out);
			}
			else if(strData!=null && strData.Length==0)
				return null;
			else
				return strData;
		}

		public String UseParameterIfNotNull(
			Int32 nId,
			String strData,
			String strParameters)
		{
			if(strData!=null && strData.Length>0)
			{
				String str_out = Regex.Replace(strData, @"^\s+", "");  // trim left
				str_out = Regex.Replace(str_out, @"\s+$", "");  // trim right
				// The data is only a test here: non-blank data returns the parameter, and anything
				// else returns null.
				if(str_out!=null && str_out.Length>0 && strParameters!=null && strParameters.Length>0)
					return strParameters;
			}
			return null;
		}

		public String UseParameterIfNull(
			Int32 nId,
			String strData,
			String strParameters)
		{
			// Empty data is kept; only null is replaced.
			if(strData==null)
				return strParameters;
			return strData;
		}

		public String UseParameterIfEmptyOrNull(
			Int32 nId,
			String strData,
			String strParameters)
		{
			if(strData==null || strData.Length==0)
				return strParameters;
			return strData;
		}

		public String TrimSpacesToNullNoDot(
			Int32 nId,
			String strData,
			String strParameters)
		{
			if(strData!=null && strData.Length>0)
			{
				String str_out = Regex.Replace(strData, @"^\s+", "");  // trim left
				str_out = Regex.Replace(str_out, @"\s+$", "");  // trim right
				// Dots are removed after trimming: " 1.2.3 " gives "123", and "." alone becomes
				// null.
				if(str_out!=null && str_out.Length>0)
					str_out = str_out.Replace(".","");
				return (str_out.Length==0?null:str_out);
			}
			else if(strData!=null && strData.Length==0)
				return null;
			else
				return strData;
		}
	}
}
