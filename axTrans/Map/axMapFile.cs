/*
 * Saves and loads axMap objects as binary files, and keeps static state shared by the whole
 * process: the map file version as text and as a number, and an object counter. Save and
 * Load(string) use BinaryFormatter, and loading is limited by a binder to types found in axMap's
 * assembly. Load(string, bool) first tries axBinaryFormatter. Only when that reports a wrong
 * format does it close the file and retry through Load(string). Every other failure is rethrown as
 * axMapException, with the cause as its inner exception.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using axTrans.Exceptions;

namespace axTrans.Map
{
	public class axMapFile
	{

		private static int		m_nObjCount		= 0;
		private static string	m_strFileVersion= "1.04";
		private static int		m_nFileVersion	= 104;
		
		/// <summary>
		/// Lets only the map's own types, those of this library, be read from a map file.
		/// </summary>
		private sealed class axMapBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				// The assembly name from the stream is ignored, and the type name is looked up
				// only in axMap's assembly. A name not found there stops deserialization.
				Type type = typeof(axMap).Assembly.GetType(typeName);
				if (type == null)
					throw new SerializationException("Unexpected type in map file: " + typeName);
				return type;
			}
		}

		public axMapFile()
		{
		}
		
		public static string CurrentVersion
		{
			get
			{
				return "1.15";
			}
		}

		public static string FileVersion
		{
			get
			{
				return m_strFileVersion;
			}
			set
			{
				m_strFileVersion = value;
				// Known strings map to fixed numbers. Any other value is parsed with the invariant
				// culture and scaled by 100, so "1.15" gives 115 and "1.155" is truncated to 115.
				if (m_strFileVersion=="1.0")
					m_nFileVersion = 100;
				else
					if (m_strFileVersion=="1.01")
						m_nFileVersion = 101;
					else
						if (m_strFileVersion=="1.02")
							m_nFileVersion = 102;
						else
							if (m_strFileVersion=="1.03")
								m_nFileVersion = 103;
							else
								if (m_strFileVersion=="1.04")
									m_nFileVersion = 104;
								else
									m_nFileVersion = (int)(decimal.Parse(m_strFileVersion, CultureInfo.InvariantCulture) * 100);
			}
		}

		public static int FileVersionInt
		{
			get
			{
				return m_nFileVersion;
			}
		}
		public static int IncObjCount()
		{
			// This pre-increments, so the first call after ResetObjCount returns 1.
			return ++m_nObjCount;
		}
		public static void ResetObjCount()
		{
			m_nObjCount=0;
		}
		public static string GetObjCount()
		{
			return m_nObjCount.ToString();
		}
		public static void Save(string strFileName, axMap map)
		{
			Stream f = null;
			try
			{
				f = File.Open(strFileName, FileMode.Create);
				IFormatter formatter=new BinaryFormatter();	
				formatter.Serialize(f, map);
			}
			catch(Exception exc)
			{
				throw new axMapException("Unable to save data", exc);
			}
			finally
			{
				if (f!=null) f.Close();
			}
		}

		/// <summary>
		/// Returns axMap 
		/// </summary>
		public static axMap Load(string strFileName)
		{
			Stream f = null;
			axMap map= null;
			try
			{
				f = File.Open(strFileName, FileMode.Open);
				IFormatter formatter= new BinaryFormatter();
				formatter.Binder = new axMapBinder();
				map = (axMap)formatter.Deserialize(f);
				map.FileName = strFileName;
			}
			catch(Exception exc)
			{
				throw new axMapException("Unable to load data. Unrecognized file format", exc);
			}
			finally
			{
				if (f!=null) f.Close();
			}
			
			return map;
		}

		/// <summary>
		/// Reads a map saved by axBinaryFormatter; a file not in that format is read by
		/// Load(string). With bKeepId false the objects get fresh ids.
		/// </summary>
		public static axMap Load(string strFileName, bool bKeepId)
		{
			Stream f = null;
			try
			{
				f = File.Open(strFileName, FileMode.Open, FileAccess.Read);
				axMap map = new axMap(new axBinaryFormatter().Deserialize(f), bKeepId);
				map.FileName = strFileName;
				return map;
			}
			catch(axFormatterException exc)
			{
				// A WrongFormat error is swallowed here. The finally block closes the file before
				// the fallback to Load(string) below opens it again.
				if (!exc.WrongFormat)
					throw new axMapException("Unable to load data. Unrecognized file format", exc);
			}
			catch(Exception exc)
			{
				throw new axMapException("Unable to load data. Unrecognized file format", exc);
			}
			finally
			{
				if (f!=null) f.Close();
			}
			return Load(strFileName);
		}

	}
}
