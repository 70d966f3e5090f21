using System;
using System.Collections;

using axTrans.Exceptions;

namespace axTrans.Map
{
	/// <summary>
	/// Inherited from Hashtable adding a few utility methods.
	/// </summary>
	public class axInputParams : Hashtable
	{
		/// <summary>
		/// Empty constructor.
		/// </summary>
		public axInputParams()
		{
		}

		/// <summary>
		/// Check if the parameter key exists.
		/// </summary>
		/// <param name="strKey">Parameter key</param>
		/// <returns>true - if parameter key exists</returns>
		public bool IsParam(String strKey)
		{
			// Null or empty keys report false instead of throwing.
			if(strKey!=null && strKey.Length>0)
				return ContainsKey(strKey);
			else
				return false;
		}

		/// <summary>
		/// Return data path.
		/// </summary>
		/// <param name="strKey">Data path key</param>
		/// <returns>Data path</returns>
		public String FindDataPath(String strKey)
		{
			// A missing key throws rather than returning null.
			if(ContainsKey(strKey))
				return (String)this[strKey];
			else
				throw new axException("Data path " + strKey + " not specified");
		}

		/// <summary>
		/// Key validator.
		/// </summary>
		/// <param name="strKey">parameter key</param>
		private void ValidateKey(String strKey)
		{
			if(strKey.Length==0)
				throw new axException("Mandatory parameter or property is not entered");
		}
	}
}
