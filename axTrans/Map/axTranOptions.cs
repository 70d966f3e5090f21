using System;
using System.Runtime.Serialization;
using System.Collections;

namespace axTrans.Map 
{
	/// <summary>
	/// User options. 
	/// </summary>
	[Serializable]
	public class axTranOptions : ISerializable
	{
		private string			m_strUser;
		private string			m_strCompany;
		private string			m_strLicenseKey;
		private int				m_nVeriCode;
		private bool			m_bShowGuide = true;
		private	bool			m_bShowWizardOnStart= true;
		private bool			m_bDeleteWarning = true;
		private bool			m_bDragDrop = false;
		private int				m_nNumLicense = 1;
		/// <summary>
		/// Both list limits default to 8. Their setters never let them drop below 1.
		/// </summary>
		private int				m_nMaxMRUSize = 8;
		private int				m_nMaxRunsSize = 8;
		/// <summary>
		/// The MRU and runs lists hold only strings, because saving casts each entry to string. The
		/// templates list holds axTranTemplateOption objects.
		/// </summary>
		private ArrayList		m_arrMRUList = new ArrayList();
		private ArrayList		m_arrRunsList = new ArrayList();
		private ArrayList		m_arrTemplList = new ArrayList();

		/// <summary>
		/// Default window layout. It is kept when a file of an older version is loaded.
		/// </summary>
		private int				m_nMainWndWidth		= 752;
		private int				m_nMainWndHeight	= 376;
		private int				m_nMainWndPosX		= 0;
		private int				m_nMainWndPosY		= 0;

		private int				m_nSplitter1PosX	= 180;
		private int				m_nSplitter2PosX	= 180;
		private int				m_nSplitter3PosX	= 120;

		public axTranOptions()
		{
		}

		/// <summary>
		/// The lists are new ArrayLists, but the template entries are the same objects as in rhs,
		/// so changing one template affects both. Layout values are set to defaults rather than
		/// copied.
		/// </summary>
		public axTranOptions(axTranOptions rhs)
		{
			m_bShowGuide		= rhs.m_bShowGuide;
			m_bDragDrop			= rhs.DragDrop;
			m_bDeleteWarning	= rhs.m_bDeleteWarning;
			m_strUser			= rhs.m_strUser;
			m_strCompany		= rhs.m_strCompany;
			m_strLicenseKey		= rhs.m_strLicenseKey;
			m_nNumLicense		= rhs.m_nNumLicense;
			m_nVeriCode			= rhs.m_nVeriCode;
			m_nMaxMRUSize		= rhs.m_nMaxMRUSize;
			m_nMaxRunsSize		= rhs.m_nMaxRunsSize;
			m_bShowWizardOnStart= rhs.m_bShowWizardOnStart;

			IEnumerator enumr = rhs.GetMRUEnumerator();
			while(enumr.MoveNext())
			{
				m_arrMRUList.Add(enumr.Current);
			}

			IEnumerator enumr2 = rhs.GetRunsEnumerator();
			while(enumr2.MoveNext())
			{
				m_arrRunsList.Add(enumr2.Current);
			}

			IEnumerator enumr3 = rhs.GetTemplEnumerator();
			while(enumr3.MoveNext())
			{
				m_arrTemplList.Add(enumr3.Current);
			}

			m_nMainWndWidth		= 752;
			m_nMainWndHeight	= 376;
			m_nMainWndPosX		= 0;
			m_nMainWndPosY		= 0;

			m_nSplitter1PosX	= 180;
			m_nSplitter2PosX	= 180;
			m_nSplitter3PosX	= 120;
		}

