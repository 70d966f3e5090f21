/*
 * Provides string transforms that share one signature (id, data, parameters) and each return a
 * string, so a caller can apply them to field values in turn. An instance keeps state across
 * calls: the last non-empty value per id, a table of named variables, running decimal and integer
 * sums, and the last sequence number produced. UsePreviousIfNull and SetVariable write named
 * variables, the GetVariable methods read or extend them, and ResetVariables clears them along
 * with the per-id values. GenerateSequenceIfEquals keeps a counter in a key=value file through
 * axIniFile, a Hashtable that reads and writes such files.
 */
using System;
using System.Collections;
using System.Text.RegularExpressions;

namespace Extra
{
	public class FormatUtil
	{
		/// <summary>
		/// Last non-empty value seen for each id, read by UsePreviousIfNull.
		/// </summary>
		private Hashtable m_tabPrevValues = new Hashtable();
		/// <summary>
		/// Named variables keyed by the parameter string.
		/// </summary>
		private Hashtable m_tabGlobalValues = new Hashtable();
		/// <summary>
		/// Last sequence value produced, returned again when GenerateSequenceIfEquals gets data
		/// that does not match.
		/// </summary>
		private string m_strSeqOutput = "1";
		private double m_dSum = 0;
		private int m_nSum = 0;
		public FormatUtil()
		{
		}
		//1
		public string UsePreviousIfNull(int nId, string strData, string strParameters)
		{
			// A non-empty value with a non-empty parameter is also stored as the named variable of
			// that name, so GetVariable can read it later.
			if((strParameters != null && strParameters.Length > 0) && (strData != null && strData.Length > 0))
			{
				if(m_tabGlobalValues.ContainsKey(strParameters))
					m_tabGlobalValues[strParameters] = strData;
				else
					m_tabGlobalValues.Add(strParameters, strData);
			}

			// Empty or null input falls back to the value remembered for this id; with none
			// remembered, the input itself is returned.
			if(strData == null || strData.Length==0)
			{
				if(m_tabPrevValues.ContainsKey(nId))
				{
					return (string)m_tabPrevValues[nId];
				}
			}
			else
			{
				// Remove then Add replaces the entry, since Hashtable.Add throws on a duplicate
				// key.
				if(m_tabPrevValues.ContainsKey(nId))
					m_tabPrevValues.Remove(nId);
				m_tabPrevValues.Add(nId, strData);
			}
			return strData;

		}
		//2
		public string ResetVariables(int nId, string strData, string strParameters)
		{
			m_tabGlobalValues.Clear();
			m_tabPrevValues.Clear();
			return strData;
		}
		//3
		public string SetVariable(int nId, string strData, string strParameters)
		{
			if(strParameters == null || strParameters.Length == 0)
				throw(new Exception("Parameter is missing"));

			if(m_tabGlobalValues.ContainsKey(strParameters))
                m_tabGlobalValues[strParameters] = strData;
            else
                m_tabGlobalValues.Add(strParameters, strData);
				
            return strData;
		}
		//4
		public string GetVariable(int nId, string strData, string strParameters)
		{
			if(strParameters == null || strParameters.Length == 0)
				throw(new Exception("Parameter is missing"));

			if(m_tabGlobalValues.ContainsKey(strParameters))
                return ((string)m_tabGlobalValues[strParameters]);
            
			return strData;
		}
		//5
		public string GetVariableAndAppendToEnd(int nId, string strData, string strParameters)
		{
			if(strParameters == null || strParameters.Length == 0)
				throw(new Exception("Parameter is missing"));

			if(m_tabGlobalValues.ContainsKey(strParameters))
                return (strData + (string)m_tabGlobalValues[strParameters]);
            
			return strData;
		}
		//6
		public string GetVariableAndAppend(int nId, string strData, string strParameters)
		{
			if(strParameters == null || strParameters.Length == 0)
				throw(new Exception("Parameter is missing"));

			if(m_tabGlobalValues.ContainsKey(strParameters))
            { 
                // Appends in place: a variable holding "x", called with "a" then "b", ends as
                // "xab", and that is also what the second call returns.
                m_tabGlobalValues[strParameters] = (string)m_tabGlobalValues[strParameters] + strData;
				return (string)m_tabGlobalValues[strParameters];
            }
			return strData;
		}
		//7
		public string GetVariableAndAppendDot(int nId, string strData, string strParameters)
		{
			if(strParameters == null || strParameters.Length == 0)
				throw(new Exception("Parameter is missing"));

			if(m_tabGlobalValues.ContainsKey(strParameters))
            { 
                // Joins with a dot: stored "1" and data "2" give "1.2".
                m_tabGlobalValues[strParameters] = (string)m_tabGlobalValues[strParameters] + "." + strData;
				return (string)m_tabGlobalValues[strParameters];
            }
			return strData;
		}
		//8
		public string NullIfEqualsParameter(int nId, string strData, string strParameters)
		{
			if(strParameters == null || strParameters.Length == 0)
				return null;

			// StartsWith means a prefix match also gives null: parameter "N" nulls both "N" and
			// "NA".
			if(strData == null || strData == strParameters || strData.StartsWith(strParameters))
				return null;

			return strData;
		}
		//9
		public string SumDecimalNumber(int nId, string strData, string strParameters)
		{
			// "TOTAL" (any case) returns the running sum and restarts it at zero; "RESET" only
			// zeroes it; any other parameter adds the data.
			if(strParameters != null && strParameters.ToUpper() == "TOTAL")
			{
				string strValue = m_dSum.ToString();
				m_dSum = 0;

				if(strData == null || strData.Length == 0)
					return strValue;
        
				// The total is inserted so it ends two places from the end when data is longer:
				// data "ABCDE" and total "12" give position 3 and "ABC12DE"; if the total is as
				// long as the data or longer, the total alone is returned.
				int nInsertPos = strData.Length - strValue.Length;
				if(nInsertPos > 0)
					return strData.Insert(nInsertPos, strValue);
        
				return strValue;
			}
			else
			{
				if(strParameters != null && strParameters.ToUpper() == "RESET")
				{
					m_dSum = 0;
				}
				else
				{
					// double.Parse throws on null or non-numeric data.
					m_dSum += double.Parse(strData);
				}
				return strData;
			}
		}
		//10
		public string SumIntegerNumber(int nId, string strData, string strParameters)
		{
			// Same flow as SumDecimalNumber, but with int.Parse and an int total.
			if(strParameters != null && strParameters.ToUpper() == "TOTAL")
			{
				string strValue = m_nSum.ToString();
				m_nSum = 0;

				if(strData == null || strData.Length == 0)
					return strValue;
        
				int nInsertPos = strData.Length - strValue.Length;
				if(nInsertPos > 0)
					return strData.Insert(nInsertPos, strValue);
        
				return strValue;
			}
			else
			{
				if(strParameters != null && strParameters.ToUpper() == "RESET")
				{
					m_nSum = 0;
				}
				else
				{
					m_nSum += int.Parse(strData);
				}
				return strData;
			}
		}
		//11
		public string TrimLeft(int nId, string strData, string strParameters)
		{
			if(strParameters == null || strParameters.Length == 0)
				throw(new Exception("Parameter is missing"));
			// Each character of the parameter is trimmed: parameter "0 " strips leading zeros and
			// spaces.
			return strData.TrimStart(strParameters.ToCharArray());
		}
		//12
		public string TrimRight(int nId, string strData, string strParameters)
		{
			if(strParameters == null || strParameters.Length == 0)
				throw(new Exception("Parameter is missing"));
			return strData.TrimEnd(strParameters.ToCharArray());
		}
		//13
		public string GenerateSequenceIfEquals(int nId, string strData, string strParameters)
		{
			// Parameters are "file,key,value"; only the first two commas split, so the value may
			// contain commas, and an empty file name or fewer than two commas throws.
			int nFind1 = strParameters.IndexOf(',');
			int nFind2 = strParameters.IndexOf(',', nFind1+1);
			
			if(nFind1 > 0 && nFind2 > 0)
			{
				string strFile = strParameters.Substring(0, nFind1);
				string strKey = strParameters.Substring(nFind1 + 1, nFind2 - nFind1 - 1);
				string strCheckedValue = strParameters.Substring(nFind2 + 1);

				if(strData == strCheckedValue)
				{
					// A missing file is created empty by Read, and read errors are ignored, so the
					// counter then starts at 1.
					axIniFile iniFile = new axIniFile();
					try
					{
						iniFile.Read(strFile);
					}
					catch(Exception){};

					m_strSeqOutput = "1";
					if(iniFile.ContainsKey(strKey))
					{
						m_strSeqOutput = (string)iniFile[strKey];
						// The stored number is incremented and written back, e.g. "7" becomes "8";
						// a non-numeric entry makes int.Parse throw.
						int i = int.Parse(m_strSeqOutput);
						i ++;
						m_strSeqOutput = i.ToString();
						iniFile[strKey] = m_strSeqOutput;
					}
					else
						iniFile.Add(strKey, m_strSeqOutput);

					iniFile.Write(strFile);
					return m_strSeqOutput;
				}
			}
			else
				throw(new Exception("Should have 3 parameters separated with comma"));
			return m_strSeqOutput;
		}
		//14
		public string CurrencyFormat(int nId, string strData, string strParameters)
		{
			if(strData != null && strData.Length > 0)
			{
				// Pads to two decimals: "5" gives "5.00", "5." gives "5.00", "5.5" gives "5.50";
				// two or more decimals stay unchanged.
				int nLen = strData.Length - 1;
				if(strData.IndexOf(".") == -1)
					strData += ".00";
				else
				{
					if(strData[nLen] == '.')
						strData += "00";
					else
					{
						if(nLen >=1 && strData[nLen-1] == '.')
							strData += "0";
					}
				}
				
                

			}

			return strData;
		}
		//15
		public string FilterString(int nId, string strData, string strParameters)
		{
			if(strParameters != null && strParameters.Length > 0 && strData != null && strData.Length > 0)
			{
				// The parameter is a regex pattern and every match is removed, e.g. "[^0-9]" keeps
				// only digits.
				Regex r=new Regex(strParameters);
				return r.Replace(strData, "");
			}
			return strData;
		}

	}

