using System;
using System.IO;
using System.Text;
using System.Collections;

namespace axTrans.Core
{
	/// <summary> Class for managing variable=value text files. This is a subclass of
	/// the Hashtable class. It is an associative
	/// list with pairs consisting of variable names and their values.
	/// </summary>
	public class axIniFile : Hashtable
	{
		/// <summary> Creates an IniFile object without specifying a file to initially read
		/// in.
		/// </summary>
		public axIniFile()
		{
		}


		/// <summary> Creates a IniFile object and immediately reads in the contents
		/// of a specified file.
		/// </summary>
		/// <param name="strFileName">The relative or fully qualified path of the property
		/// file that is to be read in.
		/// </param>
		public axIniFile(System.String strFileName)
		{
			Read(strFileName);
		}


		/// <summary> Reads in the specified file. It is assumed that all lines in
		/// the specified file are of the form name=value. Lines without
		/// an '=' are ignored. Note
		/// that if any variable=value lines in the file appear more than once
		/// in the file, then a new Hashtable entry will be created for each
		/// occurance and then will overwrite one another when inserted into
		/// the table. Normally, there is no reason to include the same
		/// variable name multiple times in the file.
		/// </summary>
		public void Read(System.String strFileName)
		{
			// A missing file is created empty by OpenOrCreate.
			StreamReader sr = new StreamReader(new FileStream(strFileName, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Read, System.IO.FileShare.Read));
			sr.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			//Read in the next line from the file to be processed
			while (true) 
			{
				System.String strLine = sr.ReadLine();
				if (strLine == null)
					break;

				// The line is split at the first '=', so "a=b=c" gives key "a" and value "b=c".
				// The key is not trimmed. A key that repeats makes Hashtable.Add throw.
				int nIndex = strLine.IndexOf('=');
				if(nIndex>-1)
				{
					//Parse out the variable name (key)
					System.String strKey= strLine.Substring(0, (nIndex) - (0));
					//Parse out the variable value (element)
					System.String strVal= strLine.Substring(nIndex + 1);

					//Add value to the hashtable
					Add(strKey, strVal);
				}
			}
			sr.Close();
		}


		/// <summary> Writes out the current contents of the IniFile object to
		/// the file specified. Variables are output in random order.
		/// </summary>
		/// <param name="strFileName">The relative or fully qualified path of the file
		/// to be written to.  If the file does not exist, it will be created.
		/// </param>
		public void Write(System.String strFileName)
		{
			// Create truncates an existing file. ASCII encoding turns non-ASCII characters into
			// '?'.
			FileStream fs= new FileStream(strFileName, System.IO.FileMode.Create, System.IO.FileAccess.Write, System.IO.FileShare.None);
			StreamWriter pr= new StreamWriter(fs, Encoding.ASCII);
			System.String strLine;
			//Get the list of keys in Properties
			System.Collections.IDictionaryEnumerator enmKeys= this.GetEnumerator();
			//Write out each key-value pair in the list
			while (enmKeys.MoveNext()) 
			{
				// Lines come out in hashtable order, not file order.
				strLine = enmKeys.Key + "=" + enmKeys.Value;
				pr.WriteLine(strLine);
			}
			pr.Close();
		}
	}
}