        /// <summary>
        /// Serializable version
        /// </summary>
        /// <param name="info">Serialisation info.</param>
        /// <param name="context">Serialisation context</param>
		protected axTranOptions (SerializationInfo info, StreamingContext context)
		{
			// Read first and stored in the static axTranOptionsFile.FileVersion, because the
			// version decides below whether the layout keys are read.
			axTranOptionsFile.FileVersion	= info.GetString("m_strVersion");

			m_bShowGuide		= info.GetBoolean("m_bShowGuide");
			m_bDeleteWarning	= info.GetBoolean("m_bDeleteWarning");

			m_strUser			= info.GetString("m_strUser");
			m_strCompany		= info.GetString("m_strCompany");
			m_strLicenseKey		= info.GetString("m_strLicenseKey");
			m_nNumLicense		= info.GetInt32("m_nNumLicense");
			m_nVeriCode			= info.GetInt32("m_nVeriCode");

			m_nMaxMRUSize		= info.GetInt32("m_nMaxMRUSize");
			m_nMaxRunsSize		= info.GetInt32("m_nMaxRunsSize");
			m_bShowWizardOnStart= info.GetBoolean("m_bShowWizardOnStart");
			// Each list is stored as a count followed by indexed keys, e.g. "m_arrMRUList0",
			// "m_arrMRUList1". The count must match the number of keys written.
			int nCnt			= info.GetInt32("m_nMRUListCount");
			string strValue;
			for(int nItem = 0; nItem < nCnt; nItem++)
			{
				strValue		= info.GetString("m_arrMRUList" + nItem.ToString());
				m_arrMRUList.Add(strValue);
			}
			int nCnt2			= info.GetInt32("m_nRunsListCount");
			for(int nItem = 0; nItem < nCnt2; nItem++)
			{
				strValue		= info.GetString("m_arrRunsList" + nItem.ToString());
				m_arrRunsList.Add(strValue);
			}
			int nCnt3			= info.GetInt32("m_nTemplListCount");
			for(int nItem = 0; nItem < nCnt3; nItem++)
			{
				axTranTemplateOption Templ = new axTranTemplateOption();
				Templ.TemplateName	= info.GetString("m_strTemplName" + nItem.ToString());
				Templ.Page			= info.GetInt32("m_nTemplPage" + nItem.ToString());
				Templ.TemplateFileName = info.GetString("m_strTemplFileName" + nItem.ToString());
				Templ.System		= info.GetBoolean("m_bTemplSystem" + nItem.ToString());
				m_arrTemplList.Add(Templ);
			}
			// Layout keys are read only when the file matches the current version. Older files
			// keep the default layout and turn the guide and wizard back on. Reading a key that is
			// not present throws SerializationException.
			if(axTranOptionsFile.FileVersion != axTranOptionsFile.CurrentVersion)
			{
				m_bShowGuide		= true;
				m_bShowWizardOnStart= true;
			}
			else
			{
				m_nMainWndWidth		= info.GetInt32("m_nMainWndWidth");
				m_nMainWndHeight	= info.GetInt32("m_nMainWndHeight");
				m_nMainWndPosX		= info.GetInt32("m_nMainWndPosX");
				m_nMainWndPosY		= info.GetInt32("m_nMainWndPosY");

				m_nSplitter1PosX	= info.GetInt32("m_nSplitter1PosX");
				m_nSplitter2PosX	= info.GetInt32("m_nSplitter2PosX");
				m_nSplitter3PosX	= info.GetInt32("m_nSplitter3PosX");
				m_bDragDrop			= info.GetBoolean("m_bDragDrop");
			}
		}

