using System;
using System.IO;
using System.Collections;

namespace axTrans.Core
{
	/// <summary>
	/// Class maintains ini properties and file read/write operations.
	/// </summary>
	public class axIniFile : Hashtable
	{
		#region public constructors

		/// <summary>
		/// Creates new instance of axIniFile class.
		/// </summary>
		public axIniFile()
		{
		}
		/// <summary>
		/// Creates new instance of axIniFile class and reads specified file.
		/// </summary>
		/// <param name="strFileName">File name to read from.</param>
		public axIniFile(string strFileName)
		{
			Read(strFileName);
		}
		#endregion
		#region public methods

		/// <summary>
		/// Reads properties from specified file.
		/// </summary>
		/// <param name="strFileName">File name to read.</param>
		public void Read(string strFileName)
		{
			using (StreamReader sr = new StreamReader(new FileStream(strFileName, FileMode.OpenOrCreate, FileAccess.Read, FileShare.Read)))
			{
				sr.BaseStream.Seek(0, SeekOrigin.Begin);
				while(true)
				{
					string strLine = sr.ReadLine();
					if (strLine == null)
						break;
					int nSep = strLine.IndexOf('=');
					if( nSep > -1 )
					{
						string strKey = strLine.Substring(0, nSep);
						string strVal = strLine.Substring(nSep + 1);
						this.Add(strKey, strVal);
					}
				}
				sr.Close();
			}
		}

		/// <summary>
		/// Writes properties to specified file.
		/// </summary>
		/// <param name="strFileName">Flie name to write to.</param>
		public void Write(string strFileName)
		{
			using (FileStream fs = new FileStream(strFileName, FileMode.Create, FileAccess.Write, FileShare.None))
			{
				using (StreamWriter sw = new StreamWriter(fs, System.Text.Encoding.ASCII))
				{
					IDictionaryEnumerator ide = this.GetEnumerator();
					while (ide.MoveNext())
					{
						string line = ide.Key + "=" + ide.Value;
						sw.WriteLine(line);
					}
					sw.Close();
				}
			}
		}
		#endregion
	}
}
