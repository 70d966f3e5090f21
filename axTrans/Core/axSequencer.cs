using System;

using axTrans.Map;
using axTrans.Exceptions;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for Sequencer.
	/// </summary>
	public class axSequencer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public axSequencer()
		{
		}

		/// <summary>
		/// Get the next sequence number from the
		/// root object
		/// </summary>
		/// <param name="mapRoot"></param>
		/// <param name="mapObj"></param>
		/// <returns></returns>
		public static string GetNext(axMapRoot mapRoot, axMapObject mapObj)
		{
			// The counter is kept in the root's ini file, so a root without one cannot number.
			if (mapRoot.IniFile == null || mapRoot.IniFile.Length == 0)
			{
				throw new axException("Ini file is not set for the root item");
			}

			string strKeyName = mapObj.GetSequence();

			axIniFile iniFile = new axIniFile();
			try
			{
				// A missing file is created empty, so the sequence starts at 1; an unreadable one
				// stops the run before the file is written.
				iniFile.Read(mapRoot.IniFile);
			}
			catch (Exception e)
			{
				throw new axException("Unable to read ini file " + mapRoot.IniFile, e);
			}

			string strRetVal="1";
			if (iniFile.ContainsKey(strKeyName))
			{
				string strSequence = (string)iniFile[strKeyName];
				// A value that is not a number throws here; above Int32.MaxValue it throws too.
				int nSequence = Int32.Parse(strSequence);
				nSequence++;
				strRetVal = nSequence.ToString();
				// For example a stored "41" becomes "42", which is saved and returned.
				iniFile[strKeyName] = strRetVal;
			}
			else
				iniFile.Add(strKeyName, strRetVal);
			// Reads and writes happen without a lock, so two runs at once can give the same
			// number.
			iniFile.Write(mapRoot.IniFile);

			return strRetVal;
		}
	}
}
