using System;
using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	public class axSequencer
	{
		public axSequencer()
		{
		}
		
		/// <summary>
		/// Returns the next number for the object's sequence key and stores it in the root's ini
		/// file. A key not yet present starts at "1".
		/// </summary>
		public static String GetNext(axMapRoot mapRoot,axMapObject mapObj)
		{
			if(mapRoot.IniFile==null || mapRoot.IniFile.Length==0)
				throw new axException("Ini file is not set for the root item");

			axIniFile iniFile = new axIniFile();
			try
			{
				iniFile.Read(mapRoot.IniFile);
			}
			catch(Exception)
			{
			}

			String strNext = "1";
			if(iniFile.ContainsKey(mapObj.Sequence))
			{
				String strValue = (String)iniFile[mapObj.Sequence];
				// A stored value that is not an integer makes Parse throw.
				int nValue = Int32.Parse(strValue);
				nValue ++;
				strNext = nValue.ToString();
				iniFile[mapObj.Sequence]=strNext;
			}
			else
			{
				iniFile.Add(mapObj.Sequence,strNext);
			}
			// Each call reads and rewrites the whole file.
			iniFile.Write(mapRoot.IniFile);
			return strNext;
		}
	}
}