        /// <summary>
        /// Serializable version
        /// </summary>
        /// <param name="info">Serialisation info</param>
        /// <param name="context">Serialisation context</param>
		public virtual void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// Always stamps the current version, so a file written here reloads with its layout.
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
			info.AddValue("m_bShowWizardOnStart", m_bShowWizardOnStart);
			// The order and names of the keys must match the deserialisation constructor exactly.
			int nCnt			= m_arrMRUList.Count;
			info.AddValue("m_nMRUListCount", nCnt);
			string strValue;
			for(int nItem = 0; nItem < nCnt; nItem++)
			{
				strValue		= (string)m_arrMRUList[nItem];
				info.AddValue("m_arrMRUList" + nItem.ToString(), strValue);
			}
			int nCnt2			= m_arrRunsList.Count;
			info.AddValue("m_nRunsListCount", nCnt2);
			for(int nItem = 0; nItem < nCnt2; nItem++)
			{
				strValue		= (string)m_arrRunsList[nItem];
				info.AddValue("m_arrRunsList" + nItem.ToString(), strValue);
			}
			int nCnt3			= m_arrTemplList.Count;
			info.AddValue("m_nTemplListCount", nCnt3);
			for(int nItem = 0; nItem < nCnt3; nItem++)
			{
				axTranTemplateOption Templ = (axTranTemplateOption)m_arrTemplList[nItem];
				info.AddValue("m_strTemplName" + nItem.ToString(), Templ.TemplateName);
				info.AddValue("m_nTemplPage" + nItem.ToString(), Templ.Page);
				info.AddValue("m_strTemplFileName" + nItem.ToString(), Templ.TemplateFileName);
				info.AddValue("m_bTemplSystem" + nItem.ToString(), Templ.System);
			}

			info.AddValue("m_nMainWndWidth", m_nMainWndWidth);
			info.AddValue("m_nMainWndHeight", m_nMainWndHeight);
			info.AddValue("m_nMainWndPosX", m_nMainWndPosX);
			info.AddValue("m_nMainWndPosY", m_nMainWndPosY);

