/*
 * Reads a whole file as ASCII text into a string buffer that subclasses parse, and keeps a set of
 * names seen so far so that they can skip repeats. The base import does nothing and returns false.
 * Subclasses call Open before reading m_strBuff.
 */
using System;
using System.Collections;
using System.Resources;
using System.IO;
using System.Text;
using axTrans.Exceptions;

using bradato.epreport;


namespace axTrans.Map
{
	public partial class axMapAdapter
	{
		protected string			m_strBuff;
		private StreamReader		m_srRead;
		/// <summary>
		/// Each name is stored as both key and value, and Add ignores a name already present.
		/// </summary>
		protected Hashtable			m_tblNames = new Hashtable();

		public					axMapAdapter()
		{
		}

		public void				Add(string strName)
		{
			if(!m_tblNames.ContainsKey(strName))
				m_tblNames.Add(strName, strName);
		}

		public bool				Exists(string strName)
		{
			return m_tblNames.ContainsKey(strName);
		}

		public void				Open(string strFileName)
		{
			m_srRead = new StreamReader(File.OpenRead(strFileName), Encoding.ASCII);
			m_srRead.BaseStream.Seek(0, SeekOrigin.Begin);

			m_strBuff = m_srRead.ReadToEnd();

			m_srRead.Close();
		}

		protected static string	ControlChars(string strSep)
		{
			return strSep.Replace("CR", "\r").Replace("LF", "\n").Replace("TAB", "\t");
		}

		public string 			Buffer
		{
			get
			{
				return m_strBuff;
			}
			set
			{
				m_strBuff = value;
			}
		}

		public virtual bool		ImportMapObjects(string strFileName, axMapRoot root, axMapAdapterParams param)
		{
			return false;
		}
	}
}
