using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using axTrans.Exceptions;

namespace axTrans.Service
{
	/// <summary>
	/// Summary description for ConfigFile.
	/// </summary>
	public class axSvcConfigFile
	{
		//Current version
		public static string CurrentVersion
		{
			get
			{
				// Written into every saved file and read back as FileVersion.
				return "1.01";
			}
		}

		//Object counter in the serialized file
		private static int m_nObjCount = 0;

		//Serialized file version
		private static string m_strFileVersion = CurrentVersion;
		public static string FileVersion
		{
			get
			{
				return m_strFileVersion;
			}
			set
			{
				// Only "1.01" is mapped; any other value gives 100.
				m_strFileVersion = value;
				//Deal with versions
				if (m_strFileVersion == "1.01")
					m_nFileVersion = 101;
				else
					m_nFileVersion = 100;
			}
		}

		//Serialized file version converted to an integer
		private static int m_nFileVersion = 100;
		public static int FileVersionInt
		{
			get
			{
				return m_nFileVersion;
			}
		}

		/// <summary>
		/// Restricts the types that may be read from a configuration file
		/// </summary>
		private sealed class axSvcConfigBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				Assembly ownAssembly = typeof(axSvcConfigFile).Assembly;
				// Any type from this assembly may be read back; types from other assemblies must
				// pass IsAllowed.
				if (new AssemblyName(assemblyName).Name == ownAssembly.GetName().Name)
				{
					Type ownType = ownAssembly.GetType(typeName);
					if (ownType != null)
						return ownType;
				}
				else
				{
					Type type = Type.GetType(typeName + ", " + assemblyName);
					if (type != null && IsAllowed(type))
						return type;
				}
				throw new SerializationException("Type " + typeName + " is not allowed in the configuration file");
			}

			private static bool IsAllowed(Type type)
			{
				while (type.IsArray)
					type = type.GetElementType();
				// Only simple types, strings, dates, numbers and the two framework collections
				// from the core library, or arrays of them, are accepted.
				return type.Assembly == typeof(object).Assembly &&
					(type.IsPrimitive || type.IsEnum || type == typeof(string) ||
					type == typeof(DateTime) || type == typeof(decimal) || type == typeof(TimeSpan) ||
					type == typeof(ArrayList) || type == typeof(Hashtable));
			}
		}

		/// <summary>
		/// Constructor
		/// </summary>
		public axSvcConfigFile()
		{
		}

		/// <summary>
		/// Increment the counter
		/// </summary>
		/// <returns></returns>
		public static int IncObjCount()
		{
			return ++m_nObjCount;
		}

		/// <summary>
		/// Reset the counter
		/// </summary>
		public static void ResetObjCount()
		{
			m_nObjCount = 0;
		}

		/// <summary>
		/// Get the object count part of the the key without
		/// explicit casting
		/// </summary>
		/// <returns></returns>
		public static string GetObjCount()
		{
			return m_nObjCount.ToString();
		}

		/// <summary>
		/// Serialize class data
		/// </summary>
		/// <param name="strFileName"></param>
		/// <param name="config"></param>
		public static void Save(string strFileName, axSvcConfig config)
		{
			Stream stream = null;
			try
			{
				// Serialized into memory first, so a failed save leaves an existing file as it was.
				stream = new MemoryStream();
      
				BinaryFormatter binaryFormatter = new BinaryFormatter();

				binaryFormatter.Serialize(stream, config);
				File.WriteAllBytes(strFileName, ((MemoryStream)stream).ToArray());
				// FileName is set only after a successful write.
				config.FileName = strFileName;
			}
			catch (Exception exp)
			{
				throw new axSvcException("Unable to save data", exp);
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}
		}

		/// <summary>
		/// Deserialize class data
		/// </summary>
		/// <param name="strFileName"></param>
		/// <returns></returns>
		public static axSvcConfig Load(string strFileName)
		{
			Stream stream = null;
			axSvcConfig config = null;
			try
			{
				stream = File.Open(strFileName,
					FileMode.Open, FileAccess.Read);
      
				BinaryFormatter binaryFormatter = new BinaryFormatter();
				// The binder limits which types the file may name while reading it.
				binaryFormatter.Binder = new axSvcConfigBinder();

				config = (axSvcConfig)binaryFormatter.Deserialize(stream);

				config.FileName = strFileName;
			}
			catch (Exception exp)
			{
				// Every failure, including a missing file, is reported as an unrecognized format.
				throw new axSvcException("Unable to load data. Unrecognized file format", exp);
			}
			finally
			{
				if (stream != null)
					stream.Close();
			}

			return config;
		}
	}
}
