using System;
using System.IO;
using System.Text;
using System.Data;
using System.Net;
using axTrans.Map;

namespace axTrans.Core
{
	public class axFileWriter : axWriter
	{
		private string m_strBuff;
      	private string m_strDataPath;
		StreamWriter m_srWrite = null;
		FileStream m_fsWrite = null;
        private axInputParams m_prInput;
        private axMap m_map;
        private axFTPClient m_ftpClient = null;

		public axFileWriter(axMapFileMsg mapFile) : base(mapFile)
		{
            
		}

        public string Buffer
        {
            set
            {
                m_strBuff = value;                
            }            
        }

        public override void Prepare(string strStatement)
        {            
        }
        
        public override void AddParameter(axMapObject mapObject, string strData)
        {
        }


        /// <summary>
        /// Reopen is executed after each record is written to the file
        /// The behaviour of this method is determined by special instruction
        /// and output data type. Also buffer is set to null.
        /// </summary>
        public override void Reopen()
        {
            // The previous file or FTP session is released before the next one replaces it.
            Close();            
            base.Reopen();
            axMapFileMsg mapFile = (axMapFileMsg)m_mapRoot;
            // Without UseBuffer nothing is opened, so a File or Ftp Write would find no stream or
            // client.
            if (mapFile.UseBuffer)
            {
                // data path can be temp buffer, file, HTTP or FTP
                string strDataPath = DetermineDataPath(m_prInput, m_map, mapFile);
                // The Buffer protocol needs no path, so it returns before the path check.
                if (m_enProtocol == axAccessProtocol.Buffer) return;
                if (strDataPath.Length == 0) throw new axTrans.Exceptions.axDataPathException("Data path not entered", 0);
                m_strDataPath = strDataPath;
                m_prInput.CurrentOutputFile = strDataPath;
                // Indicate current file name in the report for the success message
                m_prInput.ReportItem.SetOutputReport(m_map.FileName, m_mapRoot.Name, strDataPath); 

                if (m_enProtocol == axAccessProtocol.File)
                {
                    FileMode mode;
                    // Any other instruction uses Create, which empties an existing file.
                    if (m_mapRoot.SpecialInstruction == axSpecialInstruction.AppendToFile)
                        mode = FileMode.Append;
                    else
                        mode = FileMode.Create;
                            
                    // FileShare.None keeps other openers out while the record is written.
                    m_fsWrite = new FileStream(strDataPath, mode, FileAccess.Write, FileShare.None);

                    // For 8-bit output no StreamWriter is made, and Write writes bytes straight to
                    // m_fsWrite.
                    if (mapFile.Encoding == axEncoding.European_8bit)
                    {

                    }
                    else if (mapFile.Encoding == axEncoding.Unicode)
                        m_srWrite = new StreamWriter(m_fsWrite, Encoding.Unicode);
                    else if (mapFile.Encoding == axEncoding.ASCII_7bit)
                        m_srWrite = new StreamWriter(m_fsWrite, Encoding.ASCII);                    

                }
                else if (m_enProtocol == axAccessProtocol.Http)
                {
                }
                else if (m_enProtocol == axAccessProtocol.Ftp)
                {
                    // A new client is built on each Reopen. ParseString fills in host,
                    // credentials, path and file name, and login waits until the first upload.
                    m_ftpClient = new axFTPClient();
                    if (!m_ftpClient.ParseString(strDataPath))
                        throw new axTrans.Exceptions.axDataPathException("Malformed connection string for FTP " + strDataPath, 0);
                }
            }            
        }

        public override bool Open(axInputParams prInput, axMap map)
        {
            base.Open(prInput, map);
            m_prInput = prInput;
            m_map = map;
            return true;
        }

        private byte[] Convert(string strBuffer)
        {
            int nLength = strBuffer.Length;
            byte[] byteBuffer = new byte[nLength];
            for (int n =0;n < nLength; n++)
            {
                // Only the low byte of each char is kept, so U+20AC becomes 0xAC.
                byteBuffer[n] = (byte)strBuffer[n];
            }
              
            return byteBuffer;
        }
              
        public override void Write()
		{
            axMapFileMsg mapFile = (axMapFileMsg)m_mapRoot;
            if (m_enProtocol == axAccessProtocol.Buffer)
            {
                if (mapFile.Encoding == axEncoding.European_8bit)
                {
                    byte[] byteBuffer = Convert(m_strBuff);
                    // Each byte is appended back as a char, so 8-bit buffer output holds only
                    // chars up to 255.
                    foreach (byte b in byteBuffer) m_prInput.OutputBuffer.Append((char)b);
                }                    
                else
                    m_prInput.OutputBuffer.Append(m_strBuff);
            }            
            else if (m_enProtocol == axAccessProtocol.File)
            {
                if (mapFile.Encoding == axEncoding.European_8bit)
                {
                    byte[] byteBuffer = Convert(m_strBuff);
                    m_fsWrite.Write(byteBuffer, 0, byteBuffer.Length);                    
                    // Flushing after each record puts it on disk before the next one is written.
                    m_fsWrite.Flush();
                }
                else
                {                                        
                    m_srWrite.Write(m_strBuff);
                    m_srWrite.Flush();
                }
            }
            else if (m_enProtocol == axAccessProtocol.Http)
            {                
                // A new WebClient posts each record to the data path as form-encoded data, with
                // the bytes chosen by the map's encoding.
                WebClient client = new WebClient();
                client.Headers.Add("Content-Type","application/x-www-form-urlencoded");
                byte[] byteBuffer;
                if (mapFile.Encoding == axEncoding.European_8bit)
                    byteBuffer = Convert(m_strBuff);
                else if (mapFile.Encoding == axEncoding.Unicode)
                    byteBuffer = Encoding.Unicode.GetBytes(m_strBuff);
                else
                    byteBuffer = Encoding.ASCII.GetBytes(m_strBuff);

                client.UploadData(m_strDataPath, "POST", byteBuffer);
            }
            else if (m_enProtocol == axAccessProtocol.Ftp)
            {
                m_ftpClient.UploadData(m_ftpClient.GetRemoteFile(),m_strBuff);                
            }
		}        
        
        public override void Close()
        {
            if (m_enProtocol == axAccessProtocol.Buffer)
            {
                m_strBuff = null;
            } 
            else if (m_enProtocol == axAccessProtocol.File)
            {
                m_strBuff = null;
                // Closing the StreamWriter also closes the FileStream under it, and closing that
                // stream a second time is harmless.
                if (m_srWrite != null)
                    m_srWrite.Close();
                                
                if (m_fsWrite != null)
                    m_fsWrite.Close();
                                
            }
            else if (m_enProtocol == axAccessProtocol.Ftp)
            {
                if (m_ftpClient != null)
                    m_ftpClient.Close();
                
            }
        }

        public override void Commit()
        {

        }
    }
}