	/// <summary>
	/// Key=value text file held as a Hashtable of string keys and values.
	/// </summary>
	public class axIniFile : Hashtable
	{
		
		public axIniFile()
		{
		}

		public axIniFile(string strFileName)
		{
			Read(strFileName);
		}

		public void Read(string strFileName)
		{
			System.IO.FileStream fStream;
			System.IO.StreamReader sr;
	
			// OpenOrCreate creates an empty file when none exists, so Read then adds no entries.
			fStream = new System.IO.FileStream(strFileName, System.IO.FileMode.OpenOrCreate,System.IO.FileAccess.Read, System.IO.FileShare.Read);
			sr = new System.IO.StreamReader(fStream);

			sr.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);

			while(true)
			{
				String input = sr.ReadLine();

				if(input == null)
					break;

				// Splits at the first '=', so values may contain '='; lines without '=' are
				// skipped, and a repeated key makes Add throw.
				int nPos = input.IndexOf('=');
				if(nPos > -1)
				{
					string strKey = input.Substring(0, nPos);
					string strValue = input.Substring(nPos + 1);
					Add(strKey, strValue);
				}
			}
			sr.Close();
		}
		public void Write(string strFileName)
		{
			System.IO.FileStream fStream;
			System.IO.StreamWriter sw;
            
			// Create overwrites the file; entries are written in hashtable order, one key=value
			// line each, as ASCII.
			fStream = new System.IO.FileStream(strFileName, System.IO.FileMode.Create,System.IO.FileAccess.Write, System.IO.FileShare.None);
			sw = new System.IO.StreamWriter(fStream, System.Text.Encoding.ASCII);
			
			System.Collections.IDictionaryEnumerator en = this.GetEnumerator();
			while (en.MoveNext())
			{
				string strLine= en.Key + "=" + en.Value;
				sw.WriteLine(strLine);
			}
			sw.Close();
		}
	}
}
