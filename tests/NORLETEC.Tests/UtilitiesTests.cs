/*
 * Exercises the framework's utility classes against real local processes and files built on the
 * spot, so each test checks end-to-end behaviour rather than mocks. The mail and FTP tests launch
 * Python servers through Run, poll them with WaitFor until they are ready, and stop them when the
 * Server wrapper is disposed. The SMTP helpers share one output folder: the script writes each
 * received message there, and Messages reads them back in arrival order. The picklist and
 * empty-page tests write records into report files or compound files with helper builders, then
 * read them back through the converters and services under test. Every test puts its files under
 * _dir, which comes from ReportFileFixture.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using NORLETEC.Framework;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.Picklist;
using NORLETEC.Framework.ReportUtils;
using NORLETEC.Framework.Utilities;
using OpenMcdf;
using Xunit;

namespace NORLETEC.Tests
{
    public class UtilitiesTests : ReportFileFixture
    {
        #region servers

        /// <summary>
        /// Starts a child process with both output streams redirected and read asynchronously into
        /// empty handlers; draining the pipes keeps a chatty child from blocking once a pipe buffer
        /// fills.
        /// </summary>
        private static Process Run(string file, string args)
        {
            var info = new ProcessStartInfo(file, args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true };
            var process = Process.Start(info);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Polls up to 200 times, 50 ms apart, which is about 10 seconds, then asserts the
        /// condition once more so that a timeout fails with the given message.
        /// </summary>
        private static void WaitFor(Func<bool> condition, string what)
        {
            for (int i = 0; i < 200 && !condition(); i++)
                Thread.Sleep(50);
            Assert.True(condition(), what);
        }

        private static bool Listening(int port)
        {
            // A completed TCP connect counts as listening, while a refused connection surfaces as
            // SocketException and gives false.
            try { using (new TcpClient("127.0.0.1", port)) return true; }
            catch (SocketException) { return false; }
        }

        /// <summary>
        /// Ties a launched server's lifetime to a using block so the process is killed even when an
        /// assertion throws inside the block.
        /// </summary>
        private sealed class Server : IDisposable
        {
            public Process Process;
            public void Dispose()
            {
                // Kills only a process that is still running and waits up to 5 seconds for it to
                // go; InvalidOperationException from the Process calls is swallowed so that
                // disposal never masks the test's own failure.
                try { if (!Process.HasExited) { Process.Kill(); Process.WaitForExit(5000); } } catch (InvalidOperationException) { }
            }
        }

        // aiosmtpd (python3-aiosmtpd) on the given ports of 127.0.0.1: STARTTLS with a certificate made here,
        // AUTH user/secret; each message lands in outDir with the login in a first header line.
        private const string SmtpServerScript = @"import sys, os, ssl, time
from aiosmtpd.controller import Controller
from aiosmtpd.smtp import AuthResult
out, cert, key = sys.argv[1], sys.argv[2], sys.argv[3]
ctx = ssl.SSLContext(ssl.PROTOCOL_TLS_SERVER)
ctx.load_cert_chain(cert, key)
ctx.minimum_version = ssl.TLSVersion.TLSv1
ctx.set_ciphers('DEFAULT:@SECLEVEL=0')
def auth(server, session, envelope, mechanism, data):
    return AuthResult(success=(data.login, data.password) == (b'user', b'secret'), auth_data=data)
class Handler:
    async def handle_DATA(self, server, session, envelope):
        name = os.path.join(out, '%d.eml' % time.time_ns())
        login = session.auth_data.login.decode() if session.authenticated else '-'
        with open(name + '.tmp', 'wb') as f:
            f.write(('X-Test-Login: %s\r\n' % login).encode() + envelope.original_content)
        os.rename(name + '.tmp', name)
        return '250 OK'
for p in sys.argv[4:]:
    Controller(Handler(), hostname='127.0.0.1', port=int(p), tls_context=ctx, authenticator=auth, auth_require_tls=True).start()
open(os.path.join(out, 'ready'), 'w').close()
while True:
    time.sleep(60)
";

        private Server StartSmtp(string outDir, params int[] ports)
        {
            Directory.CreateDirectory(outDir);
            string script = Path.Combine(_dir, "smtp.py"), cert = Path.Combine(_dir, "cert.pem"), key = Path.Combine(_dir, "key.pem");
            File.WriteAllText(script, SmtpServerScript);
            // The certificate is valid for one day and openssl gets 60 seconds; a non-zero exit
            // fails the test before Python is started.
            using (var openssl = Run("openssl", string.Format("req -x509 -newkey rsa:2048 -nodes -days 1 -subj /CN=127.0.0.1 -keyout \"{0}\" -out \"{1}\"", key, cert)))
                Assert.True(openssl.WaitForExit(60000) && openssl.ExitCode == 0, "openssl made no certificate");
            var server = new Server { Process = Run("/usr/bin/python3", string.Format("\"{0}\" \"{1}\" \"{2}\" \"{3}\" {4}", script, outDir, cert, key, string.Join(" ", ports))) };
            // Checking HasExited as well lets a crashing server end the wait at once, instead of
            // waiting out the full 10 seconds.
            WaitFor(() => File.Exists(Path.Combine(outDir, "ready")) || server.Process.HasExited, "smtp server");
            Assert.False(server.Process.HasExited, "smtp server did not start");
            return server;
        }

        private static string[] Messages(string outDir, int count)
        {
            // Waits until at least count messages exist; the script renames each .tmp file only
            // after writing it, so every .eml seen here is complete.
            WaitFor(() => Directory.GetFiles(outDir, "*.eml").Length >= count, "messages");
            // Names are nanosecond timestamps, so ordering by name gives arrival order, and
            // mails[0] is the first message sent.
            return Directory.GetFiles(outDir, "*.eml").OrderBy(f => f).Select(File.ReadAllText).ToArray();
        }

        #endregion

        [Fact]
        public void EmailService_DeliversThroughEachOverload()
        {
            string outDir = Path.Combine(_dir, "mail");
            int port = FreePort();
            string attachment = Path.Combine(_dir, "report.txt");
            File.WriteAllText(attachment, "attached text");
            var service = new EmailService();
            // The callback is a process-wide static, so the old one is saved and restored in
            // finally; while it is replaced, any certificate is accepted, including the one made
            // in StartSmtp.
            var oldCallback = ServicePointManager.ServerCertificateValidationCallback;
            ServicePointManager.ServerCertificateValidationCallback = (s, c, ch, e) => true;
            // The first two overloads take no port: they use the SMTP default 25.
            using (StartSmtp(outDir, 25, port))
            try
            {
                // Each send is followed by Messages for the running count, so the next message
                // cannot arrive before this one and the order in mails is fixed.
                service.Send("127.0.0.1", "from@example.com", "to@example.com", "cc@example.com", null, "Plain", "First body", false);
                Messages(outDir, 1);
                // The recipient list has empty entries between and after the semicolons, and the
                // subject and body hold %key% placeholders filled from the dictionary.
                service.Send("127.0.0.1", "from@example.com", "to@example.com;;two@example.com;", null, null, "Order %id%", "Dear %name%,%br%done", false,
                    new Dictionary<string, string> { { "id", "42" }, { "name", "Ann" } });
                Messages(outDir, 2);
                // Only this overload carries a port and credentials, so it goes to the free port
                // and authenticates as user over STARTTLS.
                service.Send(new MessageContext
                {
                    SmtpHost = "127.0.0.1", Port = port, Username = "user", Password = "secret",
                    SendFrom = "from@example.com", SendTo = "to@example.com", Subject = "With file", Body = "See attached",
                    AttachmentFilenames = new[] { attachment }, Headers = new Dictionary<string, string> { { "X-Job", "7" } }
                });
                var mails = Messages(outDir, 3);
                Assert.Contains("Subject: Plain", mails[0]);
                Assert.Contains("cc@example.com", mails[0]);
                // The script prefixes '-' when the session was not authenticated, so the first
                // overload is shown to send without AUTH.
                Assert.StartsWith("X-Test-Login: -", mails[0]);
                Assert.Contains("Subject: Order 42", mails[1]);
                // %br% in the body comes out as CRLF, as this expected text shows.
                Assert.Contains("Dear Ann,\r\ndone", mails[1]);
                Assert.Contains("two@example.com", mails[1]);
                Assert.StartsWith("X-Test-Login: user", mails[2]);
                Assert.Contains("X-Job: 7", mails[2]);
                Assert.Contains("report.txt", mails[2]);
                // The attachment is checked by the Base64 form of its UTF-8 content, the encoding
                // expected in the MIME part.
                Assert.Contains(Convert.ToBase64String(Encoding.UTF8.GetBytes("attached text")), mails[2]);
            }
            finally
            {
                ServicePointManager.ServerCertificateValidationCallback = oldCallback;
            }
        }

        [Fact]
        public void EmailService_UsesThePortWithoutCredentials()
        {
            // Unlike the test above, Port is set but Username and Password are left out, and the
            // message must still go through on that port.
            string outDir = Path.Combine(_dir, "mail");
            int port = FreePort();
            using (StartSmtp(outDir, port))
            {
                new EmailService().Send(new MessageContext { SmtpHost = "127.0.0.1", Port = port, SendFrom = "a@example.com", SendTo = "b@example.com", Subject = "Ported", Body = "x" });
                Assert.Contains("Subject: Ported", Messages(outDir, 1)[0]);
            }
        }

        [Fact]
        public void FtpService_UploadsTheFile()
        {
            string root = Path.Combine(_dir, "ftproot"), local = Path.Combine(_dir, "upload.bin");
            Directory.CreateDirectory(root);
            // 5000 bytes of i*7 truncated to a byte give a repeating pattern with every byte
            // value, so a short or altered upload shows up in the comparison.
            var bytes = Enumerable.Range(0, 5000).Select(i => (byte)(i * 7)).ToArray();
            File.WriteAllBytes(local, bytes);
            int port = FreePort();
            using (new Server { Process = Run("/usr/bin/python3", string.Format("-m pyftpdlib -i 127.0.0.1 -p {0} -w -d \"{1}\" -u user -P secret", port, root)) })
            {
                WaitFor(() => Listening(port), "ftp server");
                new FtpService().UploadFile(new FtpContext { RequestUri = new Uri("ftp://127.0.0.1:" + port + "/put.bin"), Filename = local, Username = "user", Password = "secret" });
                string remote = Path.Combine(root, "put.bin");
                // The server may still be writing after UploadFile returns, so the test waits for
                // the file to reach full length before comparing bytes.
                WaitFor(() => File.Exists(remote) && new FileInfo(remote).Length == bytes.Length, "uploaded file");
                Assert.Equal(bytes, File.ReadAllBytes(remote));
            }
        }

        [Fact]
        public void SanitizeFileOrDirectoryName_DropsTraversalExecutableExtensionsAndNulls()
        {
            // Encoded slashes become '/', leading '..' segments go, the .bat part is dropped from
            // run.bat.txt, and the trailing %00 is removed.
            Assert.Equal("reports/run.txt", SecurityUtilities.SanitizeFileOrDirectoryName("..%2F..%2Freports%2Frun.bat.txt%00"));
            // Backslash paths keep their separator, while the traversal and the .exe part are
            // dropped in the same way.
            Assert.Equal(@"dir\setup.log", SecurityUtilities.SanitizeFileOrDirectoryName(@"..\dir\setup.exe.log"));
            Assert.Null(SecurityUtilities.SanitizeFileOrDirectoryName(null));
        }

        [Fact]
        public void NorletecFormsPoolConverter_ReadsPaksAndFormsAndDropsIncompleteForms()
        {
            string file = Path.Combine(_dir, "pool.xml");
            // The pool holds one pak with two forms plus three forms, where BAD has only a
            // shortName and must not appear in FormsPool.
            File.WriteAllText(file, @"<pool>
  <paksPool><pak><description>Residential</description><primaryForm>URAR</primaryForm>
    <pakForms><pakForm name='URAR' type='Main' order='1' replicatedCount='0'/><pakForm name='PHOTO' type='Replicated' order='2' replicatedCount='3'/></pakForms></pak></paksPool>
  <formsPool>
    <form name='URAR' type='Main'><shortName>URAR</shortName><longName>Uniform Report</longName><description>Main form</description><icon>Letters</icon><dataFolder>D</dataFolder><commandLine>-f</commandLine><search><term>urar</term><term>1004</term></search></form>
    <form name='MAP' type='Other'><shortName>Map</shortName><longName>Location Map</longName><description>d</description><icon>Map</icon><dataFolder/><commandLine/></form>
    <form name='BAD' type='Main'><shortName>Bad</shortName></form>
  </formsPool>
</pool>");
            var pool = new NorletecFormsPoolConverter().Convert(file);

            var pak = Assert.Single(pool.PaksPool);
            Assert.Equal("URAR", pak.PrimaryForm);
            // Each pakForm attribute maps to a property: name, type as Classification, order and
            // replicatedCount.
            Assert.Equal(new[] { "URAR:Main:1:0", "PHOTO:Replicated:2:3" }, pak.PakForms.Select(f => f.Name + ":" + f.Classification + ":" + f.Order + ":" + f.ReplicatedCount));
            Assert.Equal(new[] { "URAR", "MAP" }, pool.FormsPool.Select(f => f.Id));
            var urar = pool.FormsPool[0];
            // Type Main maps to FormClassifications.Main, icon text Letters maps to
            // StockFormIcon.Letter, and the search terms keep document order.
            Assert.Equal(FormClassifications.Main, urar.Classification);
            Assert.Equal(StockFormIcon.Letter, urar.Icon);
            Assert.Equal(new[] { "urar", "1004" }, urar.SearchTerms);
            Assert.Equal("Uniform Report", urar.LongName);
            // Type Other gives None, icon Map gives MapPage, and a form without a search element
            // gets an empty, non-null list.
            Assert.Equal(FormClassifications.None, pool.FormsPool[1].Classification);
            Assert.Equal(StockFormIcon.MapPage, pool.FormsPool[1].Icon);
            Assert.Empty(pool.FormsPool[1].SearchTerms);
        }

        [Fact]
        public void ImageResizer_FitsIntoTheBoundsAsWhenSays()
        {
            using (var wide = new Bitmap(1600, 800))
            using (var tall = new Bitmap(600, 1200))
            {
                var resizer = new ImageResizer();
                // Both results keep the 2:1 and 1:2 aspect ratios, giving 1600x800 to 796x398 and
                // 600x1200 to 298x596.
                Assert.Equal(new Size(796, 398), resizer.Resize(wide).Size);
                Assert.Equal(new Size(298, 596), resizer.Resize(tall).Size);
                resizer.ResizeWhen = ImageResizer.When.Never;
                // With When.Never the same instance is returned rather than a copy.
                Assert.Same(wide, resizer.Resize(wide));
                resizer.ResizeWhen = ImageResizer.When.Prompt;
                // With When.Prompt, Resize throws InvalidOperationException.
                Assert.Throws<InvalidOperationException>(() => resizer.Resize(wide));
            }
        }

        [Fact]
        public void LegacyImageConverter_ConvertsAPcxThroughTheNativeLibrary()
        {
            // Each pixel of the 5x3 image gets a distinct colour from its coordinates, so
            // AssertPixels can find swapped or shifted pixels.
            Func<int, int, Color> pixel = (x, y) => Color.FromArgb(255, x * 40, y * 60, (x + y) * 20);
            using (var converter = new NORLETECLegacyImageConverter())
            {
                using (var image = (Bitmap)converter.ConvertImage(Pcx.Make(5, 3, pixel, true)))
                    Pcx.AssertPixels(image, 5, 3, pixel);
                // Bytes that are not an image give null rather than an exception.
                Assert.Null(converter.ConvertImage(Encoding.ASCII.GetBytes("not an image")));
            }
        }

        [Fact]
        public void RtfUtilities_StripsAndWraps()
        {
            // Control words and the font table are dropped, but text inside a nested group such as
            // {\b bold} is kept; TrimEnd('\n') allows for a trailing newline in Strip's output.
            Assert.Equal("Hello bold world", RtfUtilities.Strip(@"{\rtf1\ansi{\fonttbl{\f0 Arial;}}\f0 Hello {\b bold} world}").TrimEnd('\n'));
            string rtf = RtfUtilities.Wrap("plain text");
            Assert.StartsWith(@"{\rtf", rtf);
            // Wrap followed by Strip gives back the original text.
            Assert.Equal("plain text", RtfUtilities.Strip(rtf).TrimEnd('\n'));
        }

        [Fact]
        public void TextParser_SplitsWordsAndFitsLines()
        {
            var parser = new TextParser();
            var words = parser.ParseWords("One two-three,\r\n  four\tfive");
            // Spaces, tabs, punctuation and line breaks each become their own one-character word,
            // and \r\n collapses into a single "\n".
            Assert.Equal(new[] { "One", " ", "two", "-", "three", ",", "\n", " ", " ", "four", "\t", "five" }, words.Select(w => w.Text));
            foreach (var word in words)
                word.Width = word.CharacterCount;
            // With a width of 8, "One two-" fills exactly 8, so "three" wraps; the "\n" ends a
            // line, the two spaces after it are dropped, and "five" does not fit after the 5
            // characters of "four\t".
            Assert.Equal(new[] { "One two-", "three,", "four\t", "five" }, parser.BuildLines(words, 8));
            // Each leading "\n" gives an empty line, and "abcdefghij", longer than the width of 4,
            // stays whole on one line.
            Assert.Equal(new[] { "", "", "abcdefghij" }, parser.BuildLines(parser.ParseWords("\n\nabcdefghij").Select(w => { w.Width = w.CharacterCount; return w; }).ToList(), 4));
        }

        #region picklists

        /// <summary>
        /// Builds one record: a zero ushort, a uint order, a ushort type, another zero ushort, a
        /// short label length, ASCII label bytes, a ushort data length and the data, all
        /// little-endian through BinaryWriter.
        /// </summary>
        private static byte[] PicklistRecord(uint order, ushort type, string label, byte[] data)
        {
            using (var ms = new MemoryStream())
            using (var w = new BinaryWriter(ms))
            {
                w.Write((ushort)0);
                w.Write(order);
                w.Write(type);
                w.Write((ushort)0);
                w.Write((short)label.Length);
                w.Write(Encoding.ASCII.GetBytes(label));
                w.Write((ushort)data.Length);
                w.Write(data);
                w.Flush();
                return ms.ToArray();
            }
        }

        private static byte[] Condition()
        {
            // The three records are stored out of order (2, 1, 3) so that sorting by order can be
            // checked; the Linked record's data is value/tag pairs split by NULs, "Yes" for
            // GARAGE.1 and empty for CARPORT.1.
            return PicklistRecord(2, 0, "Good", Encoding.ASCII.GetBytes("In good repair\0"))
                .Concat(PicklistRecord(1, 0, "Average", Encoding.ASCII.GetBytes("Typical")))
                .Concat(PicklistRecord(3, (ushort)PicklistType.Linked, "Both", Encoding.ASCII.GetBytes("Yes\0URAR\\GARAGE.1\0\0URAR\\CARPORT.1\0")))
                .ToArray();
        }

        [Fact]
        public void PicklistConverter_ReadsAReportFileWithLinkedItems()
        {
            string file = Path.Combine(_dir, "picks.rpd");
            using (var report = new ReportFile(file, LegacyOpenFlags.CreateReadWrite | LegacyOpenFlags.CreateAsRPD))
            {
                report.WriteAllBytes(@"\PICKLIST\GLOBALTAGS\CONDITION", Condition());
                // VIEW carries order int.MaxValue and an empty data block, while GLOBAL is written
                // but is expected to be missing from ItemLists.
                report.WriteAllBytes(@"\PICKLIST\GLOBALTAGS\VIEW", PicklistRecord(int.MaxValue, 0, "Street", new byte[0]));
                report.WriteAllBytes(@"\PICKLIST\GLOBALTAGS\GLOBAL", PicklistRecord(1, 0, "Never", new byte[0]));
            }
            var picklist = new PicklistConverter().Convert(file);

            Assert.Equal(new[] { "CONDITION", "VIEW" }, picklist.ItemLists.Select(l => l.TagName).OrderBy(n => n));
            // A field tag is matched to its list by the name before the instance suffix, so
            // condition.2 under URAR\SUBJECT finds CONDITION without regard to case.
            var items = picklist.GetItems(@"URAR\SUBJECT\condition.2").ToList();
            // Labels get an "order - " prefix and follow the order values 1, 2, 3, not the order
            // in which they were stored.
            Assert.Equal(new[] { "1 - Average", "2 - Good", "3 - Both" }, items.Select(i => i.ListLabel));
            // The trailing NUL of "In good repair" is dropped, and the linked record's own Data is
            // empty because its values go to LinkedItems.
            Assert.Equal(new[] { "Typical", "In good repair", "" }, items.Select(i => i.Data));
            Assert.Equal(new[] { @"URAR\GARAGE.1=Yes", @"URAR\CARPORT.1=" }, items[2].LinkedItems.Select(l => l.TagName + "=" + l.Data));
            // The int.MaxValue order written for VIEW reads back as 0.
            Assert.Equal(0u, picklist.GetItems(@"URAR\VIEW.1").Single().OrderValue);
        }

        [Fact]
        public void MsCompoundPicklistSource_ReadsAStructuredStorageFile()
        {
            // PicklistConverter's fallback source. The report-file source reads such a file as well here
            // (the report-file stand-in opens any compound file), so the converter never reaches it.
            string file = Path.Combine(_dir, "picks.pkl");
            // Builds the storage path PICKLIST\GLOBALTAGS\CONDITION with OpenMcdf, the same layout
            // the report files use for their picklists.
            using (var root = RootStorage.Create(file))
            {
                var tags = root.CreateStorage("PICKLIST").CreateStorage("GLOBALTAGS");
                using (var stream = tags.CreateStream("CONDITION"))
                {
                    var bytes = Condition();
                    stream.Write(bytes, 0, bytes.Length);
                }
            }
            using (var source = new MsCompoundPicklistSource(file))
            {
                Assert.Equal(new[] { "CONDITION" }, source.GetGlobalTags());
                // The stream bytes must come back unchanged, so the source parses nothing itself.
                Assert.Equal(Condition(), source.ReadGlobalTag("CONDITION"));
            }
        }

        #endregion

        #region empty pages

        /// <summary>
        /// Wraps the given pages in a form whose info carries only the id and the main-form flag.
        /// </summary>
        private static FormDefinition Form(string formId, bool isMain, params PageDefinition[] pages)
        {
            var form = new FormDefinition(new FormDefinitionInfo { FormId = formId, IsMain = isMain });
            foreach (var page in pages)
                form.Add(page);
            return form;
        }

        /// <summary>
        /// Takes alternating FieldFlags and tag pairs, so the argument count must be even; each
        /// pair becomes one field whose RawFlags holds the flag value.
        /// </summary>
        private static PageDefinition Page(params object[] flagsAndTags)
        {
            var page = new PageDefinition();
            for (int i = 0; i < flagsAndTags.Length; i += 2)
                page.Fields.Add(new FieldEle { RawFlags = (uint)(FieldFlags)flagsAndTags[i], TagName = (string)flagsAndTags[i + 1] });
            return page;
        }

        private static byte[] Png()
        {
            // A blank 4x3 PNG is enough image data for an image or drawing tag to count as
            // present.
            using (var bitmap = new Bitmap(4, 3))
                return CodeFormFactory.Encode(bitmap, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// Makes a report whose main form is R; with no text tags only the logo exists, and any
        /// text tag also adds a photo and a sketch drawing.
        /// </summary>
        private string Report(string name, params string[] textTags)
        {
            string file = Path.Combine(_dir, name);
            using (var report = new ReportFile(file, LegacyOpenFlags.CreateReadWrite))
            {
                report.DefaultConfigIniFile.MainForm = "R";
                // A logo never makes a photo page count.
                report.WriteTagData(@"PHOTO\COMPANY_LOGO.1", "LOGO", FieldFlags.Image, FieldFormat.Center);
                report.WriteAllBytes(@"\IMAGES\LOGO\IMAGE", Png());
                foreach (string tag in textTags)
                    report.WriteTagData(tag, "x");
                if (textTags.Length > 0)
                {
                    report.WriteTagData(@"PHOTO\PHOTO_1.1", "PIC1", FieldFlags.Image, FieldFormat.Center);
                    report.WriteAllBytes(@"\IMAGES\PIC1\IMAGE", Png());
                    report.WriteTagData(@"SKETCH\SKETCH.1", "SK.1", FieldFlags.Drawing, FieldFormat.Center);
                    report.WriteAllBytes(@"\DRAWINGS\WMF\SK.1", Png());
                }
            }
            return file;
        }

        [Fact]
        public void FormEmptyService_ChecksPagesByTheirStrategy()
        {
            const FieldFlags T = FieldFlags.Text;
            var sketch = Form("SKETCH", false, Page(FieldFlags.Drawing, @"SKETCH\SKETCH.1", T, @"SKETCH\TITLE.1"));
            var photo = Form("PHOTO", false, Page(FieldFlags.Image, @"PHOTO\COMPANY_LOGO.1", FieldFlags.Image, @"PHOTO\PHOTO_1.1", T, @"PHOTO\CAPTION.1"));
            var single = Form("CMT", false, Page(T, @"CMT\TEXT.1"));
            var dim = Form("DIM", false, Page(T, @"DIM\A.1", T, @"DIM\B.1"), Page(T, @"DIM\A.2", T, @"DIM\B.2"));
            var sales = Form("R", true, Page(T, @"R\COMP_SALES_1\GS_ADDRESS.1", T, @"R\X.1"), Page(T, @"R\COMP_SALES_4\GS_ADDRESS.1", T, @"R\Y.1"), Page(T, @"R\COMP_SALES_7\GS_ADDRESS.1", T, @"R\Z.1"));
            var rental = Form("RENT", false, Page(T, @"RENT\COMP_RENT_4\GR_ADDRESS.1", T, @"RENT\Y.1"));
            var lot = Form("LOT", false, Page(T, @"LOT\A.1", T, @"LOT\B.1"));
            var invoice = Form("INV2", false, Page(T, @"INVOICE\A.1", T, @"INVOICE\B.1"));
            var mc = Form("1004MC_2009", false, Page(T, @"1004MC_2009\A.1", T, @"1004MC_2009\B.1"));
            var other = Form("OTHER", false, Page(T, @"OTHER\A.1", T, @"OTHER\B.1"));
            // Each entry is a form and a page index; together they cover the sketch, photo,
            // single-field, dimension, sales, rental, lot, invoice and market-conditions pages.
            var pages = new[] { Tuple.Create(sketch, 0), Tuple.Create(photo, 0), Tuple.Create(single, 0), Tuple.Create(dim, 1), Tuple.Create(sales, 1), Tuple.Create(sales, 2), Tuple.Create(rental, 0), Tuple.Create(lot, 0), Tuple.Create(invoice, 0), Tuple.Create(mc, 0) };
            var service = new FormEmptyService();

            string empty = Report("empty.rpd");
            // Comparables of a form other than the main one are looked up under the main form R.
            string full = Report("full.rpd", @"CMT\TEXT.1", @"DIM\DIML_TOTAL.54", @"R\SUBJECT\GS_COMMENTS.2", @"R\COMP_SALES_9\GS_ADDRESS.1", @"R\COMP_RENT_5\GR_ADDRESS.1",
                @"LOT\LOT_DATE.1", @"INVOICE\INV_TOTAL.1", @"1004MC_2009\SUBJECT\NBHD_REO_EFFECT_CMNTS.1");
            using (var doc = new NorletecDocumentFactory(null).Create(empty))
            {
                var ctx = new PageNotEmptyStrategy.Context { Document = new NorletecDocumentPageNotEmptyStrategyReportDocument(doc) };
                // new bool[pages.Length] is all false, so on the logo-only report no listed page
                // may count as filled.
                Assert.Equal(new bool[pages.Length], pages.Select(p => service.IsPageNotEmpty(ctx, p.Item1.Pages[p.Item2], p.Item2)));
                // The first page of a dimension list, comparable 1 and pages no strategy claims are kept.
                Assert.True(service.IsPageNotEmpty(ctx, dim.Pages[0], 0) && service.IsPageNotEmpty(ctx, sales.Pages[0], 0) && service.IsPageNotEmpty(ctx, other.Pages[0], 0));
                // A form counts as empty when none of its pages is kept, while sales has page 0,
                // which is always kept.
                Assert.True(service.IsFormEmpty(ctx, lot) && service.IsFormEmpty(ctx, photo));
                Assert.False(service.IsFormEmpty(ctx, sales));
            }
            using (var doc = new NorletecDocumentFactory(null).Create(full))
            {
                var ctx = new PageNotEmptyStrategy.Context { Document = new NorletecDocumentPageNotEmptyStrategyReportDocument(doc) };
                // Sales page 2 holds COMP_SALES_7 but is kept because of COMP_SALES_9, and the
                // rental page holds COMP_RENT_4 but is kept because of COMP_RENT_5, so these
                // results depend on the strategy's own tag lookup rather than the page's field
                // tags.
                Assert.Equal(pages.Select(p => true), pages.Select(p => service.IsPageNotEmpty(ctx, p.Item1.Pages[p.Item2], p.Item2)));
                Assert.True(service.IsNotFormEmpty(ctx, lot));
            }
        }

        #endregion
    }
}
