using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using axTrans.Exceptions;
using axTrans.Attribs;

namespace axTrans.Map
{
	/// <summary>
	/// Settings are written field by field through ISerializable, so the stored key names form the
	/// file format and renaming one breaks reading existing files.
	/// </summary>
	[Serializable] 
	public class axTranOptions : ISerializable 
	{
		private string m_strUser;
		private string m_strCompany;
		private string m_strLicenseKey;
		private int m_nNumLicense;

		private int m_nVeriCode;

		private bool m_bShowGuide = true;
		private bool m_bDeleteWarning = true;
		private bool m_bDragDrop = true;

		/// <summary>
		/// The recent-files lists start at six entries and the setters never let the limit fall
		/// below one.
		/// </summary>
		private int m_nMaxMRUSize = 6;
		private int m_nMaxRunsSize = 6;
		private ArrayList m_arrMRUList = new ArrayList();
		private ArrayList m_arrRunsList = new ArrayList();

		private ArrayList m_arrTemplList = new ArrayList();

		public axTranOptions() {}

		/// <summary>
		/// The copy shares the list items with the source: the file-name strings and the template
		/// objects are not duplicated.
		/// </summary>
		public axTranOptions( axTranOptions rhs )
		{
			m_bShowGuide = rhs.m_bShowGuide;
			m_bDragDrop = rhs.DragDrop;
			m_bDeleteWarning = rhs.m_bDeleteWarning;

			m_strUser = rhs.m_strUser;
			m_strCompany = rhs.m_strCompany;
			m_strLicenseKey = rhs.m_strLicenseKey;
			m_nNumLicense = rhs.m_nNumLicense;
			m_nVeriCode = rhs.m_nVeriCode;

			m_nMaxMRUSize = rhs.m_nMaxMRUSize;
			m_nMaxRunsSize = rhs.m_nMaxRunsSize;

			IEnumerator iter = rhs.GetMRUEnumerator();
			while ( iter.MoveNext() )
				m_arrMRUList.Add( iter.Current );			
			
			iter = rhs.GetRunsEnumerator();
			while ( iter.MoveNext() )
				m_arrRunsList.Add( iter.Current );			

			iter = rhs.GetTemplEnumerator();
			while ( iter.MoveNext() )
				m_arrTemplList.Add( iter.Current );			
		}

		// deserialization 
		protected axTranOptions( SerializationInfo info, StreamingContext context )
		{			
			// The stored version goes into a static on the options file class, so it reflects the
			// last file read by any instance.
			axTranOptionsFile.FileVersion = info.GetString("m_strVersion");
			
			m_bShowGuide = info.GetBoolean("m_bShowGuide");
			m_bDeleteWarning = info.GetBoolean("m_bDeleteWarning");

			m_strUser = info.GetString("m_strUser");
			m_strCompany = info.GetString("m_strCompany");
			m_strLicenseKey = info.GetString("m_strLicenseKey");
			m_nNumLicense = info.GetInt32("m_nNumLicense");
			m_nVeriCode = info.GetInt32("m_nVeriCode");
			m_nMaxMRUSize = info.GetInt32("m_nMaxMRUSize");
			m_nMaxRunsSize = info.GetInt32("m_nMaxRunsSize");

			// Each list is stored as a count followed by keys made from a prefix and an index, for
			// example "m_arrMRUList0" and "m_arrMRUList1" for a count of two.
			int nMRUListCount = info.GetInt32("m_nMRUListCount");
			for (int i = 0; i < nMRUListCount; i++)
			{
				string strFileName = info.GetString("m_arrMRUList"+i.ToString());
				m_arrMRUList.Add(strFileName);
			}

			int nRunsListCount = info.GetInt32("m_nRunsListCount");
			for (int i = 0; i < nRunsListCount; i++)
			{
				string strFileName = info.GetString("m_arrRunsList"+i.ToString());
				m_arrRunsList.Add(strFileName);
			}

			int nTemplListCount = info.GetInt32("m_nTemplListCount");
			for (int i = 0; i < nTemplListCount; i++)
			{
				axTranTemplateOption tranTemplOption = new axTranTemplateOption();
				
				tranTemplOption.TemplateName = info.GetString("m_strTemplName"+i.ToString());
				tranTemplOption.Page = info.GetInt32("m_nTemplPage"+i.ToString());
				tranTemplOption.TemplateFileName = info.GetString("m_strTemplFileName"+i.ToString());
				tranTemplOption.System = info.GetBoolean("m_bTemplSystem"+i.ToString());
				
				m_arrTemplList.Add(tranTemplOption);
			}
		}

