using System;
using System.IO;
using System.Text;
using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Abstract axReader. Provides only a set of abstract methods
    /// and intecace to get to the buffer.
	/// </summary>
	public abstract class axReader : axAccessor
	{
		public abstract void Read();

		public axReader(axMapRoot mapRoot) : base(mapRoot)
		{}
	}

    #region --- axFileReader ---

    /// <summary>
    /// Summary description for axFileReader.
    /// </summary>
    public class axFileReader : axReader
    {
        string	m_strBuff;
        StreamReader m_srReadToEnd;

        private string[] m_arrFiles;
        private bool     m_bInit = false;
        private int      m_nFileCount = 0;

        public axFileReader(axMapFileMsg mapFile) : base(mapFile)
        {}

        /// <summary>
        /// DataPath is split at the last backslash into a directory and a file pattern, so
        /// "C:\in\*.edi" searches C:\in for *.edi. A path with no backslash makes Substring throw.
        /// </summary>
        private void InitFileList(axInputParams prInput, axMap map, axMapFileMsg mapFile)
        {
            string strDataPath = this.DetermineDataPath(prInput,map,mapFile);

            if (strDataPath == null || strDataPath.Length == 0)
                throw new axException("Data path not entered");
        
            int nIndex        = strDataPath.LastIndexOf("\\");
            string strDir     = strDataPath.Substring(0,nIndex);
            string strPattern = strDataPath.Substring(nIndex+1);

            m_arrFiles = System.IO.Directory.GetFiles(strDir,strPattern);

            // Finding no matching files is an error, not an empty run.
            if (m_arrFiles.Length == 0)
                throw new axException("No files found in input check the DataPath property");

            m_nFileCount = 0;
            m_bInit = true;
        }

        public override bool Open (axInputParams prInput, axTrans.Map.axMap map)
        {
            axMapFileMsg mapFile = (axMapFileMsg)m_mapRoot;

            // Each Open call moves on to the next matching file. False is returned once all files
            // have been used. The list is built only on the first call.
            if (mapFile.UseBuffer)
            {
                if (!m_bInit)
                    InitFileList(prInput,map,mapFile);

                if (m_nFileCount >= m_arrFiles.Length)
                    return false;

                FileStream	fsRead = File.OpenRead(m_arrFiles[m_nFileCount]);

                // Input is read as ASCII, so bytes above 127 become '?'.
                m_srReadToEnd = new StreamReader(fsRead,Encoding.ASCII);

                m_srReadToEnd.BaseStream.Seek(0,SeekOrigin.Begin);
                m_nFileCount ++;
            }

            return true;
        }

        public override void Read ()
        {
            axMapFileMsg mapFile	= (axMapFileMsg)m_mapRoot;
            m_strBuff					= m_srReadToEnd.ReadToEnd();

            // Every character in InternFilter is removed from the buffer. nStart marks the start
            // of the current kept run and nCount its length. The -1 followed by ++ restarts the
            // count after the removed character.
            if (mapFile.InternFilter != null && mapFile.InternFilter.Length > 0)
            {
                int nStart   = 0, nCount   = 0;
                StringBuilder sbPure = new StringBuilder();

                // fliter out the internal characters before playing with it
                for (int curPos = 0; curPos < m_strBuff.Length; curPos ++)
                {
                    for (int i=0; i<mapFile.InternFilter.Length; i++)
                        if (mapFile.InternFilter[i] == m_strBuff[curPos])
                        {
                            sbPure.Append(m_strBuff.Substring(nStart,nCount));
                            nStart = nStart + nCount + 1;
                            nCount = -1;
                            break;
                        }

                    nCount ++;
                }

                // The text after the last removed character is added here.
                sbPure.Append(m_strBuff.Substring(nStart,nCount));
                m_strBuff = sbPure.ToString();
            }
        }

        public override void Close ()
        {
            m_strBuff=null;
            m_srReadToEnd.Close();
        }

        // properties
        public int Length
        {
            get {return m_strBuff.Length;}
        }

        public string Buffer
        {
            get {return m_strBuff;}
        }
    }
    #endregion --- axFileReader ---

}
