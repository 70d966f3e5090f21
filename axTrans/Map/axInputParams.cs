using System;
using System.Collections;
using System.Text;
using axTrans.Core;
using bradato.epreport;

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
		/// Run state shared by the readers, writers and translators of one run. A non-null
		/// InputBuffer/OutputBuffer replaces the data path of the input/output roots.
		/// </summary>
		public axRuntimeMode RuntimeMode = axRuntimeMode.Batch;
		public StringBuilder InputBuffer = null;
		public StringBuilder OutputBuffer = null;
		public string[] FileList = null;
		public string CurrentInputFile = null;
		public string CurrentOutputFile = null;
		public viReportItem ReportItem = new viReportItem();
		public axIDFTable IDFTable = null;
		private int m_nFileCount = 0;

		/// <summary>
		/// Input file for the %Input% macro: the FileList entry of the current file count (outputs
		/// take the inputs in turn), or the current input when there is no such entry.
		/// </summary>
		public string getFilePath()
		{
			if(FileList!=null && m_nFileCount<FileList.Length)
				return FileList[m_nFileCount];
			return CurrentInputFile;
		}

		/// <summary>
		/// getFilePath without its folder, for the %InputFileName% macro.
		/// </summary>
		public string getFileNameOnly()
		{
			string strPath = getFilePath();
			return strPath==null ? null : strPath.Substring(strPath.LastIndexOfAny(new char[]{'\\','/'})+1);
		}

		/// <summary>
		/// Number of files used so far, for the %Count% macro.
		/// </summary>
		public string getFileCount()
		{
			return m_nFileCount.ToString();
		}

		public void IncrementFileCount()
		{
			m_nFileCount++;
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
