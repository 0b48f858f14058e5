/*
 * Gives the tests a temporary machine and a local download server. TestMachine points windir at a
 * temporary Windows folder, empties the data folder and resets a few general settings, and builds
 * zip driver packages and MD5s in memory. DownloadServer serves byte arrays over HTTP on a
 * loopback port from a background thread. Because these folders, the environment variable and the
 * settings are shared by the whole process, the assembly attribute below runs the tests one at a
 * time.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using LorneLio.Base;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LorneLio.Tests
{
    /// <summary>
    /// A clean machine for each test: an empty data folder, and the Windows folder in a temporary
    /// folder, where the run settings put the registry too.
    /// </summary>
    public static class TestMachine
    {
        public static readonly string Root = Path.Combine(Path.GetTempPath(), "LorneLio.Tests");
        public static readonly string Windows = Path.Combine(Root, "Windows");

        /// <summary>
        /// Runs before any TestMachine member is first used, so once a test touches Root, Windows
        /// or Reset, code reading windir finds the temporary folder.
        /// </summary>
        static TestMachine()
        {
            Environment.SetEnvironmentVariable("windir", Windows);
        }

        public static void Reset()
        {
            // Deletes both folders with their contents, then recreates them empty, with an INF
            // folder under Windows.
            foreach (string folder in new[] { GlobalObjects.GetDataFolder(), Windows })
            {
                if (Directory.Exists(folder))
                {
                    Directory.Delete(folder, true);
                }
            }
            Directory.CreateDirectory(GlobalObjects.GetDataFolder());
            Directory.CreateDirectory(Path.Combine(Windows, "INF"));
            // Clears the last scan status, turns automatic restore points on and empties the
            // driver download base URL, so no test sees settings another left.
            GlobalObjects.GENERAL_SETTINGS.LastScanStatus = null;
            GlobalObjects.GENERAL_SETTINGS.AutoRestorePoint = true;
            GlobalObjects.GENERAL_SETTINGS.urlDriverDownloadBase = string.Empty;
        }

        /// <summary>The MD5 of the bytes as hex, as a driver list gives it.</summary>
        public static string Md5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                // BitConverter gives uppercase pairs joined by dashes, e.g. bytes 0x0A 0xFF become
                // "0A-FF", which becomes "0AFF".
                return BitConverter.ToString(md5.ComputeHash(data)).Replace("-", "");
            }
        }

        /// <summary>A zip package holding the named files.</summary>
        public static byte[] Zip(params KeyValuePair<string, byte[]>[] files)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                // leaveOpen keeps the stream usable after the archive is disposed; disposing
                // writes the archive's directory, so ToArray must come after this using.
                using (ZipArchive zip = new ZipArchive(ms, ZipArchiveMode.Create, true))
                {
                    foreach (KeyValuePair<string, byte[]> file in files)
                    {
                        using (Stream s = zip.CreateEntry(file.Key).Open())
                        {
                            s.Write(file.Value, 0, file.Value.Length);
                        }
                    }
                }
                return ms.ToArray();
            }
        }

        public static KeyValuePair<string, byte[]> Text(string name, string text)
        {
            return new KeyValuePair<string, byte[]>(name, Encoding.ASCII.GetBytes(text));
        }

        /// <summary>
        /// A driver package: an INF naming the hardware id, a catalog (PKCS #7 signed data when
        /// signed) and a driver file.
        /// </summary>
        public static byte[] DriverPackage(string name, string hardwareId, bool signedCatalog)
        {
            byte[] catalog = signedCatalog
                ? new byte[] { 0x30, 0x82, 0x00, 0x0D, 0x06, 0x09, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x07, 0x02, 0xA0, 0x00 }
                : Encoding.ASCII.GetBytes("unsigned catalog");
            // The INF has a [Version] section, names <name>.cat as its catalog and lists the
            // hardware id under [Models].
            return Zip(Text(name + ".inf", "[Version]\r\nSignature=\"$WINDOWS NT$\"\r\nCatalogFile=" + name + ".cat\r\n[Models]\r\n%Device%=Install," + hardwareId + "\r\n"),
                new KeyValuePair<string, byte[]>(name + ".cat", catalog),
                Text(name + ".sys", "driver"));
        }
    }

    /// <summary>
    /// A download server on this machine: serves files by path, honours Range requests, and can
    /// fail the first requests it gets.
    /// </summary>
    public sealed class DownloadServer : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
        public readonly ConcurrentQueue<string> Requests = new ConcurrentQueue<string>();
        public int FailFirst;
        public readonly string BaseUrl;

        public DownloadServer()
        {
            // Port 0 lets the system pick a free loopback port, which is read and released for
            // HttpListener to take.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = "http://127.0.0.1:" + port;
            listener.Prefixes.Add(BaseUrl + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext throws once Dispose closes the listener, which ends the thread.
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string range = context.Request.Headers["Range"];
                // Every request is recorded, failed ones included, e.g. "/partial.zip
                // bytes=1000-".
                Requests.Enqueue(context.Request.Url.AbsolutePath + (range == null ? "" : " " + range));
                byte[] data;
                // With FailFirst 1 the first request drops it to 0 and fails, the second to -1 and
                // is served. The failure is decided before the path lookup, so it hits any path.
                bool fail = Interlocked.Decrement(ref FailFirst) >= 0;
                if (fail || !Files.TryGetValue(context.Request.Url.AbsolutePath, out data))
                {
                    context.Response.StatusCode = fail ? 500 : 404;
                    context.Response.Close();
                    continue;
                }
                // Reads an open-ended range: "bytes=1000-" loses its first six characters and the
                // trailing dash, leaving 1000.
                int from = range == null ? 0 : int.Parse(range.Substring(6).TrimEnd('-'));
                if (from > 0)
                {
                    context.Response.StatusCode = 206;
                    // For 200000 bytes from 1000 this is "bytes 1000-199999/200000" with 199000
                    // bytes sent; without a range, or from 0, the whole file goes with status 200.
                    context.Response.AddHeader("Content-Range", string.Format("bytes {0}-{1}/{2}", from, data.Length - 1, data.Length));
                }
                context.Response.ContentLength64 = data.Length - from;
                context.Response.OutputStream.Write(data, from, data.Length - from);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