		// serialization
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Every write stamps the current version, whatever version the file was read from.
			info.AddValue("m_strVersion", axTranOptionsFile.CurrentVersion);

			info.AddValue("m_bShowGuide", m_bShowGuide);	
			info.AddValue("m_bDeleteWarning", m_bDeleteWarning);	

			info.AddValue("m_strUser", m_strUser);	
			info.AddValue("m_strCompany", m_strCompany);	
			info.AddValue("m_strLicenseKey", m_strLicenseKey);	
			info.AddValue("m_nNumLicense", m_nNumLicense);	
			info.AddValue("m_nVeriCode", m_nVeriCode);	
			info.AddValue("m_nMaxMRUSize", m_nMaxMRUSize);	
			info.AddValue("m_nMaxRunsSize", m_nMaxRunsSize);	

			// The key names and the order used here must match the deserializing constructor one
			// for one.
			int nMRUListCount = m_arrMRUList.Count;
			info.AddValue("m_nMRUListCount", nMRUListCount);
			for (int i = 0; i < nMRUListCount; i++)
			{ 
				string strFileName = (string)m_arrMRUList[i];
				info.AddValue("m_arrMRUList"+i.ToString(), strFileName);
			}

			int nRunsListCount = m_arrRunsList.Count;
			info.AddValue("m_nRunsListCount", nRunsListCount);
			for (int i = 0; i < nRunsListCount; i++)
			{ 
				string strFileName = (string)m_arrRunsList[i];
				info.AddValue("m_arrRunsList"+i.ToString(), strFileName);
			}

			int nTemplListCount = m_arrTemplList.Count;
			info.AddValue("m_nTemplListCount", nTemplListCount);
			for (int i = 0; i < nTemplListCount; i++)
			{ 
				axTranTemplateOption tranTemplOption = (axTranTemplateOption)m_arrTemplList[i];
				info.AddValue("m_strTemplName"+i.ToString(), tranTemplOption.TemplateName);
				info.AddValue("m_nTemplPage"+i.ToString(),tranTemplOption.Page);
				info.AddValue("m_strTemplFileName"+i.ToString(), tranTemplOption.TemplateFileName);
				info.AddValue("m_bTemplSystem"+i.ToString(), tranTemplOption.System);
			}						
		}

		public bool ShowGuide
		{
			get
			{
				return m_bShowGuide;
			}
			set
			{
				m_bShowGuide = value;
			}
		}

		public bool DeleteWarning
		{
			get
			{
				return m_bDeleteWarning;
			}
			set
			{
				m_bDeleteWarning = value;
			}
		}
		
		public bool DragDrop
		{
			get
			{
				return m_bDragDrop;
			}
			set
			{
				m_bDragDrop = value;
			}
		}

		public string User
		{
			get
			{
				return m_strUser;
			}
			set
			{
				m_strUser = value;
			}
		}

		public string Company
		{
			get
			{
				return m_strCompany;
			}
			set
			{
				m_strCompany = value;	
			}
		}

		public string LicenseKey
		{
			get
			{
				return m_strLicenseKey;
			}
			set
			{
				m_strLicenseKey = value;	
			}
		}

		public int NumLicense
		{
			get
			{
				return m_nNumLicense;
			}
			set
			{
				m_nNumLicense = value;				
			}
		}

		public int VeriCode
		{
			get
			{
				return m_nVeriCode;
			}
			set
			{
				m_nVeriCode = value;				
			}
		}

		public int MaxMRUSize
		{
			get
			{
				return m_nMaxMRUSize;
			}
			set
			{
				// A value of zero or less is stored as one, so the lists can always hold at least
				// one entry.
				m_nMaxMRUSize = value;
				if (m_nMaxMRUSize < 1)
					m_nMaxMRUSize = 1;
			}
		}

		public int MaxRunsSize
		{
			get
			{
				return m_nMaxRunsSize;
			}
			set
			{
				m_nMaxRunsSize = value;
				if (m_nMaxRunsSize < 1 )
					m_nMaxRunsSize = 1;
			}
		}


		public string GetMRUFileName(int nindex)
		{
			// An index past the end gives null and does not throw.
			if (nindex < m_arrMRUList.Count)
				return (string)m_arrMRUList[nindex];
			return null;
		}

		public string GetRunsFileName(int nindex)
		{
			if (nindex < m_arrRunsList.Count)
				return (string)m_arrRunsList[nindex];
			return null;
		}

