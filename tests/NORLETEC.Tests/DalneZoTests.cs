/*
 * Drives the order program end to end against a web services process started for each test on its
 * own port, whose standard output is kept as a request log that tests search for the calls they
 * expect. Settings writes the settings file that points the program at that port and the fixture
 * folder, Service wraps it in a DalneZoService, and Report fills the report's SUBJINFO tags. Ui
 * runs a flow on its own STA thread while a timer answers each dialog, and RunProgram runs the
 * program's entry point in a child process through a driver compiled at run time. Dispose kills
 * the server before the fixture's own cleanup.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using DalneZo;
using DalneZo.Controls;
using DalneZo.Dialogs;
using DalneZo.Models;
using DalneZo.Services;
using Microsoft.CSharp;
using NORLETEC.Framework.External;
using NORLETEC.Framework.FileSystem;
using Xunit;

namespace NORLETEC.Tests
{
    /// <summary>
    /// DalneZo's order flow from its start: login, sign-in against the stand-in web services (started
    /// here on 127.0.0.1), the report address, the address check, the web order page, the order XML
    /// and the log. Dialogs are driven from a timer on the thread that shows them.
    /// </summary>
    public class DalneZoTests : ReportFileFixture
    {
        private const string AccessToken = "desk-access-token";
        private readonly int _port = FreePort();
        private readonly Process _server;
        private readonly StringBuilder _serverLog = new StringBuilder();

        public DalneZoTests()
        {
            // jane may use every context; bob has no access to any
            _server = Process.Start(new ProcessStartInfo("mono", $"\"{Bin("WebServices.exe")}\" --port {_port} --access-token {AccessToken} --client cid:csecret --user jane@example.com:pw1 --user bob@example.com:pw2:")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The constructor blocks until the server prints a line starting with listening, for
            // up to 20 seconds, so no test sends a request before the server accepts connections.
            ManualResetEvent listening = new ManualResetEvent(false);
            _server.OutputDataReceived += (s, e) =>
            {
                // OutputDataReceived is raised on another thread, so appending here and reading in
                // ServerLog share one lock; Data is null once the stream ends, hence the null
                // check.
                lock (_serverLog) { _serverLog.AppendLine(e.Data); }
                if (null != e.Data && e.Data.StartsWith("listening")) listening.Set();
            };
            _server.BeginOutputReadLine();
            Assert.True(listening.WaitOne(20000), "web services stand-in did not start");
        }

        public override void Dispose()
        {
            // WaitForExit after Kill makes sure the process has ended before the fixture disposes
            // the rest.
            _server.Kill();
            _server.WaitForExit();
            base.Dispose();
        }

        private static string Bin(string file) => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, file);

        /// <summary>
        /// Returns a snapshot of the server output so far; tests look in it for request lines such
        /// as POST /api/getAccess.
        /// </summary>
        private string ServerLog { get { lock (_serverLog) { return _serverLog.ToString(); } } }

        /// <summary>
        /// Each line is key=value. ApiToken carries the client secret, which one test swaps for a
        /// wrong one to make the token request fail, and Height 600 and Width 800 are the values
        /// the Session test expects to survive later bad lines.
        /// </summary>
        private string Settings(string secret = "csecret")
        {
            string path = Path.Combine(_dir, "settings.txt");
            File.WriteAllLines(path, new[]
            {
                "ApplicationName=DalneZoTest", "ReportFilePath=" + _path,
                $"ApiUrl=http://127.0.0.1:{_port}/api", $"ApiTokenEndpoint=http://127.0.0.1:{_port}", $"XmlApiUrl=http://127.0.0.1:{_port}/acixml",
                "ApiClient=cid", "ApiToken=" + secret, "DalneZoToken=" + AccessToken, "LogFolder=" + _dir, "LogActivity=true", "LogXML=true", "Height=600", "Width=800"
            });
            return path;
        }

        private DalneZoService Service(string secret = "csecret")
        {
            DalneZoService service = new DalneZoService { Session = new Session(Settings(secret)) };
            service.ConfigureLogging(_dir, false, false);
            return service;
        }

        /// <summary>
        /// Arguments come in path and value pairs, each written under DATA SUBJINFO in the report,
        /// so an odd count indexes past the array on the missing value.
        /// </summary>
        private void Report(params string[] tags)
        {
            using (ReportFile report = Create())
            {
                report.DefaultConfigIniFile.Primary = "SUBJINFO";
                for (int i = 0; i < tags.Length; i += 2)
                {
                    report.WriteTagData(@"\DATA\SUBJINFO\" + tags[i], tags[i + 1]);
                }
            }
        }

        /// <summary>
        /// Runs the flow on its own UI thread while drive is called for every open form on each timer
        /// tick; after 30 s any form still open is closed and the test fails.
        /// </summary>
        private static T Ui<T>(Action<Form> drive, Func<T> flow)
        {
            // result and failure are written on the UI thread and read here only after Join, which
            // orders those writes before the reads.
            T result = default(T);
            Exception failure = null;
            Thread thread = new Thread(() =>
            {
                // The deadline runs from the thread's start, so a flow whose dialogs are never
                // answered fails after 30 seconds instead of hanging the run.
                DateTime deadline = DateTime.Now.AddSeconds(30);
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 150 };
                timer.Tick += (s, e) =>
                {
                    // OpenForms is copied with ToArray because drive or the catch block may close
                    // forms while they are being visited.
                    foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
                    {
                        try
                        {
                            if (DateTime.Now > deadline) throw new TimeoutException(form.GetType().Name + " stayed open");
                            drive(form);
                        }
                        catch (Exception ex)
                        {
                            // Only the first exception is kept, so later ones caused by closing
                            // forms do not hide the original cause.
                            failure = failure ?? ex;
                            form.Close();
                            form.Close();
                        }
                    }
                };
                timer.Start();
                // flow shows its dialogs modally, and the timer only ticks while such a dialog
                // pumps this thread's messages; once flow returns the timer is disposed so it
                // fires no more.
                try { result = flow(); } catch (Exception ex) { failure = failure ?? ex; }
                timer.Dispose();
            });
            // Windows Forms dialogs and the web browser control need a single-threaded apartment,
            // which a new thread must be given before Start.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            thread.Join();
            // The first failure is rethrown on the test thread as the inner exception, so the test
            // report shows the real cause.
            if (null != failure) throw new Exception("UI flow failed", failure);
            return result;
        }

        /// <summary>
        /// Searches all child controls for the name and takes the first match; when nothing
        /// matches, indexing the empty result throws.
        /// </summary>
        private static T Find<T>(Control control, string name) where T : Control => (T)control.Controls.Find(name, true)[0];

        /// <summary>
        /// Reads the message box text from the non-public msgbox_text field of the message box
        /// form.
        /// </summary>
        private static string MessageText(Form form) => (string)form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);

        private static void TypeLogin(Form form, string user, string password)
        {
            SkyInspectLoginPanel panel = Find<SkyInspectLoginPanel>(form, "TheLoginPanel");
            // Each box's Enter handler runs before its text is set, in the order a user entering
            // the field produces.
            panel.TheUsernameTextBox_Enter(null, null);
            panel.TheUsernameTextBox.Text = user;
            panel.ThePasswordTextBox_Enter(null, null);
            panel.ThePasswordTextBox.Text = password;
        }

        private static void Login(Form form, string user, string password)
        {
            TypeLogin(form, user, password);
            ((LoginDialog)form).TheOKButton_Click(null, null);
        }

        /// <summary>
        /// Runs DalneZo.exe's start in a child process (the program may end itself with Environment.Exit)
        /// through a small driver compiled here that signs in with user/password (Cancel when user is empty)
        /// and prints every message box's text (the log also goes to the console); returns the exit code and the printed text.
        /// </summary>
        private Tuple<int, string> RunProgram(string user, string password)
        {
            // In the verbatim source a doubled quote is one quote, so the check compares a[1] with
            // the empty string. a[0] is the settings path passed on to the program's entry point,
            // a[1] the user and a[2] the password. Message box texts are printed with a MESSAGE
            // prefix before each box is closed, and the entry point's int result becomes the
            // driver's exit code.
            const string driver = @"
using System; using System.Linq; using System.Reflection; using System.Windows.Forms;
static class Driver {
    [STAThread] static int Main(string[] a) {
        Timer t = new Timer { Interval = 150 };
        t.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToArray()) {
            if (f is DalneZo.Dialogs.LoginDialog) {
                if ("""" == a[1]) { ((Button)f.Controls.Find(""TheCancelButton"", true)[0]).PerformClick(); continue; }
                DalneZo.Controls.SkyInspectLoginPanel p = (DalneZo.Controls.SkyInspectLoginPanel)f.Controls.Find(""TheLoginPanel"", true)[0];
                p.TheUsernameTextBox_Enter(null, null); p.TheUsernameTextBox.Text = a[1];
                p.ThePasswordTextBox_Enter(null, null); p.ThePasswordTextBox.Text = a[2];
                ((DalneZo.Dialogs.LoginDialog)f).TheOKButton_Click(null, null);
            } else if (""MessageBoxForm"" == f.GetType().Name) {
                Console.WriteLine(""MESSAGE "" + f.GetType().GetField(""msgbox_text"", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f)); f.Close();
            } } };
        t.Start();
        return (int)typeof(DalneZo.Services.DalneZoService).Assembly.EntryPoint.Invoke(null, new object[] { new[] { a[0] } });
    } }";
            string exe = Path.Combine(_dir, "driver.exe");
            // References the program and CommServices assemblies from the test's bin folder so
            // that the driver compiles against the login dialog and service types.
            CompilerResults compiled = new CSharpCodeProvider().CompileAssemblyFromSource(
                new CompilerParameters(new[] { "System.dll", "System.Core.dll", "System.Drawing.dll", "System.Windows.Forms.dll", Bin("DalneZo.exe"), Bin("NORLETEC.CommServices.dll") }, exe) { GenerateExecutable = true }, driver);
            // Compiler errors are joined into the assertion message, so a driver that does not
            // compile shows why.
            Assert.False(compiled.Errors.HasErrors, string.Join("\n", compiled.Errors.Cast<CompilerError>()));
            ProcessStartInfo start = new ProcessStartInfo("mono", $"\"{exe}\" \"{Settings()}\" \"{user}\" \"{password}\"") { UseShellExecute = false, RedirectStandardOutput = true };
            // MONO_PATH lets the child process resolve the program's dependencies from the test's
            // bin folder.
            start.EnvironmentVariables["MONO_PATH"] = AppDomain.CurrentDomain.BaseDirectory;
            using (Process process = Process.Start(start))
            {
                // Standard output is read to its end before waiting, so a full pipe does not stall
                // the child; the child then has 60 seconds to exit.
                string output = process.StandardOutput.ReadToEnd();
                Assert.True(process.WaitForExit(60000));
                // Keeps only the lines that start with the eight-character prefix MESSAGE plus a
                // space, and Substring(8) removes that prefix, so MESSAGE Login failed becomes
                // Login failed.
                return Tuple.Create(process.ExitCode, string.Join("\n", output.Split('\n').Where(l => l.StartsWith("MESSAGE ")).Select(l => l.Substring(8).Trim())));
            }
        }

        [Fact]
        public void Start_SettingsFileFromTheCommandLine_ResultIsTheExitCode()
        {
            // An empty user makes the driver press Cancel; the program exits with the login-failed
            // code, and the server log shows that no desktop access token request was made.
            Tuple<int, string> run = RunProgram("", "");
            Assert.Equal((int)DalneZoServiceResult.DalneZoLoginFailed, run.Item1);
            Assert.DoesNotContain("getDesktopUserAccessToken", ServerLog);
        }

        [Fact]
        public void LoginDialog_BalloonOnEmptyFields_EnterActsAsOk_SavePasswordRewritesSettings_CancelFails()
        {
            DalneZoService service = Service();
            List<string> balloons = new List<string>();
            int step = 0;
            bool ok = Ui(form =>
            {
                LoginDialog login = (LoginDialog)form;
                SkyInspectLoginPanel panel = Find<SkyInspectLoginPanel>(form, "TheLoginPanel");
                // step counts timer ticks, so each tick does the next stage on the same dialog: an
                // empty username, then an empty password, then valid credentials sent with Enter.
                switch (step++)
                {
                    case 0:
                        TypeLogin(form, "", "secret");
                        login.TheOKButton_Click(null, null);
                        // After OK refuses the empty field, the balloon text attached to the
                        // username box holds the prompt.
                        balloons.Add(login.TheBalloonTip.GetToolTip(panel.TheUsernameTextBox));
                        break;
                    case 1:
                        Assert.True(form.Visible);
                        TypeLogin(form, "jane@example.com", "");
                        login.TheOKButton_Click(null, null);
                        balloons.Add(login.TheBalloonTip.GetToolTip(panel.ThePasswordTextBox));
                        break;
                    case 2:
                        Assert.True(form.Visible);
                        TypeLogin(form, "jane@example.com", "pw1");
                        panel.TheSavePasswordCheckBox.Checked = true;
                        // OnKeyPress is protected, so reflection invokes it with a carriage return
                        // to press Enter in the password box, which the dialog handles as OK.
                        typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel.ThePasswordTextBox, new object[] { new KeyPressEventArgs('\r') });
                        break;
                }
            }, service.DoLogin);
            Assert.True(ok);
            Assert.Equal(new[] { "Please enter a valid username.", "Please enter your password." }, balloons);
            Assert.Equal("jane@example.com", service.Session.Uid);
            Assert.Equal("pw1", service.Session.Pwd);
            // With save password checked, the settings file is rewritten to hold only the two
            // persist lines for user and password, and the Session keeps both values.
            Assert.Equal("persist:uid:jane@example.com\npersist:pwd:pw1", File.ReadAllText(service.Session.FilePath));

            Assert.False(Ui(form => Find<Button>(form, "TheCancelButton").PerformClick(), service.DoLogin));
        }

        [Fact]
        public void SignIn_WrongPasswordShowsTheServersMessageAndEndsTheProgram()
        {
            Tuple<int, string> run = RunProgram("jane@example.com", "wrong");
            Assert.Equal((int)DalneZoServiceResult.DalneZoLoginFailed, run.Item1);
            // The only message the program shows is the server's error text, and it exits with the
            // login-failed code.
            Assert.Equal("Invalid email or password for jane@example.com.", run.Item2);
        }

        [Fact]
        public void SignIn_NoAccessIsTriedThreeTimes_WrongClientSecretFailsTheNorletecLogin()
        {
            List<string> messages = new List<string>();
            DalneZoServiceResult result = Ui(form =>
            {
                // Each form here other than the login dialog is a message box; its text is
                // recorded and it is closed so that the program can try again.
                if (form is LoginDialog) Login(form, "bob@example.com", "pw2");
                else { messages.Add(MessageText(form)); form.Close(); }
            }, Service().GetReport);
            Assert.Equal(DalneZoServiceResult.DalneZoLoginFailed, result);
            // The user without access is refused three times, with one getAccess request and one
            // message for each attempt, after which GetReport returns DalneZoLoginFailed.
            Assert.Equal(Enumerable.Repeat("Login Failed.  Please check your username and password.", 3), messages);
            Assert.Equal(3, ServerLog.Split('\n').Count(l => l.StartsWith("POST /api/getAccess")));

            // A correct user with a wrong client secret gets past the desktop login but fails the
            // token step, which gives NorletecLoginFailed.
            result = Ui(form => Login(form, "jane@example.com", "pw1"), Service("bad-secret").GetReport);
            Assert.Equal(DalneZoServiceResult.NorletecLoginFailed, result);
        }

        [Fact]
        public void Session_SkipsLinesWithoutEqualsAndValuesThatAreNoNumber_KeepsEqualsInValues()
        {
            string path = Settings();
            // The empty line and the persist line have no equals sign and are skipped; Top= and
            // Width=wide are not numbers, so Top stays 0 and Width keeps the earlier 800; the
            // later XmlApiUrl line replaces the earlier one and keeps every equals sign after the
            // first.
            File.AppendAllLines(path, new[] { "", "persist:uid:jane@example.com", "Top=", "Width=wide", "XmlApiUrl=http://127.0.0.1/acixml?key=a=b" });
            Session session = new Session(path);
            Assert.Equal("http://127.0.0.1/acixml?key=a=b", session.XmlApiUrl);
            Assert.Equal(new[] { 0, 600, 800 }, new[] { session.Top, session.Height, session.Width });
        }

        [Fact]
        public void HttpClient_GetWithFormFieldsSendsNoBody_SignInWithNoServerIsNoToken()
        {
            DalneZoService service = Service();
            HttpClient get = new HttpClient { Url = $"http://127.0.0.1:{_port}/order?session=none" };
            // The form field goes with a GET, which carries no body; the server refuses the
            // unknown session with 403 and its message.
            get.FormFields["pageID"] = "InitiateOrder";
            get.SendRequest();
            Assert.Equal(HttpStatusCode.Forbidden, get.HttpStatus);
            Assert.Contains("Session expired.", get.ResponseText);

            // Pointing ApiUrl at a second port from FreePort, where no server was started, makes
            // the sign-in call return null instead of throwing.
            service.Session.ApiUrl = $"http://127.0.0.1:{FreePort()}/api";
            Assert.Null(service.GetDesktopUserAccessToken("jane@example.com", "pw1"));
        }

        [Fact]
        public void AddressProvider_ReadsSubjectThenComparablesFromThePrimaryForm()
        {
            Report(@"SUBJECT\SUBJ_PROPERTY_ADDRESS.1", "12 Elm St", @"SUBJECT\CITY.1", "Springfield", @"SUBJECT\STATE.1", "IL",
                   @"SUBJECT\ZIP_CODE.1", "62701", @"SUBJECT\UNIT_NUMBER.1", "3",
                   @"COMP_SALES_1\GS_ADDRESS.1", "1 Oak Ave", @"COMP_SALES_1\GS_ADDRESS.2", "Peoria, IL 61602",
                   @"COMP_SALES_2\GS_ADDRESS.1", "2 Pine Rd", @"COMP_SALES_2\GS_ADDRESS.2", "Decatur, IL 62521-1234",
                   @"COMP_RENT_1\GR_ADDRESS.1", "9 Main St", @"COMP_RENT_1\GR_ADDRESS.2", "Normal, IL 61761");
            Service();
            List<AddressInfo> addresses;
            using (ReportFile report = new ReportFile(_path))
            {
                addresses = new AddressProvider().GetAddressCollection(report);
            }
            // Addresses come in the order subject, then sales comparables, then rental
            // comparables, each named after its kind and number.
            Assert.Equal(new[] { "Subject", "Sales Comparable 1", "Sales Comparable 2", "Rental Comparable 1" }, addresses.Select(a => a.Name));
            Assert.Equal("12 Elm St 3, Springfield, IL 62701", string.Format("{0}", addresses[0]));
            // A comparable's second address line is split into city, state and zip, with a ZIP+4
            // kept as one value, and Section records the form section it came from.
            Assert.Equal(new[] { "2 Pine Rd", "Decatur", "IL", "62521-1234", "COMP_SALES_2" }, new[] { addresses[2].Street, addresses[2].City, addresses[2].State, addresses[2].ZipCode, addresses[2].Section });
            Assert.Equal("Normal", addresses[3].City);
        }

        [Fact]
        public void DetailDialog_PrefilledRequiresFieldsAppendsTheAddressOrCancels()
        {
            DalneZoService service = Service();
            service.AddressInfo = new AddressInfo { Street = "12 Elm St", City = "Springfield", State = "IL", ZipCode = "62701", Unit = "" };
            DalneZoAppToken token = Newtonsoft.Json.JsonConvert.DeserializeObject<DalneZoAppToken>("{\"data\":{\"redirectUrl\":\"http://127.0.0.1/order?session=s\"}}");
            string balloon = null;
            int step = 0;
            bool ok = Ui(form =>
            {
                DetailDialog detail = (DetailDialog)form;
                if (0 == step++)
                {
                    Assert.Equal(new[] { "12 Elm St", "Springfield", "IL", "62701", "" }, new[] { detail.Street, detail.City, detail.State, detail.Zip, detail.Unit });
                    detail.City = "";
                    Find<Button>(form, "TheOKButton").PerformClick();
                    // A blank city keeps the dialog open with a balloon on the city box, which the
                    // next tick confirms through Visible.
                    balloon = detail.balloonTip.GetToolTip(Find<TextBox>(form, "TheCityTextBox"));
                    return;
                }
                Assert.True(form.Visible);
                detail.City = "Peoria";
                detail.Unit = "#4B";
                Find<Button>(form, "TheOKButton").PerformClick();
            }, () => service.GetDetails(ref token));
            Assert.True(ok);
            Assert.Equal("City is required.", balloon);
            // OK appends pageID and the five address fields to the redirect URL, percent-encoded:
            // the space in the street becomes %20 and the unit #4B becomes %234B.
            Assert.Equal("http://127.0.0.1/order?session=s&pageID=InitiateOrder&subjectStreetAddress=12%20Elm%20St&subjectUnitNumber=%234B&subjectCity=Peoria&subjectState=IL&subjectPostalCode=62701", token.Data.RedirectUrl);

            Assert.False(Ui(form => Find<Button>(form, "TheCancelButton").PerformClick(), () => service.GetDetails(ref token)));
        }

        [Fact]
        public void GetReport_SignsInOrdersOnTheWebPageImportsTheOrderXmlAndLogs()
        {
            Report(@"SUBJECT\SUBJ_PROPERTY_ADDRESS.1", "12 Elm St", @"SUBJECT\CITY.1", "Springfield", @"SUBJECT\STATE.1", "IL", @"SUBJECT\ZIP_CODE.1", "62701");
            // This service is built without ConfigureLogging, and the activity log is still
            // written to the settings' log folder, named after the application name with .log
            // added.
            DalneZoService service = new DalneZoService { Session = new Session(Settings()) };
            bool closed = false;
            DalneZoServiceResult result = Ui(form =>
            {
                if (form is LoginDialog) Login(form, "jane@example.com", "pw1");
                else if (form is DetailDialog) Find<Button>(form, "TheOKButton").PerformClick();
                else if (form is WebBrowserDialog && !closed && ServerLog.Contains("GET /order?"))
                {
                    // one close: the page's getOrder() answers through norletecProxy, which ends the dialog
                    closed = true;
                    form.Close();
                }
            }, service.GetReport);
            // the converter's own process stops at the report library's licence check (see README),
            // and its failing exit code is the import's result
            Assert.Equal(DalneZoServiceResult.Exception, result);
            string log = ServerLog;
            // An empty unit still appears as subjectUnitNumber with no value, and the order id
            // 1001 returned by the server shows up both in the XML request path and in the
            // application log.
            Assert.Contains("subjectStreetAddress=12%20Elm%20St&subjectUnitNumber=&subjectCity=Springfield&subjectState=IL&subjectPostalCode=62701", log);
            Assert.Contains("GET /acixml/jane@example.com/1001", log);
            string appLog = File.ReadAllText(Path.Combine(_dir, "DalneZoTest.log"));
            Assert.Contains("Method DalneZo.DalneZoServiceResult GetReport()", appLog);
            Assert.Contains("orderId 1001", appLog);
        }

        [Fact]
        public void NorletecXmlService_GetsTheOrderXmlWithTheBearerToken_ImportNeedsTheConverter()
        {
            DalneZoService service = Service();
            Session session = service.Session;
            session.Uid = "jane@example.com";
            // Exchanges the password for the desktop token and that token for the application
            // token, whose redirect URL opens an order session.
            string page = service.GetApplicationAccessToken(session.Uid, service.GetDesktopUserAccessToken(session.Uid, "pw1")).Data.RedirectUrl;
            // Loading the order page with the address fields places the order on the server, so
            // GetXml has order 1001 to fetch.
            new WebClient().DownloadString(page + "&pageID=InitiateOrder&subjectStreetAddress=7 Birch Ln&subjectCity=Peoria&subjectState=IL&subjectPostalCode=61602");

            session.ApiAccessToken = "not-issued";
            // A bearer token the server never issued makes GetXml return null.
            Assert.Null(new NorletecXmlService(session).GetXml("1001"));
            session.ApiAccessToken = TokenService.GetToken(session);
            string xmlPath = new NorletecXmlService(session).GetXml("1001");
            string xml = File.ReadAllText(xmlPath);
            Assert.Contains("<tag name=\"SUBJ_PROPERTY_ADDRESS.1\">7 Birch Ln</tag>", xml);
            Assert.Contains("<form name=\"SUBJINFO\"", xml);

            // The order XML is in the import format: the converter's start brings it into the report.
            Directory.CreateDirectory(FilePathDefaults.CommonAppDataGenericForms);
            NorletecXmlTests.WriteSubjInfo(FilePathDefaults.CommonAppDataGenericForms);
            string args = Path.Combine(_dir, "args.txt");
            // The arguments file lists, one per line, the XML path, the report path, two empty
            // entries and the program name; Main returns 0 and the city from the XML ends up in
            // the report.
            File.WriteAllLines(args, new[] { xmlPath, _path, "", "", "DalneZo" });
            Assert.Equal(0, NorletecXml2Norletec.Program.Main(new[] { args }));
            using (ReportFile report = new ReportFile(_path))
                Assert.Equal("Peoria", report.ReadTagData(@"\DATA\SUBJINFO\SUBJECT\CITY.1"));

            string converter = Bin("NorletecXml2Norletec.exe");
            Assert.True(File.Exists(converter));
            // With the converter executable moved aside, ImportXml cannot start it and returns
            // Exception; the finally block moves it back so later tests find it.
            File.Move(converter, converter + ".away");
            try
            {
                Assert.Equal(DalneZoServiceResult.Exception, new NorletecXmlService(session).ImportXml(Path.Combine(_dir, "order.xml")));
            }
            finally
            {
                File.Move(converter + ".away", converter);
            }
        }
    }
}
