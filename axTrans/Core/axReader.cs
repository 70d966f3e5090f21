/*
 * Loads each input as one string for the translators. On the first Open, axFileReader builds a
 * list of sources: an in-memory buffer, one HTTP address, FTP files filtered by name, or local
 * files matching a wildcard path. Open selects the current source and, for local files, opens a
 * stream. Read loads the whole content, applies the map's filter, remove and substitute rules, and
 * advances to the next source. Close releases the stream or FTP client and may delete the source,
 * and the calls run Open, Read, Close for each source.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using axTrans;
using axTrans.Map;
using axTrans.Exceptions;
using System.Net;
using System.Text.RegularExpressions;

namespace axTrans.Core
{
    public abstract class axReader : axAccessor
    {
        public abstract void Read();
        public abstract bool IsEOF();
        public axReader(axMapRoot mapRoot)
            : base(mapRoot) { }
    }

    public class axFileReader : axReader
    {
        private string m_strBuff = null;
        /// <summary>
        /// Sources to read, in order; m_nFileCount indexes the current one and only Read advances
        /// it.
        /// </summary>
        private string[] m_arrFiles = null;
        private string m_currFileName = null;
        private axFTPClient m_ftpClient = null;
        private StreamReader m_srReadToEnd = null;
        private FileStream m_frReadToEnd = null;
        /// <summary>
        /// Set once the source list is built; for the buffer, it also marks that its single pass
        /// has been handed out.
        /// </summary>
        private bool m_bInit = false;
        private int m_nFileCount = 0;

        public axFileReader(axMapFileMsg mapFile)
            : base(mapFile) { }

        /// <summary>
        /// Property that is used to get the length of an input file
        /// </summary>
        public int Length
        {
            get
            {
                // Valid only between Read and Close, since Close sets the buffer to null.
                return m_strBuff.Length;
            }
        }

        public string Buffer
        {
            get
            {
                return m_strBuff;
            }
        }

        public string CurrFileName
        {
            get
            {
                return m_currFileName;
            }
        }

        public override void Prepare(string strStatement)
        {
        }
 
        public override bool IsEOF()
        {
            return false;
        }

        private void InitFileList(axInputParams prInput, axMap map, axMapFileMsg mapFile)
        {
            string strPath = DetermineDataPath(prInput, map, mapFile);

            if (m_enProtocol == axAccessProtocol.Buffer)
            {
                // The buffer content is taken here, not in Read, which leaves it unchanged for
                // this protocol.
                m_strBuff = prInput.InputBuffer.ToString();
                m_arrFiles = new string[1];
                m_arrFiles[0] = strPath;

            }
            else if (m_enProtocol == axAccessProtocol.Http)
            {
                m_arrFiles = new string[1];
                m_arrFiles[0] = strPath;
            }
            else if (m_enProtocol == axAccessProtocol.Ftp)
            {
                m_ftpClient = new axFTPClient();
                // Keeps listed files whose name contains the remote file part, ignoring case, and
                // keeps all of them when that part is "/" or empty. Example: "ord" keeps
                // "ORDERS.EDI".
                if (m_ftpClient.ParseString(strPath))
                {
                    string[] arrFiles = m_ftpClient.GetFileList("");

                    ArrayList arrFlFilter = new ArrayList();
                    for (int i = 0; i < arrFiles.Length; i++)
                    {
                        string strFile = arrFiles[i];
                        string strFileUpper = strFile.ToUpper();
                        if (m_ftpClient.GetRemoteFile() == "/" || m_ftpClient.GetRemoteFile()=="" || strFileUpper.IndexOf(m_ftpClient.GetRemoteFile().ToUpper ()) >= 0)
                        {
                            arrFlFilter.Add(strFile);
                        }
                    }

                    m_arrFiles = new string[arrFlFilter.Count];
                    for (int i = 0; i < arrFlFilter.Count; i++)
                    {
                        m_arrFiles[i] = (string)arrFlFilter[i];
                    }

                    m_nFileCount = 0;
                    m_bInit = true;
                    prInput.FileList = m_arrFiles;
                }
                else throw new axDataPathException("Malformed connection string for FTP " + strPath, 0);
            }
            else
            {
                // The path is split at its last backslash into a directory and a file pattern:
                // "C:\in\*.edi" searches "C:\in\" for "*.edi".
                int nLastBackslash = strPath.LastIndexOf("\\");
                string strDir = strPath.Substring(0, nLastBackslash + 1);
                string strFile = strPath.Substring(nLastBackslash + 1);
                m_arrFiles = Directory.GetFiles(strDir, strFile);
                // An empty list throws only in manual mode; otherwise Open just returns false.
                if (m_arrFiles.Length == 0 && prInput.RuntimeMode == axRuntimeMode.Manual) throw new axDataPathException("No files found in input check the DataPath property", 0);

                m_nFileCount = 0;
                // The file and FTP branches mark the list as built. Buffer and HTTP rebuild it on
                // each Open.
                m_bInit = true;

                prInput.FileList = m_arrFiles;
            }
        }

        /// <summary>
        /// Returns whether there is a source to read. With UseBuffer false, nothing is prepared and
        /// it returns true.
        /// </summary>
        public override bool Open(axInputParams prInput, axMap map)
        {
            base.Open(prInput, map);

            axMapFileMsg mapFile = (axMapFileMsg)m_mapRoot;

            if (mapFile.UseBuffer == true)
            {
                if (m_bInit == false) InitFileList(prInput, map, mapFile);
                if (m_enProtocol == axAccessProtocol.Buffer)
                {
                    prInput.CurrentInputFile = "Internal Buffer";
                    prInput.ReportItem.SetInputReport(map.FileName, m_mapRoot.Name, "Internal Buffer");
                    // The buffer is offered once: the first Open returns true and later ones
                    // return false.
                    if (m_bInit == false)
                    {
                        m_bInit = true;
                        return true;
                    }
                    else return false;
                }


                if (m_enProtocol == axAccessProtocol.Buffer) return true;
                else if (m_nFileCount < m_arrFiles.Length)
                {
                    // Open does not advance m_nFileCount, so calling it again without Read selects
                    // the same source.
                    prInput.CurrentInputFile = m_arrFiles[m_nFileCount];
                    prInput.ReportItem.SetInputReport(map.FileName, m_mapRoot.Name, m_arrFiles[m_nFileCount]);
                    if (m_enProtocol == axAccessProtocol.File)
                    {
                        // 8-bit input is read as raw bytes and passed through Convert; Unicode
                        // uses UTF-16, and anything else uses ASCII. HTTP and FTP open nothing
                        // here and fetch their data in Read.
                        if (mapFile.Encoding == axEncoding.European_8bit) m_frReadToEnd = File.Open(m_arrFiles[m_nFileCount], FileMode.Open,FileAccess.Read);
                        else if (mapFile.Encoding == axEncoding.Unicode) m_srReadToEnd = new StreamReader(File.OpenRead(m_arrFiles[m_nFileCount]), System.Text.Encoding.Unicode);
                        else m_srReadToEnd = new StreamReader(File.OpenRead(m_arrFiles[m_nFileCount]), System.Text.Encoding.ASCII);
                    }
                    else if (m_enProtocol == axAccessProtocol.Ftp)
                    {

                    }
                }
                else return false;
            }

            return true;
        }

        private string ReadToEnd(axMapFileMsg mapFile)
        {
            if (mapFile.Encoding == axEncoding.European_8bit)
            {
                int nLen = (int)m_frReadToEnd.Length;
                byte[] bArr = new byte[nLen];
                m_frReadToEnd.Read(bArr, 0, nLen);
                return Convert(bArr); 
            }
            else return m_srReadToEnd.ReadToEnd();
        }

        /// <summary>
        /// Maps each byte to the char with the same numeric value, so byte 0xE9 becomes U+00E9.
        /// </summary>
        private string Convert(byte[] byteBuf)
        {
            int nLength = byteBuf.Length;
            System.Text.StringBuilder strBuffer = new System.Text.StringBuilder(nLength + 10);

            for (int i = 0; i < nLength; i++)
            {
                strBuffer.Append((char)byteBuf[i]);
            }
            return strBuffer.ToString(); 
        }

        

        public override void Reopen()
        {
            base.Reopen();
        }

        public override void Read()
        {
            m_currFileName = "";
            axMapFileMsg mapFile = (axMapFileMsg)m_mapRoot;

            if (m_enProtocol == axAccessProtocol.Buffer)
            {
            }
            else if (m_enProtocol == axAccessProtocol.Http)
            {
                WebClient wc = new WebClient();
                byte[] bArr = wc.DownloadData(m_arrFiles[m_nFileCount]);
                if (mapFile.Encoding == axEncoding.European_8bit) m_strBuff = Convert(bArr);
                else if (mapFile.Encoding == axEncoding.Unicode) m_strBuff = System.Text.Encoding.Unicode.GetString(bArr);
                else m_strBuff = System.Text.Encoding.ASCII.GetString(bArr);

            }
            else if (m_enProtocol == axAccessProtocol.Ftp)
            {
                m_strBuff = m_ftpClient.DownloadData(m_arrFiles[m_nFileCount]);
            }
            else m_strBuff = ReadToEnd(mapFile);

            // Deletes every character listed in InternFilter by copying the runs between them.
            // nBlock marks the start of the current run and nLen counts it; nLen is reset to -1 so
            // the following increment gives 0. Example: "AB\nC" with filter "\n" gives "ABC".
            if (mapFile.InternFilter != null && mapFile.InternFilter.Length > 0)
            {
                int nBlock = 0;
                int nLen = 0;
                StringBuilder newStr = new StringBuilder();
                for (int i = 0; i < m_strBuff.Length; i++)
                {
                    for (int j = 0; j < mapFile.InternFilter.Length; j++)
                    {
                        if (mapFile.InternFilter[j] == m_strBuff[i])
                        {
                            newStr.Append(m_strBuff.Substring(nBlock, nLen));
                            nBlock += nLen +1;
                            nLen = -1;
                            break;
                        }
                    }
                    nLen++;
                }
                newStr.Append(m_strBuff.Substring(nBlock, nLen));
                m_strBuff = newStr.ToString();
            }
            if (mapFile.InternRemove != null && mapFile.InternRemove.Length > 0)
            {
                // InternRemove is a regular expression, and every match is deleted.
                m_strBuff = Regex.Replace(m_strBuff, mapFile.InternRemove, "");
            }
            if (mapFile.InternSubstitute != null && mapFile.InternSubstitute.Length > 0)
            {
                // InternSubstitute is a comma-separated list of char=replacement pairs, and only
                // the first character before '=' is the key. The search for '=' starts at index 1,
                // so '=' itself can be a key, as in "==-". Items with no later '=' are ignored,
                // and a repeated key makes Hashtable.Add throw.
                char[] splitter = { ',' };
                string[] arrSubstitutions = mapFile.InternSubstitute.Split(splitter);

                Hashtable htSubstitute = new Hashtable();
                for (int i = 0; i < arrSubstitutions.Length; i++)
                {
                    string strSubstitute = arrSubstitutions[i];
                    int nPos = strSubstitute.IndexOf('=', 1);
                    if (nPos > 0)
                    {
                        string strChar = strSubstitute.Substring(0, nPos);
                        string strReplace = strSubstitute.Substring(nPos + 1);
                        if (strChar.Length > 0) htSubstitute.Add(strChar[0], strReplace);
                    }
                }
                StringBuilder newStr = new StringBuilder();
                for (int i = 0; i < m_strBuff.Length; i++)
                {
                    if (htSubstitute.ContainsKey(m_strBuff[i]))
                        newStr.Append(htSubstitute[m_strBuff[i]]);
                    else newStr.Append(m_strBuff[i]);
                }
                m_strBuff = newStr.ToString();
            }

            // The name is recorded only here, so Close deletes a source only after it has been
            // read.
            m_currFileName = m_arrFiles[m_nFileCount];
            m_nFileCount++;
        }

        /// <summary>
        /// Close the file
        /// </summary>
        public override void Close()
        {
            // Closes whichever stream Open created: the StreamReader if there is one, otherwise
            // the FileStream.
            m_strBuff = null;
            if (m_enProtocol == axAccessProtocol.File)
            {
                if (m_srReadToEnd == null) m_frReadToEnd.Close();
                else m_srReadToEnd.Close();
            }
            else if (m_enProtocol == axAccessProtocol.Ftp)
            {
                if (m_ftpClient != null) m_ftpClient.Close();
            }


            // With DeleteWhenDone, the source just read is deleted, either locally or on the FTP
            // server.
            if (m_mapRoot.SpecialInstruction == axSpecialInstruction.DeleteWhenDone && string.IsNullOrEmpty(m_currFileName) == false)
            {
                if (m_enProtocol == axAccessProtocol.File)
                {
                    if (File.Exists(m_currFileName)) File.Delete(m_currFileName);
                }
                else if (m_enProtocol == axAccessProtocol.Ftp)
                {
                    m_ftpClient.DeleteRemoteFile(m_currFileName);
                }

            }
            m_currFileName = "";

        }

        public override void Commit()
        { }

    }
}
