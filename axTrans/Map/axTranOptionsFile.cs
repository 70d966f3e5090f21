using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using axTrans;
using axTrans.Exceptions;

namespace axTrans.Map 
{
	/// <summary>
	/// User options file
	/// </summary>
	public partial class axTranOptionsFile
	{
		/// <summary>
		/// Object counter used during serialisation.
		/// </summary>
		private static int			m_nObjCount = 0;
		/// <summary>
		/// Static, so one value is shared by the whole process. Each options load overwrites it.
		/// </summary>
		private static string		m_strFileVersion;

		/// <summary>
		/// Restricts the types that may be read back from an options file.
		/// </summary>
		private sealed class axOptionsBinder : SerializationBinder
		{
			/// <summary>
			/// Only axTranOptions can be read back. The assembly name is ignored, and any other
			/// type name throws.
			/// </summary>
			public override Type BindToType(string assemblyName, string typeName)
			{
				if(typeName == typeof(axTranOptions).FullName)
					return typeof(axTranOptions);
				throw new SerializationException("Unexpected type in options file: " + typeName);
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public axTranOptionsFile()
		{
		}

        /// <summary>
        /// Gets the current version for this file
        /// </summary>
        public static string CurrentVersion
		{
			get
			{
				// Files stamped with a different string lose their saved layout on load.
				return "1.4";
			}
		}

        /// <summary>
        /// Sets or gets the string representation fo the file version being used
        /// </summary>
        public static string FileVersion
		{
			get
			{
				return m_strFileVersion;
			}
			set
			{
				m_strFileVersion = value;
			}
		}

        /// <summary>
        /// Gets the version being used as an integer.
        /// </summary>
        public static int FileVersionInt
		{
			get
			{
				// Dots are removed before parsing, so "1.3" gives 13. Throws if no file version
				// has been set.
				return int.Parse(m_strFileVersion.Replace(".", null));
			}
		}

        /// <summary>
        /// Increments the serialisation object count
        /// </summary>
        /// <returns></returns>
		public static int IncObjCount()
		{
			// Pre-increment, so the first call returns 1.
			return (++m_nObjCount);
		}

        /// <summary>
        /// Resets the serialisation object count
        /// </summary>
		public static void ResetObjCount()
		{
			m_nObjCount = 0;
		}

        /// <summary>
        /// Gets the object count as a string
        /// </summary>
        /// <returns></returns>
		public static string GetObjCount()
		{
			return m_nObjCount.ToString();
		}

        /// <summary>
        /// Saves an options file
        /// </summary>
        /// <param name="strFileName">Filename and path</param>
        /// <param name="options">Options to save</param>
		public static void Save(string strFileName, axTranOptions options)
		{
			Stream stream = null;
			try
			{
				// Create replaces any existing file, so a failed serialise can leave it truncated.
				stream = File.Open(strFileName, FileMode.Create);
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(stream, options);
			}
			catch(Exception ex)
			{
				// Any failure, whether IO or serialisation, is rethrown as axException with the
				// original exception kept as the inner one.
				throw new axException("Unable to save data", ex);
			}
			finally
			{
				if(stream != null)
					stream.Close();
			}
		}

        /// <summary>
        /// Loads an option file
        /// </summary>
        /// <param name="strFileName">Filename and path</param>
        /// <returns></returns>
		static public axTranOptions Load(string strFileName)
		{
			Stream stream = null;
			axTranOptions options = null;
			try
			{
				stream = File.Open(strFileName, FileMode.Open, FileAccess.Read, FileShare.Read);
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new axOptionsBinder();
				options = (axTranOptions)bf.Deserialize(stream);
			}
			catch(Exception ex)
			{
				// A missing file, a wrong type or a missing key all come back as axException.
				throw new axException("Unable to load data", ex);
			}
			finally
			{
				if(stream != null)
					stream.Close();
			}

			return options;
		}
	}

}
