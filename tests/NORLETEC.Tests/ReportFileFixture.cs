using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using NORLETEC.Framework.FileSystem;
using NORLETEC.RapidFileX.Interop;

namespace NORLETEC.Tests
{
    /// <summary>
    /// A test class's own temporary folder, made for each test and deleted after it.
    /// </summary>
    public abstract class TempFolderFixture : IDisposable
    {
        protected readonly string _dir = Path.Combine(Path.GetTempPath(), "nl-test-" + Guid.NewGuid().ToString("N"));

        protected TempFolderFixture()
        {
            Directory.CreateDirectory(_dir);
        }

        public virtual void Dispose()
        {
            try { Directory.Delete(_dir, true); } catch (IOException) { }
        }

        /// <summary>A port of 127.0.0.1 that no one listens on.</summary>
        protected static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }

    /// <summary>
    /// A temporary folder with a report path in it; the test passes the report-file library's
    /// licence check by setting the stand-in's switch here.
    /// </summary>
    public abstract class ReportFileFixture : TempFolderFixture
    {
        protected readonly string _path;

        protected ReportFileFixture()
        {
            RapidFileClass.AcceptLicenseInTests = true;
            _path = Path.Combine(_dir, "test.rpt");
        }

        protected ReportFile Create()
        {
            return new ReportFile(_path, LegacyOpenFlags.CreateReadWrite);
        }
    }
}