			info.AddValue("m_nSplitter1PosX", m_nSplitter1PosX);
			info.AddValue("m_nSplitter2PosX", m_nSplitter2PosX);
			info.AddValue("m_nSplitter3PosX", m_nSplitter3PosX);
			info.AddValue("m_bDragDrop", m_bDragDrop);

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
				m_nMaxMRUSize = value;
				// A limit below 1 is raised to 1. For example, 0 or -3 both become 1.
				if(m_nMaxMRUSize < 1)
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
				if(m_nMaxRunsSize < 1)
					m_nMaxRunsSize = 1;
			}
		}

		public bool ShowWizardOnStart 
		{
			get 
			{
				return m_bShowWizardOnStart;
			}
			set 
			{
				m_bShowWizardOnStart = value;
			}
		}

        /// <summary>
        /// Gets the MRU filename from the list of saved locations
        /// </summary>
        /// <param name="nindex">Index to get the filename from</param>
        /// <returns></returns>
		public string GetMRUFileName(int nindex)
		{
			// An index at or past the end gives null. A negative index throws instead.
			if(nindex < m_arrMRUList.Count)
			{
				return (string)m_arrMRUList[nindex];
			}

			return null;
		}

        /// <summary>
        /// Gets the filename from the list of saved runnables
        /// </summary>
        /// <param name="nindex">Index to get the filename directory</param>
        /// <returns></returns>
		public string GetRunsFileName(int nindex)
		{
			if(nindex < m_arrRunsList.Count)
			{
				return (string)m_arrRunsList[nindex];
			}

			return null;
		}

        /// <summary>
        /// Adds a filename to the MRU list
        /// </summary>
        /// <param name="strFileName"></param>
		public void AddMRUList(string strFileName)
		{
			// A name already in the list is ignored and keeps its position. The newest entry is
			// added at the end.
			foreach(string item in m_arrMRUList)
			{
				if(item == strFileName)
					return;
			}
			// When full, the oldest entry (index 0) is dropped. With a limit of 8 and 8 entries,
			// the 9th name removes the first. Only one entry is removed per add, so lowering the
			// limit does not shrink the list at once.
			if(m_arrMRUList.Count >= m_nMaxMRUSize)
				m_arrMRUList.RemoveAt(0);
			m_arrMRUList.Add(strFileName);
		}

        /// <summary>
        /// Adds a filename to the runs list
        /// </summary>
        /// <param name="strFileName"></param>
		public void AddRunsList(string strFileName)
		{
			foreach(string item in m_arrRunsList)
			{
				if(item == strFileName)
					return;
			}
			if(m_arrRunsList.Count >= m_nMaxRunsSize)
				m_arrRunsList.RemoveAt(0);
			m_arrRunsList.Add(strFileName);
		}

        /// <summary>
        /// Adds a template to the list of templates
        /// </summary>
        /// <param name="tranTemplOption"></param>
		public void AddTemplList(axTranTemplateOption tranTemplOption)
		{
			// Can be user and system.
			m_arrTemplList.Add(tranTemplOption);
		}

        /// <summary>
        /// Gets the enumerator over the MRU list
        /// </summary>
        /// <returns></returns>
		public IEnumerator GetMRUEnumerator()
		{
			return m_arrMRUList.GetEnumerator();
		}

        /// <summary>
        /// Gets the enumerator over the runs list
        /// </summary>
        /// <returns></returns>
		public IEnumerator GetRunsEnumerator()
		{
			return m_arrRunsList.GetEnumerator();
		}

        /// <summary>
        /// Gets the enumerator over the templates list
        /// </summary>
        /// <returns></returns>
		public IEnumerator GetTemplEnumerator()
		{
			return m_arrTemplList.GetEnumerator();
		}

        /// <summary>
        /// Gets the count of templates
        /// </summary>
		public int TemplCount
		{
			get
			{
				return m_arrTemplList.Count;
			}
		}

        /// <summary>
        /// Gets the template filename
        /// </summary>
        /// <param name="nindex">Index of the element in the templates list</param>
        /// <returns></returns>
		public string GetTemplateFileName(int nindex)
		{
			// Unlike GetMRUFileName, an index out of range throws.
			axTranTemplateOption Templ = (axTranTemplateOption)m_arrTemplList[nindex];
			return Templ.TemplateFileName;
		}

        /// <summary>
        /// Gets the principal object accessor for templates
        /// </summary>
        /// <param name="nindex">Index of the element in the list</param>
        /// <returns></returns>
		public axTranTemplateOption GetTemplate(int nindex)
		{
			return (axTranTemplateOption)m_arrTemplList[nindex];
		}

        /// <summary>
        /// Removes a template from the list
        /// </summary>
        /// <param name="nindex">Remove at this index</param>
		public void RemoveTemplList(int nindex)
		{
			m_arrTemplList.RemoveAt(nindex);
		}

        /// <summary>
        /// Sets and gets the main window width
        /// </summary>
		public int MainWndWidth
		{
			set
			{
				m_nMainWndWidth = value;
			}
			get
			{
				return m_nMainWndWidth;
			}
		}

        /// <summary>
        /// Sets and gets the main window height
        /// </summary>
		public int MainWndHeight
		{
			set
			{
				m_nMainWndHeight = value;
			}
			get
			{
				return m_nMainWndHeight;
			}
		}

        /// <summary>
        /// Sets and gets the main window x position
        /// </summary>
		public int MainWndPosX
		{
			set
			{
				m_nMainWndPosX = value;
			}
			get
			{
				return m_nMainWndPosX;
			}
		}

        /// <summary>
        /// Sets and gets the main window y position
        /// </summary>
		public int MainWndPosY
		{
			set
			{
				m_nMainWndPosY = value;
			}
			get
			{
				return m_nMainWndPosY;
			}
		}

        /// <summary>
        /// Sets and gets the main window splitter 1 x position
        /// </summary>
		public int Splitter1PosX
		{
			set
			{
				m_nSplitter1PosX = value;
			}
			get
			{
				return m_nSplitter1PosX;
			}
		}

        /// <summary>
        /// Sets and gets the main window splitter 2 x position
        /// </summary>
		public int Splitter2PosX
		{
			set
			{
				m_nSplitter2PosX = value;
			}
			get
			{
				return m_nSplitter2PosX;
			}
		}

        /// <summary>
        /// Sets and gets the main window splitter 3 x position
        /// </summary>
		public int Splitter3PosX
		{
			set
			{
				m_nSplitter3PosX = value;
			}
			get
			{
				return m_nSplitter3PosX;
			}
		}

	}

}
