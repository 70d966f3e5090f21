/*
 * Talks to an FTP server over raw TCP sockets. Login opens the control connection, and SendCommand
 * writes one command line and stores the reply in m_reply and its code in m_retValue for the
 * caller to check. Each transfer first opens a passive data socket through CreateDataSocket, then
 * sends the transfer command, moves the bytes, closes the data socket and reads the completion
 * reply. Host, port, credentials, path and file name come from ParseString or the setters and must
 * be set before the first Login. Most public operations log in lazily. All calls share the reply
 * fields and one 512-byte buffer.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace axTrans.Core
{
	public class axFTPClient
	{
		public axFTPClient()	{Init();}
		public axFTPClient(string connectString) {Init();ParseString(connectString);}
        public bool ParseString(string connectString)
        {
            // Text shorter than six characters could not hold the scheme and would make Substring
            // throw.
            if (connectString.Length < 6) return false;
            string ftp = connectString.Substring(0,6);
            if (!ftp.StartsWith("ftp://")) return false;
            string strCon = connectString.Substring(6);
            int nLastSlash = strCon.LastIndexOf("/");
            if (nLastSlash > -1)
            {
                m_remoteFile = strCon.Substring(nLastSlash+1);
                strCon = strCon.Substring(0,nLastSlash);
            }
            else
                return false;

            // The first slash left starts the remote path, which keeps its leading slash, as in
            // "/dir/sub". Without a slash the path keeps its earlier value, "." after Init.
            int nFirstSlash = strCon.IndexOf("/");
            if (nFirstSlash > -1)
            {
                m_remotePath = strCon.Substring(nFirstSlash);
                strCon = strCon.Substring(0,nFirstSlash);
            }
            
            int nAt = strCon.IndexOf("@");
            // With no '@', nAt is -1 and the whole remaining text becomes the host, keeping the
            // default user and password.
            m_remoteHost = strCon.Substring(nAt + 1);
            // Only an '@' after at least one character sets the credentials. For "user:pw" the
            // user is "user" and the password is "pw", while "user" alone gets an empty password.
            if (nAt > 0)
            {
                strCon = strCon.Substring(0,nAt);                
                int nColon = strCon.IndexOf(":");
                if (nColon > -1)
                {
                    m_remotePass = strCon.Substring(nColon + 1);
                    m_remoteUser = strCon.Substring(0,nColon);
                }
                else
                {
                    m_remotePass = "";
                    m_remoteUser = strCon;
                }
            }
            return true;
        }		

		void Init()
		{			
			// Defaults used when ParseString or the setters give no value. A path of "." makes
			// Login's Chdir do nothing.
			m_remoteHost = "localhost";
			m_remotePath = ".";
			m_remoteUser = "anonymous";
			m_remotePass = "test@ftp.example";
			m_remotePort = 21;
			m_remoteFile = "";
			m_debug = false;
			m_loggedIn = false;
		}

		public void SetRemoteFile(string remoteFile)			{	m_remoteFile = remoteFile;	}
		public string GetRemoteFile()	{	return m_remoteFile;	}
		public void SetRemoteHost(string remoteHost)			{	m_remoteHost = remoteHost;	}
		public string GetRemoteHost() {	return m_remoteHost;	}
		public void SetRemotePort(int remotePort)				{	m_remotePort = remotePort;	}
		public int GetRemotePort()	{	return m_remotePort;	}
		public void SetRemotePath(string remotePath)			{	m_remotePath = remotePath;	}
		public string GetRemotePath() {	return m_remotePath;	}
		public void SetRemoteUser(string remoteUser)	{	m_remoteUser = remoteUser;	}
		public void SetRemotePass(string remotePass)			{	m_remotePass = remotePass;	}

		public string[] GetFileList(string mask)
		{
			if(!m_loggedIn)
			{
				Login();
			}			
			// The passive data socket must be connected before NLST, because the server sends the
			// listing on it.
			Socket cSocket = CreateDataSocket();			
			SendCommand("NLST " + mask);			
			// 150 or 125 means the server opened or is using the data connection for the listing.
			// A 226 read together with it ends the reply, as a short transfer can be done first.
			if(!(m_retValue == 150 || m_retValue == 125 || m_retValue == 226))
			{
				throw new IOException(m_reply.Substring(4));
			}			
			m_mes = "";			
			while(true)
			{
				// Receive returns 0 when the server closes the data connection. That last read
				// appends nothing.
				int bytes = cSocket.Receive(buffer, buffer.Length, 0);
				m_mes += ASCII.GetString(buffer, 0, bytes);
				// The listing ends when the server closes the data connection.
				if(bytes <= 0)
				{
					break;
				}
			}
			// Names come one per line, each ending in CRLF; the line ends are not part of the names.
			char[] seperator ={'\r', '\n'};
			string[] mess = m_mes.Split(seperator, StringSplitOptions.RemoveEmptyEntries);			
            
			cSocket.Close();
			// When the 150 came alone, the 226 that ends the transfer is still waiting on the
			// control connection.
			if(m_retValue != 226) ReadReply();
            
			if(m_retValue != 226)
			{
				throw new IOException(m_reply.Substring(4));
			}
			return mess;
		}

		public long GetFileSize(string fileName)
		{
			if(!m_loggedIn)
			{
				Login();
			}
			SendCommand("SIZE " + fileName);
			long size = 0;
			if(m_retValue == 213)
			{
				// A reply of "213 1234" yields 1234. long.Parse accepts the '\r' that ReadLine
				// leaves at the end as trailing white space.
				size = long.Parse(m_reply.Substring(4));
			}
			else
			{
				throw new IOException(m_reply.Substring(4));
			}
			return size;
		}
		
		public void Login()
		{
			// IPv4 only; a host made of digits and dots is parsed directly, any other name uses
			// its first IPv4 DNS address.
			m_clientSocket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);
            IPAddress ipAddress;
            // Any host made only of digits and dots is treated as a literal address.
            if (IsIPAddress())
                ipAddress = IPAddress.Parse(m_remoteHost);
            else
                ipAddress = Array.Find(Dns.GetHostEntry(m_remoteHost).AddressList, a => a.AddressFamily == AddressFamily.InterNetwork);
			IPEndPoint ep = new IPEndPoint(ipAddress, m_remotePort); 			
			try
			{
				m_clientSocket.Connect(ep);				
			}
			catch(Exception)
			{
				throw new IOException("Couldn't connect to remote server");
			}			
			// The server's greeting must be code 220 before any command is sent.
			ReadReply();
			if(m_retValue != 220)
			{
                this.Close();
				throw new IOException(m_reply.Substring(4));
			}
			
			SendCommand("USER " + m_remoteUser);
			// A 331 reply asks for a password. A 230 reply means the user is already logged in, so
			// PASS is skipped.
			if(!(m_retValue == 331 || m_retValue == 230))
			{
				Cleanup();
				throw new IOException(m_reply.Substring(4));
			}
			if(m_retValue != 230)
			{
				SendCommand("PASS " + m_remotePass);
				// A 202 reply means the server needs no password.
				if(!(m_retValue == 230 || m_retValue == 202))
				{
					Cleanup();
					throw new IOException(m_reply.Substring(4));
				}
			}
			// The flag is set before Chdir, so Chdir does not call Login again.
			m_loggedIn = true;			
			Chdir(m_remotePath);
		} 
        
		public void SetBinaryMode(bool mode)
		{
			if(mode)
			{
				SendCommand("TYPE I");
			}
			else
			{
				SendCommand("TYPE A");
			}
			if(m_retValue != 200)
			{
				throw new IOException(m_reply.Substring(4));
			}
		}

		public void Download(string remFileName, bool resume)
		{
			// An empty local name makes the three-argument overload use the remote name.
			Download(remFileName, "", resume);
		}
		
		public void Download(string remFileName, string locFileName)
		{
			Download(remFileName, locFileName, false);
		}
		
		public void Download(string remFileName, string locFileName, bool resume)
		{
			if(!m_loggedIn)
			{
				Login();
			}
			SetBinaryMode(true);			
			if(locFileName.Equals(""))
			{
				locFileName = remFileName;
			}
			// The file is created if missing, so that opening it with FileMode.Open below cannot
			// fail for that reason.
			if(!File.Exists(locFileName))
			{
				Stream st = File.Create(locFileName);
				st.Close();
			}			
			// The file is opened without truncation so that a resume keeps what is there; once
			// RETR is accepted it is cut to the offset the transfer starts from.
			FileStream output = new FileStream(locFileName, FileMode.Open);			
            // The order is PASV, then REST, then RETR. REST must come before RETR for the server
            // to start at the offset.
            Socket cSocket = CreateDataSocket();
			long offset = 0;			
			if(resume)
			{
				// The local length is the resume point. If the server does not answer REST with
				// 350, the download starts again from 0. With a 1000-byte local file and a 350
				// reply, writing starts at byte 1000.
				offset = output.Length;
				if(offset > 0)
				{
					SendCommand("REST " + offset);
					if(m_retValue != 350)
					{
						offset = 0;
					}
				}
				if(offset > 0)
				{
					output.Seek(offset, SeekOrigin.Begin);
				}
			}
			try
			{
				SendCommand("RETR " + remFileName);
				// As in DownloadData, the 226 of a short transfer may come with the 150.
				if(!(m_retValue == 150 || m_retValue == 125 || m_retValue == 226))
				{
					throw new IOException(m_reply.Substring(4));
				}			
				// With an offset of 0 this empties the file before the new data is written.
				output.SetLength(offset);
				while(true)
				{
					m_bytes = cSocket.Receive(buffer, buffer.Length, 0);				
					output.Write(buffer, 0, m_bytes);				
					if(m_bytes <= 0)
					{
						break;
					}
				}
			}
			finally
			{
				// The file and the data socket are closed even when RETR is refused or a receive
				// fails.
				output.Close();
				if(cSocket.Connected)
				{
					cSocket.Close();
				}
			}
			if(m_retValue != 226) ReadReply();
			// A 250 reply is accepted as well as 226.
			if(!(m_retValue == 226 || m_retValue == 250))
			{
				throw new IOException(m_reply.Substring(4));
			}
		}

        public string DownloadData(string remFileName)
        {
            if(!m_loggedIn)
            {
                Login();
            }           
            StringBuilder sb = new StringBuilder();
            // Names ending in .txt, in any case, are fetched in ASCII mode, and all others in
            // binary.
            if(remFileName.ToUpper().EndsWith(".TXT"))
                SetBinaryMode(false);
            else
                SetBinaryMode(true);
            Socket cSocket = CreateDataSocket();            
            SendCommand("RETR " + remFileName);
            // As in GetFileList, the 226 of a short transfer may come with the 150.
            if(!(m_retValue == 150 || m_retValue == 125 || m_retValue == 226))
            {
                // The data socket is closed before the exception so it does not stay open.
                cSocket.Close();
                throw new IOException(m_reply.Substring(4));
            }			
            while(true)
            {
                m_bytes = cSocket.Receive(buffer, buffer.Length, 0);				
                if (m_bytes <= 0)
                {
                    break;
                }
                // Each byte becomes one char through Convert, so binary data keeps its byte values
                // in the string.
                sb.Append(Convert(buffer, m_bytes));
            }            
            if(cSocket.Connected)
            {
                cSocket.Close();
            }			
            if(m_retValue != 226) ReadReply();
            if(!(m_retValue == 226 || m_retValue == 250))
            {
                throw new IOException(m_reply.Substring(4));
            }
            return sb.ToString();
        }

        private string Convert(byte[] byteBuf, int nlen)
        {
            // Each byte becomes the char with the same code. For example, 0xE9 becomes U+00E9.
            StringBuilder stb = new StringBuilder(nlen+10);
            for (int n=0;n < nlen; n++)
            {
                stb.Append((char)byteBuf[n]);
            }
            return stb.ToString();
        }

        private byte[] Convert(string strBuffer)
        {
            int nLength = strBuffer.Length;
            byte[] byteBuffer = new byte[nLength];
            for (int n =0;n < nLength; n++)
            {
                // Only the low 8 bits of each char are kept in the default unchecked context.
                // U+0141 becomes 0x41, and chars up to 255 round-trip with the other Convert.
                byteBuffer[n] = (byte)strBuffer[n];
            }
              
            return byteBuffer;
        }

        public void UploadData(string fileName, string strData)
		{
			if(!m_loggedIn) 
			{
				Login();
			}
			if(fileName.ToUpper().EndsWith(".TXT"))
				SetBinaryMode(false);
			else
				SetBinaryMode(true);

			Socket cSocket = CreateDataSocket();
			// Only the file-name part is sent, so the file lands in the server's current
			// directory, which Login's Chdir sets.
			SendCommand("STOR " + Path.GetFileName(fileName));
			if(!(m_retValue == 125 || m_retValue == 150))
			{
				throw new IOException(m_reply.Substring(4));
			}            
            // One byte is sent per char, so the count equals the string length.
            cSocket.Send(Convert(strData), strData.Length, 0);
            
			if(cSocket.Connected)
			{
				cSocket.Close();
			}			
			// The server sends its completion reply only after the data socket is closed, so
			// ReadReply must come after Close.
			ReadReply();
			if(!(m_retValue == 226 || m_retValue == 250))
			{
				throw new IOException(m_reply.Substring(4));
			}
		}
        
		public void Upload(string fileName, bool resume)
		{
			if(!m_loggedIn) 
			{
				Login();
			}
			SetBinaryMode(true);
			// PASV is sent before SIZE and REST so the data socket is ready when STOR is accepted.
			Socket cSocket = CreateDataSocket();			
			long offset = 0;
			if(resume)
			{
				try
				{
					SetBinaryMode(true);
					// Any failure to read the remote size, such as a missing file, falls back to a
					// full upload from 0.
					offset = GetFileSize(fileName);
				}
				catch(Exception)
				{
					offset = 0;
				}
			}
			if(offset > 0)
			{
				SendCommand("REST " + offset);
				if(m_retValue != 350)
				{
					offset = 0;
				}
			}
			SendCommand("STOR " + Path.GetFileName(fileName));
			if(!(m_retValue == 125 || m_retValue == 150))
			{
				throw new IOException(m_reply.Substring(4));
			}            
			FileStream input = new FileStream(fileName, FileMode.Open);			
			if(offset != 0)
			{
				// The bytes already on the server are skipped. If the server holds 4096 bytes of a
				// 10000-byte file, REST 4096 is sent and 5904 bytes follow.
				input.Seek(offset, SeekOrigin.Begin);
			}            
			while((m_bytes = input.Read(buffer, 0, buffer.Length)) > 0)
			{
				cSocket.Send(buffer, m_bytes, 0);
			}			
			input.Close();			
			if(cSocket.Connected)
			{
				cSocket.Close();
			}			
			ReadReply();
			if(!(m_retValue == 226 || m_retValue == 250))
			{
				throw new IOException(m_reply.Substring(4));
			}
		}

		public void DeleteRemoteFile(string fileName)
		{
			if(!m_loggedIn)
			{
				Login();
			}
			SendCommand("DELE " + fileName);
			if(m_retValue != 250)
			{
				throw new IOException(m_reply.Substring(4));
			}
		}

		public void RenameRemoteFile(string oldFileName, string newFileName)
		{
			if(!m_loggedIn)
			{
				Login();
			}
			// RNFR must get 350 before RNTO names the new file.
			SendCommand("RNFR " + oldFileName);
			if(m_retValue != 350)
			{
				throw new IOException(m_reply.Substring(4));
			}
            			
			SendCommand("RNTO " + newFileName);
			if(m_retValue != 250)
			{
				throw new IOException(m_reply.Substring(4));
			}
		}
		
		public void Mkdir(string dirName)
		{
			if(!m_loggedIn)
			{
				Login();
			}
			SendCommand("MKD " + dirName);
			// Both 257, meaning the path was created, and 250 count as success.
			if(!(m_retValue == 257 || m_retValue == 250))
			{
				throw new IOException(m_reply.Substring(4));
			}
		}

		public void Rmdir(string dirName)
		{
			if(!m_loggedIn)
			{
				Login();
			}
			SendCommand("RMD " + dirName);
			if(m_retValue != 250)
			{
				throw new IOException(m_reply.Substring(4));
			}
		}

		public void Chdir(string dirName)
		{
			// A "." skips both CWD and login.
			if(dirName.Equals("."))
			{
				return;
			}
			if(!m_loggedIn)
			{
				Login();
			}
			SendCommand("CWD " + dirName);			
			if(m_retValue != 250)
			{				
				throw new IOException(m_reply.Substring(4));
			}
			// The path is remembered only after the server accepts it.
			m_remotePath = dirName;
		}

		public void Close()
		{
			if(m_clientSocket != null)
			{
				// QUIT is sent only while a control socket exists, and its reply is read before
				// Cleanup closes the socket.
				SendCommand("QUIT");
			}
			Cleanup();
		}
		
		public void SetDebug(bool debug) 	{	m_debug = debug;	}

		void ReadReply()
		{
			// m_mes is cleared so that ReadLine starts from fresh control text.
			m_mes = "";
			m_reply = ReadLine();
			// The first three characters are the reply code. int.Parse throws if they are not
			// digits.
			m_retValue = int.Parse(m_reply.Substring(0, 3));
		}
		
		void Cleanup()
		{
			if(m_clientSocket != null)
			{
				m_clientSocket.Close();
				// The socket is set to null so that Close will not send QUIT again, and the flag
				// is cleared so the next operation logs in anew.
				m_clientSocket = null;
			}
			m_loggedIn = false;
		}


        bool IsIPAddress()
        {
            string strHost = m_remoteHost;
            for (int n=0; n < strHost.Length; n++)
            {
                char c = strHost[n];
                if (!(c == '.' || Char.IsNumber(c)))
                    return false;
            }
            return true;
        }

		string ReadLine()
		{						
			while(true)
			{
				// Reading stops at the first chunk shorter than the 512-byte buffer. A reply of
				// exactly 512 bytes waits for more data.
				m_bytes = m_clientSocket.Receive(buffer, buffer.Length, 0);
				m_mes += ASCII.GetString(buffer, 0, m_bytes);
				if(m_bytes < buffer.Length)
				{
					break;
				}
			}
			char[] seperator = {'\n'};
			// Text ending in "\n" leaves an empty last piece, so the line before it is the latest
			// full line. For "220-Hi\r\n220 Ready\r\n" this picks "220 Ready\r", which keeps its
			// '\r'.
			string[] mess = m_mes.Split(seperator);			
			if(m_mes.Length > 2)
			{
				m_mes = mess[mess.Length - 2];
			}
			else 
			{
				m_mes = mess[0];
			}						
			// A '-' after the code marks a multi-line reply. Reading continues with m_mes holding
			// only the last line, until a line with a space after its code arrives.
			if(!m_mes.Substring(3, 1).Equals(" "))
			{
				return ReadLine();
			}						
			return m_mes;
		}
		
		void SendCommand(string command)
		{
			// Each command ends in CRLF and is sent as ASCII.
			Byte[] bcommand = Encoding.ASCII.GetBytes((command + "\r\n").ToCharArray());                         
			m_clientSocket.Send(bcommand, bcommand.Length, 0);
			// Every command reads exactly one reply, so m_retValue always refers to the last
			// command sent.
			ReadReply();
		}
		
		Socket CreateDataSocket()
		{
			SendCommand("PASV");
			if(m_retValue != 227)
			{
				throw new IOException(m_reply.Substring(4));
			}
			int index1 = m_reply.IndexOf('(');
			int index2 = m_reply.IndexOf(')');
			string ipData = m_reply.Substring(index1+1, index2-index1-1);
			int[] parts = new int[6];			
			int len = ipData.Length;
			int partCount = 0;
			string buf = "";
			char ch;
			// Each character must be a digit or a comma, and a space inside the brackets throws.
			// Each comma, or the end of the text, stores the number collected so far. A seventh
			// number overflows parts and ends in the IOException below.
			for(int i=0; i<len && partCount<=6; i++)
			{
				ch = char.Parse(ipData.Substring(i, 1));
				if(char.IsDigit(ch))
					buf += ch;
				else if(ch != ',')				
				{
                    throw new IOException("Malformed PASV reply: " + m_reply);
				}
				if(ch == ',' || i+1 == len)
				{
					try
					{
						parts[partCount++] = int.Parse(buf);
						buf = "";
					}
					catch(Exception)
					{
						throw new IOException("Malformed PASV reply: " + m_reply);
					}
				}
			}						
			string ipAddress = parts[0] + "." + parts[1] + "." + 
					parts[2] + "." + parts[3];				
			int port = (parts[4] << 8) + parts[5];							
            Socket ds = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp);			
			IPEndPoint ep = new IPEndPoint(IPAddress.Parse(ipAddress), port);			
            try
			{
				ds.Connect(ep);
			}
            catch(Exception)
            {
				throw new IOException("Can't connect to remote server");
			}
			return ds;
		}		

		static int BLOCK_SIZE = 512;
		Socket m_clientSocket;
		string m_remoteHost;
		string m_remotePath;
		string m_remoteUser;
		string m_remotePass;		
		string m_mes;
		string m_remoteFile;
		int m_remotePort;
		int m_bytes;
		int m_retValue;
		bool m_debug;
		bool m_loggedIn;
		string m_reply;
		/// <summary>
		/// The buffer is shared by control reads and data transfers, so no two operations may run
		/// at once on one instance.
		/// </summary>
		byte[] buffer = new byte[BLOCK_SIZE];
		Encoding ASCII = Encoding.ASCII;
        
		}
}