		/// <summary>
		/// Appends as the newest entry, with the oldest at index zero. When the list is full the
		/// oldest entry is dropped before the duplicate check, so re-adding a file already present
		/// can still shrink a full list by one.
		/// </summary>
		public void AddMRUList(string strFileName)
		{
			if ( m_arrMRUList.Count >= m_nMaxMRUSize ) 
				m_arrMRUList.RemoveAt(0);

			foreach( string strMRUFile in m_arrMRUList )
				if ( strMRUFile == strFileName )
					return;
			m_arrMRUList.Add(strFileName);
		}

		public void AddRunsList(string strFileName)
		{
			// Same policy as the recent-files list, using its own size limit.
			if ( m_arrRunsList.Count >= m_nMaxRunsSize ) 
				m_arrRunsList.RemoveAt(0);

			foreach( string strRunsFile in m_arrRunsList )
				if ( strRunsFile == strFileName )
					return;
			m_arrRunsList.Add(strFileName);
		}

		public void AddTemplList(axTranTemplateOption tranTemplOption)
		{
			m_arrTemplList.Add(tranTemplOption);
		}

		public IEnumerator GetMRUEnumerator() { return m_arrMRUList.GetEnumerator(); }

		public IEnumerator GetRunsEnumerator() { return m_arrRunsList.GetEnumerator(); }

		public IEnumerator GetTemplEnumerator() { return m_arrTemplList.GetEnumerator(); }

		public int TemplCount
		{
			get
			{
				return m_arrTemplList.Count;
			}
		}

		public string GetTemplateFileName(int nindex)
		{
			// Unlike the file-name getters, this throws when the index is out of range.
			axTranTemplateOption tranTemplate = (axTranTemplateOption)m_arrTemplList[nindex];
			return tranTemplate.TemplateFileName;
		}

		
		public axTranTemplateOption GetTemplate(int nindex)
		{
			axTranTemplateOption tranTemplate = (axTranTemplateOption)m_arrTemplList[nindex];
			return tranTemplate;
		}		

		public void RemoveTemplList(int nindex)
		{
			m_arrTemplList.RemoveAt(nindex);
		}
	}

	public class axTranOptionsFile
	{
		/// <summary>
		/// A process-wide counter: IncObjCount returns 1 for the first call after a reset.
		/// </summary>
		private static int m_nObjCount = 0;

		private static string m_strFileVersion;

		public axTranOptionsFile()
		{
		}

		static public string CurrentVersion
		{
			get
			{
				return "1.0";
			}
		}

		static public string FileVersion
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

		static public int IncObjCount()
		{
			return ++m_nObjCount;
		}

		static public void ResetObjCount()
		{
			m_nObjCount = 0;
		}

		static public string GetObjCount()
		{
			return m_nObjCount.ToString();
		}
		/// <summary>
		/// FileMode.Create overwrites an existing file. Any failure is wrapped in axException with
		/// the original as the inner exception.
		/// </summary>
		static public void Save(string strFileName, axTranOptions options)
		{
			Stream s = null;
			try
			{
				s = File.Open(strFileName, FileMode.Create);
				BinaryFormatter bf = new BinaryFormatter();
				bf.Serialize(s, options);
				
			}
			catch (Exception e)
			{
				throw new axException("Unable to save data", e);
			}
			finally
			{
				if (s != null)
					s.Close();
			}
		}

		static public axTranOptions Load(string strFileName)
		{
			Stream s = null;
			axTranOptions options = null;
			try
			{
				// A missing file or a read failure comes back as axException, so callers never
				// receive null from this method.
				s =  File.Open(strFileName, FileMode.Open);
				BinaryFormatter bf = new BinaryFormatter();
				bf.Binder = new axTranOptionsBinder();
				options = (axTranOptions)bf.Deserialize(s);				
			}
			catch (Exception e)
			{
				throw new axException("Unable to load data", e);
			}
			finally
			{
				if (s != null)
					s.Close();
			}
			return options;
		}

		// only the options type may be read back from an options file
		private sealed class axTranOptionsBinder : SerializationBinder
		{
			/// <summary>
			/// Deserialization fails for any type name other than the options class, whatever the
			/// assembly name.
			/// </summary>
			public override Type BindToType(string strAssemblyName, string strTypeName)
			{
				if (strTypeName == typeof(axTranOptions).FullName)
					return typeof(axTranOptions);
				throw new SerializationException("Unexpected type [" + strTypeName + "] in options file");
			}
		}
	}
}
