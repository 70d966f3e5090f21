using System;
using System.IO;
using System.Text;
using axTrans.Exceptions;
using axTrans.Map;

namespace axTrans.Core
{
	/// <summary>
	/// Summary description for axWriter.
	/// </summary>
	public abstract class axWriter : axAccessor
	{
		public axWriter(axMapRoot mapRoot) : base(mapRoot)
		{
		}

		public abstract void Write();
	}

    #region --- axFileWriter ---
    public class axFileWriter : axWriter
    {
        string		m_strBuff;
        StreamWriter	m_srWrite;

        public axFileWriter(axMapFileMsg mapFile)
            : base(mapFile)
        {}

        /// <summary>
        /// When UseBuffer is false, no stream is created, and Write and Close will fail on the null
        /// writer.
        /// </summary>
        public override bool Open (axInputParams prInput, axTrans.Map.axMap map)
        {
            axMapFileMsg mapFile = (axMapFileMsg)m_mapRoot;

            // an exception will be thrown if there is no data buffer
            if (mapFile.UseBuffer)
            {
                string strDataPath = this.DetermineDataPath(prInput,map,mapFile);

                if (strDataPath.Length == 0)
                    throw new axException("Data path not entered");
            
                // FileMode.Create replaces any existing file. The file is opened without sharing.
                FileStream	fsWrite = new FileStream(strDataPath,FileMode.Create,FileAccess.Write, FileShare.None);
                m_srWrite					= new StreamWriter(fsWrite,Encoding.ASCII);
            }

            return true;
        }

        public override void Write()
        {
            // Buffer must be set before Write. The stream is flushed so the output reaches the
            // file even if an exception follows.
            m_srWrite.Write(m_strBuff);
            m_srWrite.Flush();
        }

        public override void Close ()
        {
            m_strBuff=null;
            m_srWrite.Close();
        }

        public string Buffer
        {
            set {m_strBuff = value;}
        }
    }
    #endregion
}
