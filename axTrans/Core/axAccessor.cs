using System;
using axTrans.Map;

namespace axTrans.Core
{
	public enum axAccessProtocol { File, Http, Ftp, Buffer, Synchronic }

	/// <summary>
	/// base class for all accessors
	/// </summary>
	public abstract class axAccessor : IDisposable
	{
		#region Data

		/// <summary>
		/// root of xml tree
		/// </summary>
		protected axMapRoot m_mapRoot;

		/// <summary>
		/// determines correct constant for the data path
		/// </summary>
		private static readonly string m_ccInput = "%Input%";
		
		/// <summary>
		/// determines correct constant for the data path
		/// </summary>
		private static readonly string m_ccInputFileName = "%InputFileName%";
		
		/// <summary>
		/// determines correct constant for the data path
		/// </summary>
		private static readonly string m_ccCount = "%Count%";
		
		/// <summary>
		/// determines correct constant for the data path
		/// </summary>
		private static readonly string m_ccSystemDate = "%SystemDate%";
		
		/// <summary>
		/// determines correct constant for the data path
		/// </summary>
		private static readonly string m_ccSystemDateTime = "%SystemDateTime%";
		
		/// <summary>
		/// determines correct constant for the data path
		/// </summary>
		private static readonly string m_ccId = "%#";

		/// <summary>
		/// dispose flag
		/// </summary>
		private bool m_disposed = false;

		/// <summary>
		/// protocol
		/// </summary>
		protected axAccessProtocol m_enProtocol = axAccessProtocol.File;

		#endregion

		#region Constructor

		public axAccessor(axMapRoot mapRoot) {m_mapRoot=mapRoot;}

		#endregion

		#region Property

		/// <summary>
		/// gets/sets transfer protocol
		/// </summary>
		public axAccessProtocol Protocol
		{
			get{return m_enProtocol;}
			set{m_enProtocol = value;}
		}
		
		#endregion

		#region helper methods

		/// <summary>
		/// Replace special constants in data path
		/// </summary>
		/// <param name="prInput">matches constants with values</param>
		/// <param name="map">used to get input path</param>
		/// <returns>path to data</returns>
		protected string DetermineDataPath(axInputParams prInput, axMap map, axMapRoot mapRoot)
		{
			// A buffer on the side matching the root type overrides any DataPath. No macros are
			// expanded and the file count is not advanced.
			if((prInput.InputBuffer!=null && mapRoot.RootType==axRootType.Input) || (prInput.OutputBuffer!=null && mapRoot.RootType==axRootType.Output)) {
				m_enProtocol=axAccessProtocol.Buffer;
				return "Buffer";
			}
            
			string strDataPath = GetDataPath(prInput, map, mapRoot);
			bool bFileUsed=false;
			// The three input-file macros share one flag, so the count is incremented once per
			// call however many of them appear.
			int nIndex = strDataPath.IndexOf(m_ccInput);
			if(nIndex>=0) {
				strDataPath = strDataPath.Replace(m_ccInput, prInput.getFilePath());
				bFileUsed=true;
			}
			nIndex = strDataPath.IndexOf(m_ccInputFileName);
			if(nIndex>=0) {
				strDataPath = strDataPath.Replace(m_ccInputFileName, prInput.getFileNameOnly());
				bFileUsed=true;
			}
			nIndex=strDataPath.IndexOf(m_ccCount);
			if(nIndex>=0) {
				strDataPath = strDataPath.Replace(m_ccCount, prInput.getFileCount());
				bFileUsed=true;
			}
			if(bFileUsed)
				prInput.IncrementFileCount();	// inc file count so next file gets used in batch mode

			nIndex=strDataPath.IndexOf(m_ccSystemDate);
			if(nIndex>=0) {
				strDataPath = strDataPath.Replace(m_ccSystemDate, axDateTimeHelper.CurrentLongDate());
			}
			nIndex=strDataPath.IndexOf(m_ccSystemDateTime);
			if(nIndex>=0) {
				strDataPath = strDataPath.Replace(m_ccSystemDateTime, axDateTimeHelper.CurrentDateTime());
			}

			// Macros of the form %#<n>% are filled from the IDF table by sequence number.
			nIndex=strDataPath.IndexOf(m_ccId);
			if(nIndex>=0) {
				strDataPath = ReplaceData(strDataPath, prInput.IDFTable);
			}

			// determine the protocol
			if(strDataPath.Length>5) {
				string strTop5Chars = strDataPath.Substring(0,5);
				if(strTop5Chars.ToLower()=="http:" || strTop5Chars.ToLower()=="https")
					m_enProtocol = axAccessProtocol.Http;
				else if(strTop5Chars.ToLower()=="ftp:/") 
					m_enProtocol = axAccessProtocol.Ftp;
			}

			return strDataPath;
		}

