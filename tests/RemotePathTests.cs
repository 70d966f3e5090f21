/*
 * Runs text maps whose input or output data path is an FTP or HTTP address against servers on the
 * loopback interface, and drives the FTP client directly for logins, transfers, refusals and a
 * listing sent in pieces. One FTP server process is shared by the whole class through the xUnit
 * class fixture, so each test writes into its own files or folders under its root; HTTP tests
 * start their own listener per test. Every map built by SaveMap swaps two comma-separated fields,
 * so a passing run shows up as "b;a" text in the output file, the FTP folder or the POSTed body.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using axTrans.Core;
using axTrans.Exceptions;
using axTrans.Map;
using Xunit;

namespace axTrans.Tests
{
    // A local FTP server (pyftpdlib) on 127.0.0.1:21, the port axFTPClient uses, with a user made
    // for the tests; its folder is Root.
    public sealed class FtpServer : IDisposable
    {
        public const string User = "axtest";
        public const string Password = "axtest-pw";
        public readonly string Root = TestUtil.TempDir();
        readonly Process m_process;

        public FtpServer()
        {
            var psi = new ProcessStartInfo("/usr/bin/python3", "-m pyftpdlib -i 127.0.0.1 -p 21 -w -d \"" + Root + "\" -u " + User + " -P " + Password);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            m_process = Process.Start(psi);
            // The child's output and error are redirected and read asynchronously into empty
            // handlers, so a full pipe cannot block the server; the text itself is discarded.
            m_process.OutputDataReceived += (s, e) => { };
            m_process.ErrorDataReceived += (s, e) => { };
            m_process.BeginOutputReadLine();
            m_process.BeginErrorReadLine();
            // Polls up to 100 times at 100 ms, about ten seconds, until a TCP connect to port 21
            // succeeds; a server process that has already exited fails at once.
            for (int i = 0; i < 100; i++)
            {
                if (m_process.HasExited) throw new InvalidOperationException("pyftpdlib did not start on 127.0.0.1:21");
                try { using (var c = new TcpClient("127.0.0.1", 21)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new TimeoutException("pyftpdlib on 127.0.0.1:21");
        }

        public void Dispose()
        {
            // Kills the server if it is still running and waits up to five seconds for it to end.
            if (!m_process.HasExited) m_process.Kill();
            m_process.WaitForExit(5000);
        }
    }

    // A local HTTP server on 127.0.0.1 and a free port: answers GET with Body and keeps what a
    // POST sends.
    public sealed class HttpServer : IDisposable
    {
        /// <summary>
        /// Body is what every request is answered with; Received and ReceivedMethod are set by the
        /// serving thread and stay null until a request, for Received one with a body, arrives.
        /// </summary>
        public string Body = "";
        public string Received = null;
        public string ReceivedMethod = null;
        public readonly string Url;
        readonly HttpListener m_listener = new HttpListener();

        public HttpServer()
        {
            // Binding to port 0 lets the system pick a free port, which is read back and released
            // so the HttpListener prefix can use it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(Url);
            m_listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        void Serve()
        {
            try
            {
                // Handles one request at a time until the listener is closed; GetContext then
                // throws, and the empty catch ends the thread quietly.
                while (true)
                {
                    HttpListenerContext ctx = m_listener.GetContext();
                    ReceivedMethod = ctx.Request.HttpMethod;
                    if (ctx.Request.HasEntityBody)
                        using (var sr = new StreamReader(ctx.Request.InputStream, Encoding.ASCII)) Received = sr.ReadToEnd();
                    byte[] answer = Encoding.ASCII.GetBytes(Body);
                    ctx.Response.ContentLength64 = answer.Length;
                    ctx.Response.OutputStream.Write(answer, 0, answer.Length);
                    ctx.Response.Close();
                }
            }
            catch (Exception) { }
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }

    // Roots whose DataPath names an FTP or HTTP place, run as xtranrun runs a map.
    public class RemotePathTests : IClassFixture<FtpServer>
    {
        readonly FtpServer m_ftp;
        readonly string m_ftpUrl = "ftp://" + FtpServer.User + ":" + FtpServer.Password + "@127.0.0.1";

        public RemotePathTests(FtpServer ftp)
        {
            m_ftp = ftp;
        }

        // A text map: input records "a,b\n" become output records "b;a\n".
        static string SaveMap(string dir, string input, string output, axSpecialInstruction outInstruction)
        {
            // Input records end at a line feed and field A at a comma, so B takes the rest of the
            // record; the output writes B first, ended by ';', then A, and the two AddMapping
            // calls tie each input field to its same-named output field.
            var map = new axMap();
            var inRoot = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            inRoot.Name = "In";
            inRoot.RootType = axRootType.Input;
            inRoot.DataPath = input;
            var inSeg = new axMapSegment();
            inSeg.Name = "Rec";
            inSeg.InternEndTag1 = "\n";
            var inA = new axMapElement(); inA.Name = "A"; inA.InternEndTag1 = ",";
            var inB = new axMapElement(); inB.Name = "B";
            inSeg.Add(inA); inSeg.Add(inB);
            inRoot.Add(inSeg);

            var outRoot = new axMapFileMsg(axSourceType.File, axTransType.Txt);
            outRoot.Name = "Out";
            outRoot.RootType = axRootType.Output;
            outRoot.DataPath = output;
            outRoot.SpecialInstruction = outInstruction;
            var outSeg = new axMapSegment();
            outSeg.Name = "Rec";
            outSeg.InternEndTag1 = "\n";
            var outB = new axMapElement(); outB.Name = "B"; outB.InternEndTag1 = ";";
            var outA = new axMapElement(); outA.Name = "A";
            outSeg.Add(outB); outSeg.Add(outA);
            outRoot.Add(outSeg);
            inA.AddMapping(outA.Id);
            inB.AddMapping(outB.Id);
            map.Add(inRoot);
            map.Add(outRoot);
            // Returns the saved file's path; RunMap loads it back from disk, so the map also goes
            // through a save and a load.
            string file = Path.Combine(dir, "map.xmp");
            axMapFile.Save(file, map);
            return file;
        }

        // As xtranrun runs a map: load, input stage, output stage, then the licence refusal.
        static void RunMap(string mapFile)
        {
            TestUtil.RunJob(axMapFile.Load(mapFile));
        }

        // The file branch of axFileReader splits the local path at backslashes.
        static string LocalInput(string dir, string name, string text)
        {
            File.WriteAllText(Path.Combine(dir, name), text);
            return Path.Combine(dir, name).Replace("/", "\\");
        }

        [Fact]
        public void FtpInputReadsEveryFileWhoseNameHoldsThePatternIntoItsOwnOutput()
        {
            string dir = TestUtil.TempDir();
            Directory.CreateDirectory(Path.Combine(m_ftp.Root, "in"));
            File.WriteAllText(Path.Combine(m_ftp.Root, "in", "ord1.dat"), "a1,b1\n");
            File.WriteAllText(Path.Combine(m_ftp.Root, "in", "ORD2.dat"), "a2,b2\n");
            File.WriteAllText(Path.Combine(m_ftp.Root, "in", "inv3.dat"), "a3,b3\n");

            // The data path ends in the name fragment "ord"; ORD2.dat is read as well, so the
            // match ignores case, while inv3.dat is left out. %InputFileName% is replaced per
            // input file, giving one output per matched file.
            RunMap(SaveMap(dir, m_ftpUrl + "/in/ord", Path.Combine(dir, "%InputFileName%.out"), axSpecialInstruction.None));

            Assert.Equal("b1;a1\n", File.ReadAllText(Path.Combine(dir, "ord1.dat.out")));
            Assert.Equal("b2;a2\n", File.ReadAllText(Path.Combine(dir, "ORD2.dat.out")));
            Assert.False(File.Exists(Path.Combine(dir, "inv3.dat.out")));
        }

        [Fact]
        public void FtpOutputUploadsTheTranslation()
        {
            string dir = TestUtil.TempDir();
            Directory.CreateDirectory(Path.Combine(m_ftp.Root, "out"));

            RunMap(SaveMap(dir, LocalInput(dir, "in.txt", "a1,b1\n"), m_ftpUrl + "/out/res.txt", axSpecialInstruction.None));

            // The translation lands under the server root at the path given in the output URL.
            Assert.Equal("b1;a1\n", File.ReadAllText(Path.Combine(m_ftp.Root, "out", "res.txt")));
        }

        [Fact]
        public void FtpClientReportsTheServersRefusals()
        {
            File.WriteAllText(Path.Combine(m_ftp.Root, "here.dat"), "x");
            var badLogin = new axFTPClient("ftp://" + FtpServer.User + ":wrong@127.0.0.1/here.dat");
            Assert.StartsWith("Authentication failed.", Assert.Throws<IOException>(() => badLogin.GetFileList("")).Message);

            var client = new axFTPClient(m_ftpUrl + "/missing.dat");
            var ex = Assert.Throws<IOException>(() => client.DownloadData(client.GetRemoteFile()));
            Assert.Contains("No such file", ex.Message);
            // A refused download leaves its local file free.
            string local = Path.Combine(TestUtil.TempDir(), "missing.dat");
            Assert.Contains("No such file", Assert.Throws<IOException>(() => client.Download("missing.dat", local)).Message);
            // FileShare.None fails with IOException if any handle to the file is still open, and
            // FileMode.Open needs the file to exist, so this line passes only if the refused
            // download created the file and let it go.
            new FileStream(local, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();
            client.Close();
        }

        [Fact]
        public void FtpClientDownloadsUploadsAndMakesFolders()
        {
            string dir = TestUtil.TempDir();
            File.WriteAllText(Path.Combine(m_ftp.Root, "short.dat"), "abc");
            // The local copy starts longer than the remote one, so the check below also shows that
            // Download truncates the old text rather than writing over it in place.
            File.WriteAllText(Path.Combine(dir, "short.dat"), "0123456789");
            // Carriage return and line feed bytes in the middle check that the upload keeps bytes
            // exactly as they are.
            File.WriteAllBytes(Path.Combine(dir, "bin.dat"), new byte[] { 1, 13, 10, 2 });
            var client = new axFTPClient(m_ftpUrl + "/x");
            client.Upload(Path.Combine(dir, "bin.dat"), false);
            client.Download("short.dat", Path.Combine(dir, "short.dat"));
            client.Mkdir("made");
            client.Close();
            Assert.Equal("abc", File.ReadAllText(Path.Combine(dir, "short.dat")));
            Assert.Equal(new byte[] { 1, 13, 10, 2 }, File.ReadAllBytes(Path.Combine(m_ftp.Root, "bin.dat")));
            Assert.True(Directory.Exists(Path.Combine(m_ftp.Root, "made")));
        }

        // A server on another loopback port whose listing comes in two parts.
        [Fact]
        public void FtpListingInPartsIsReadWhole()
        {
            // A scripted server: both listeners take free loopback ports, the control one answers
            // the client's commands line by line and the data one carries the listing.
            var control = new TcpListener(IPAddress.Loopback, 0);
            var data = new TcpListener(IPAddress.Loopback, 0);
            control.Start(); data.Start();
            int dataPort = ((IPEndPoint)data.LocalEndpoint).Port;
            new Thread(() =>
            {
                try
                {
                    using (Socket c = control.AcceptSocket())
                    {
                        var commands = new StreamReader(new NetworkStream(c), Encoding.ASCII);
                        Action<string> reply = r => c.Send(Encoding.ASCII.GetBytes(r + "\r\n"));
                        reply("220 ready");
                        commands.ReadLine(); reply("230 logged in");
                        // The passive reply gives the data port as high byte and low byte; port
                        // 40000, for example, is sent as 156,64.
                        commands.ReadLine(); reply("227 Entering Passive Mode (127,0,0,1," + (dataPort >> 8) + "," + (dataPort & 255) + ")");
                        using (Socket d = data.AcceptSocket())
                        {
                            commands.ReadLine(); reply("150 listing");
                            d.Send(Encoding.ASCII.GetBytes("a.dat\r\n"));
                            // The pause makes the two names arrive in separate reads, so the
                            // client must keep reading until the data socket closes.
                            Thread.Sleep(300);
                            d.Send(Encoding.ASCII.GetBytes("b.dat\r\n"));
                        }
                        // 226 is sent only after the using block above has closed the data socket.
                        reply("226 done");
                        commands.ReadLine(); reply("221 bye");
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
            var client = new axFTPClient("ftp://127.0.0.1/x");
            // Points the client at the scripted control port instead of 21.
            client.SetRemotePort(((IPEndPoint)control.LocalEndpoint).Port);
            Assert.Equal(new[] { "a.dat", "b.dat" }, client.GetFileList(""));
            client.Close();
            control.Stop(); data.Stop();
        }

        [Fact]
        public void HttpInputGetsTheDataPath()
        {
            string dir = TestUtil.TempDir();
            string output = Path.Combine(dir, "out.txt");
            using (var http = new HttpServer())
            {
                http.Body = "a1,b1\n";
                RunMap(SaveMap(dir, http.Url + "in.txt", output, axSpecialInstruction.None));
                // The input was fetched with GET; the output file is checked after the server is
                // disposed, once the map run has finished writing it.
                Assert.Equal("GET", http.ReceivedMethod);
            }
            Assert.Equal("b1;a1\n", File.ReadAllText(output));
        }

        [Fact]
        public void HttpOutputPostsTheTranslation()
        {
            string dir = TestUtil.TempDir();
            using (var http = new HttpServer())
            {
                RunMap(SaveMap(dir, LocalInput(dir, "in.txt", "a1,b1\n"), http.Url + "post", axSpecialInstruction.None));
                Assert.Equal("POST", http.ReceivedMethod);
                Assert.Equal("b1;a1\n", http.Received);
            }
        }
    }
}
