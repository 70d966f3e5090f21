using System;
using System.Text;
using System.Collections;
using System.IO;

using axTrans.Exceptions;
using axTrans.Core;

namespace axTrans.Map
{
	/// <summary>
	/// Custom parameter class.
	/// </summary>
	public class axMapAdapterParams
	{
		private String m_strSep1;
		private String m_strSep2;

		/// <summary>
		/// Constructor.
		/// </summary>
		public axMapAdapterParams()
		{
		}

		/// <summary>
		/// Delimiter for fields.
		/// </summary>
		public String Sep1
		{
			get { return m_strSep1; }
			set { m_strSep1=value; }
		}

		/// <summary>
		/// Delimiter for items.
		/// </summary>
		public String Sep2
		{
			get { return m_strSep2; }
			set { m_strSep2=value; }
		}
	}

	/// <summary>
	/// Importing map objects from different adapters.
	/// </summary>
	public abstract class axMapAdapter
	{
		/// <summary>
		/// String buffer.
		/// </summary>
		protected String m_strBuff;
		/// <summary>
		/// Reader of the opened file.
		/// </summary>
		private System.IO.StreamReader m_srReadToEnd;
		/// <summary>
		/// Table of unique database names.
		/// </summary>
		protected Hashtable m_tblNames = new Hashtable();

		/// <summary>
		/// Map object importing.
		/// </summary>
		public abstract bool ImportMapObjects(String strFileName, axMapRoot root, axMapAdapterParams param);

		/// <summary>
		/// Constructor.
		/// </summary>
		public axMapAdapter()
		{
		}

		/// <summary>
		/// Add unique element to the table.
		/// </summary>
		/// <param name="strName"></param>
		public void Add(String strName)
		{
			// Duplicate names are ignored.
			if(!m_tblNames.ContainsKey(strName))
				m_tblNames.Add(strName, strName);
		}

		/// <summary>
		/// Check element if exists.
		/// </summary>
		/// <param name="strName"></param>
		public bool Exists(String strName)
		{
			return m_tblNames.ContainsKey(strName);
		}

		/// <summary>
		/// File open operation.
		/// </summary>
		/// <param name="strFileName">File path.</param>
		protected void Open(String strFileName)
		{
			m_srReadToEnd = new System.IO.StreamReader(File.OpenRead(strFileName),
				Encoding.ASCII);
			m_srReadToEnd.BaseStream.Seek(0, System.IO.SeekOrigin.Begin);
			// The whole file is read into the buffer as ASCII.
			m_strBuff = m_srReadToEnd.ReadToEnd();
		}
	}

	/// <summary>
	/// Recreate tree from Delimited Text file.
	/// </summary>
	public class axMapDelimTextAdapter : axMapAdapter
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public axMapDelimTextAdapter()
		{
		}

		/// <summary>
		/// Import map objects from the first record of a delimited text file.
		/// </summary>
		public override bool ImportMapObjects(String strFileName, axMapRoot root, axMapAdapterParams param)
		{
			axMapFileMsg doc = (axMapFileMsg)root;

			Open(strFileName);

			// Both separators must be non-empty, checked before the CR/LF tokens are expanded.
			if(param.Sep1.Length==0)
				throw new axMapException("Text field delimiter is not entered");

			if(param.Sep2.Length==0)
				throw new axMapException("Text record delimiter is not entered");

			// The tokens CR and LF become real characters, so "CRLF" becomes "\r\n".
			param.Sep1=param.Sep1.Replace("CR", "\r");
			param.Sep1=param.Sep1.Replace("LF", "\n");
			param.Sep2=param.Sep2.Replace("CR", "\r");
			param.Sep2=param.Sep2.Replace("LF", "\n");

			int nSep1Length = param.Sep1.Length;
			int nSep2Length = param.Sep2.Length;

			axMapSegment segment=new axMapSegment();
			int nCounter=0;
			// Scans only the first record. The record delimiter is tested first, so it wins when
			// both delimiters share a start. One element is made per field delimiter, so "a,b,c\n"
			// with "," gives two elements. A delimiter in the very last characters of the buffer
			// is not seen.
			for(int i=0; i<m_strBuff.Length; i++)
			{
				if(i<m_strBuff.Length-nSep2Length && param.Sep2==m_strBuff.Substring(i, nSep2Length))
				{
					break;
				}
				else if(i<m_strBuff.Length-nSep1Length && param.Sep1==m_strBuff.Substring(i, nSep1Length))
				{
					axMapElement element=new axMapElement();
					element.Name="Element " + nCounter.ToString();
					element.InternStartTag="";
					element.InternEndTag1=param.Sep1;
					segment.Add(element);
					nCounter++;
				}
			}
			
			segment.Name="Text record";
			segment.InternStartTag="";
			segment.InternEndTag1=param.Sep2;
			root.Add(segment);
			return true;
		}
	}
}