		/// <summary>
		/// Replaces every %#&lt;n&gt;% with idfTable.GetData(n). A non-integer n throws
		/// axDataPathException. When GetData returns null, that macro is left in place and scanning
		/// resumes after its "%#".
		/// </summary>
		public string ReplaceData(string strDataPath, axIDFTable idfTable)
		{
			int nIndex=0;
			int lastPos=0;
			while((nIndex=strDataPath.IndexOf(m_ccId,lastPos))>-1)
			{
				nIndex += 2;
				int nEnd = strDataPath.IndexOf("%",nIndex);
				if(nEnd<0)
					throw new axTrans.Exceptions.axDataPathException("Invalid macro value in the DataPath property",0);
				string id = strDataPath.Substring(nIndex, nEnd-nIndex);
				int nSeq=0;
				try
				{
					nSeq = int.Parse(id);
				}
				catch(Exception)
				{
					throw new axTrans.Exceptions.axDataPathException("Invalid macro value in the DataPath property",0);
				}
				string data=idfTable.GetData(nSeq);
				if(data!=null)
				{
					// Resume the scan just past the inserted text. For "a%#3%b" with data "XY",
					// nIndex is 3, lastPos becomes 3 and the path becomes "aXYb", so the scan
					// restarts at 'b'.
					lastPos = nIndex + data.Length - 2;
					// Replace changes every occurrence of this macro at once, not only the one
					// found.
					strDataPath = strDataPath.Replace(m_ccId + id + "%",data);
				}
				else
					lastPos = nIndex;
			}
			return strDataPath;
		}


		/// <summary>
		/// Find Actual data path for input file
		/// </summary>
		/// <param name="prInput"></param>
		/// <param name="map"></param>
		/// <returns>path to file</returns>
		protected string GetDataPath(axInputParams prInput, axMap map, axMapRoot mapRoot)
		{
			// DataPath must be set even when an "Input" or "Output" parameter supplies the path.
			// Lookup order is that parameter, then a prInput parameter named by DataPath, then a
			// map parameter with that name, then DataPath itself.
			if(mapRoot.DataPath==null || mapRoot.DataPath.Length==0)
				throw new axTrans.Exceptions.axDataPathException("Data path not entered. Check DataPath property",0);

			string strParam = (mapRoot.RootType==axRootType.Input) ? "Input" : "Output";
			if(prInput.IsParam(strParam))
				return prInput.FindDataPath(strParam);
			else if(prInput.IsParam(mapRoot.DataPath)) 
				return prInput.FindDataPath(mapRoot.DataPath);
			else if(map.InputParams.IsParam(mapRoot.DataPath))
				return map.InputParams.FindDataPath(mapRoot.DataPath);				
			else
				return mapRoot.DataPath;
		}

		#endregion

		#region methods

		public virtual bool Open(axInputParams prInput, axMap map) 
		{
			// Clearing the flag lets a later Dispose call Close again after a reopen.
			m_disposed = false;
			return true;
		}
		public virtual void Reopen() {m_disposed = false;}
		public virtual bool Exists() {return false;}
		public abstract void Prepare(string strStatement);
		public abstract void Close();
		public abstract void Commit();
		#endregion
		
		#region dispose
		/// <summary>
		/// Implement IDisposable.
		/// Do not make this method virtual.
		/// A derived class should not be able to override this method.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
		
			// This object will be cleaned up by the Dispose method.
			// Therefore, you should call GC.SupressFinalize to
			// take this object off the finalization queue
			// and prevent finalization code for this object
			// from executing a second time.
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Dispose(bool disposing) executes in two distinct scenarios.
		/// If disposing equals true, the method has been called directly
		/// or indirectly by a user's code. Managed and unmanaged resources
		/// can be disposed.
		/// If disposing equals false, the method has been called by the 
		/// runtime from inside the finalizer and you should not reference 
		/// other objects. Only unmanaged resources can be disposed.
		/// </summary>
		private void Dispose(bool disposing)
		{
			// Check to see if Dispose has already been called.
			if(!m_disposed){
				// Close runs at most once until Open or Reopen clears the flag.
				Close();
			}
			m_disposed = true;
		}
		
		#endregion
	}
}
