namespace DalneZo.Services
{
    // Standard Library
    using System;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Windows.Forms;
    using System.Collections.Generic;
    // Library
    using Newtonsoft.Json;
    // Framework
    using NORLETEC.Framework.FileSystem;
    using NORLETEC.CommServices;
    // DalneZo
    using Dialogs;
    using Models;



    /// <summary>
    /// Drives one order: login, API tokens, subject address from the report, detail dialog,
    /// browser, then import when an order id comes back.
    /// </summary>
    public class DalneZoService : BaseService
    {
        /// <summary>copy of logger for static reference purposes</summary>
        public static ILogger ServiceLogger;
        /// <summary>future handle to window control for example</summary>
        private IWin32Window _theWindowHandle = null;

        /// <summary>property to hold address information</summary>
        public AddressInfo AddressInfo { get; set; }
        /// <summary>hold session information</summary>
        public Session Session { get; set; }
        /// <summary>property returning vendorname</summary>
        public override string VendorName { get { return "DalneZo"; } }

        /// <summary>property to handle a window reference to pass around</summary>
        public IWin32Window TheWindowHandle
        {
            get
            {
                // Created from Session.Window on first use and cached, so later changes to
                // Session.Window are not seen.
                return (null != _theWindowHandle)
                       ? _theWindowHandle
                       : _theWindowHandle = Control.FromHandle(new IntPtr(Session.Window));
            }
        }

        public delegate void DalneZoEventHandler();
        /// <summary>
        /// Raised by setOrderId before the order id is checked, so handlers run even for an empty
        /// id.
        /// </summary>
        public event DalneZoEventHandler OrderIdReceived;

        /// <summary>
        /// future feature to handle final result of the order process
        /// </summary>
        public DalneZoServiceResult TheResult = DalneZoServiceResult.Cancelled;

        public void ConfigureLogging(string logFolder, bool logActivity, bool logFiles)
        {
            ConfigureLogging(logFolder, Session.ApplicationName, logActivity, logFiles);
        }

        /// <summary>
        /// future handle to support multiple vendors
        /// </summary>
        /// <param name="logFolder"></param>
        /// <param name="applicationName"></param>
        /// <param name="logActivity"></param>
        /// <param name="logFiles"></param>
        public void ConfigureLogging(string logFolder, string applicationName, bool logActivity, bool logFiles)
        {
            base.ConfigureLogging(logFolder, applicationName, logActivity, logFiles);
            // Copied after the base sets Logger; each configured instance overwrites the shared
            // logger.
            ServiceLogger = Logger;
        }

        /// <summary>
        /// main method to being the login and odrer process
        /// </summary>
        /// <returns>service result</returns>
        public DalneZoServiceResult GetReport()
        {
            // Must come first: everything below, including AddressProvider, logs through
            // ServiceLogger.
            ConfigureLogging(Session.LogFolder, Session.LogActivity, Session.LogXML);
            ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            DalneZoAppToken applicationAccessToken = null;
            // Up to three rounds. A cancelled or blank login dialog ends at once, and a desktop
            // token failure with a server message exits the process.
            for (int i = 3; i > 0; i--)
            {
                if (!DoLogin())
                {
                    return DalneZoServiceResult.DalneZoLoginFailed;
                }
                DalneZoDesktopUserToken desktopUserAccessToken = GetDesktopUserAccessToken(Session.Uid, Session.Pwd);
                if (null != desktopUserAccessToken)
                {
                    applicationAccessToken = GetApplicationAccessToken(Session.Uid, desktopUserAccessToken);
                    if (null != applicationAccessToken)
                    {
                        break;
                    }
                }
                // show message and retry 
                MessageBox.Show("Login Failed.  Please check your username and password.", "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // Clearing credentials opens the next login dialog with empty fields.
                Session.Uid = string.Empty;
                Session.Pwd = string.Empty;
            }
            // Data is checked too because its RedirectUrl is used by GetDetails and the browser.
            if (null == applicationAccessToken || null == applicationAccessToken.Data)
            {
                return DalneZoServiceResult.DalneZoLoginFailed;
            }
            // A second token, used as the bearer for the XML fetch in setOrderId.
            Session.ApiAccessToken = TokenService.GetToken(Session);
            if (string.IsNullOrEmpty(Session.ApiAccessToken))
            {
                return DalneZoServiceResult.NorletecLoginFailed;
            }
            // Must precede GetDetails, which prefills its dialog from AddressInfo.
            GetAddressInfo();
            // Passed by ref because GetDetails appends the order query to the token's RedirectUrl.
            if (!GetDetails(ref applicationAccessToken))
            {
                return DalneZoServiceResult.Cancelled;
            }
            // setOrderId sets TheResult while this dialog is open; without an order id it stays
            // Cancelled.
            using (WebBrowserDialog browserDialog = new WebBrowserDialog(this, applicationAccessToken.Data.RedirectUrl))
            {
                browserDialog.ShowDialog();
            }
            return TheResult;
        }

        /// <summary>
        /// method to show login dialog
        /// </summary>
        /// <returns>boolean if login was a success</returns>
        public bool DoLogin()
        {
            ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            using (LoginDialog login = new LoginDialog(this, Session.Uid, Session.Pwd))
            {
                login.ShowDialog();
                // Cancel or a blank field is final for this call; GetReport does not retry it.
                if (DialogResult.OK != login.DialogResult || string.IsNullOrEmpty(login.Username) || string.IsNullOrEmpty(login.Password))
                {
                    return false;
                }
                // set session to whatever we enter
                Session.Uid = login.Username;
                Session.Pwd = login.Password;
                // Overwrites the whole file with two persist lines; trimmed values are written
                // while the session keeps them as typed.
                if (login.SavePassword && !string.IsNullOrEmpty(Session.FilePath))
                {
                    File.WriteAllText(Session.FilePath, $"persist:uid:{login.Username.Trim()}\npersist:pwd:{login.Password.Trim()}");
                }
            }
            return true;
        }

        /// <summary>
        /// method to get address information from report
        /// </summary>
        public void GetAddressInfo()
        {
            ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            using (ReportFile reportFile = new ReportFile(Session.ReportFilePath))
            {
                // Only the subject is kept; First throws if no entry carries the name "Subject".
                AddressInfo = new AddressProvider().GetAddressCollection(reportFile).First(a => "Subject" == a.Name);
                reportFile.Close();
            }
        }

        /// <summary>
        /// method to get details of connection information
        /// </summary>
        /// <param name="applicationAccessToken">application access token information</param>
        /// <returns>boolean if details are collected or task was cancelled</returns>
        public bool GetDetails(ref DalneZoAppToken applicationAccessToken)
        {
            ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            using (DetailDialog detailDialog = new DetailDialog(this)
                                               {
                                                   Street = AddressInfo.Street,
                                                   City = AddressInfo.City,
                                                   State = AddressInfo.State,
                                                   Zip = AddressInfo.ZipCode,
                                                   Unit = AddressInfo.Unit
                                               })
            {
                // Any result but OK cancels the order.
                if (DialogResult.OK != detailDialog.ShowDialog())
                {
                    return false;
                }
                // Values come from the dialog, so user edits replace report data. Each is escaped,
                // and the leading "&" expects RedirectUrl to already hold a query string.
                applicationAccessToken.Data.RedirectUrl += $"&pageID=InitiateOrder&subjectStreetAddress={Uri.EscapeDataString(detailDialog.Street)}&subjectUnitNumber={Uri.EscapeDataString(detailDialog.Unit)}&subjectCity={Uri.EscapeDataString(detailDialog.City)}&subjectState={Uri.EscapeDataString(detailDialog.State)}&subjectPostalCode={Uri.EscapeDataString(detailDialog.Zip)}";
            }
            return true;
        }

        /// <summary>
        /// function to get desktop user token
        /// </summary>
        /// <param name="username">username to get token for</param>
        /// <param name="password">password to get token for</param>
        /// <returns>DalneZoDesktopUserToken results</returns>
        public DalneZoDesktopUserToken GetDesktopUserAccessToken(string username, string password)
        {
            ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            // The Access-Token header carries the session's service token; the user's email and
            // password go in the JSON body.
            HttpClient token = new HttpClient
            {
                Method = "POST",
                Url = Session.ApiUrl.TrimEnd('/') + "/getDesktopUserAccessToken",
                Headers = new Dictionary<string, string> 
                {
                    {"Content-Type", "application/json"},
                    {"Access-Token", Session.DalneZoToken},

                },
                Content = JsonConvert.SerializeObject(new
                {
                    email = username,
                    password = password
                })
            };
            token.SendRequest();
            if (System.Net.HttpStatusCode.OK == token.HttpStatus)
            {
                return JsonConvert.DeserializeObject<DalneZoDesktopUserToken>(token.ResponseText);
            }
            // only a reply of the server carries its message; without one ResponseText is the client's own text
            DalneZoDesktopFailedToken failedToken = System.Net.WebExceptionStatus.ProtocolError == token.ExStatus ? JsonConvert.DeserializeObject<DalneZoDesktopFailedToken>(token.ResponseText) : null;
            // A server message ends the whole process with the login-failed code, bypassing
            // GetReport's retries; other failures return null and allow another round.
            if (null != failedToken)
            {
                // make sure we exit
                MessageBox.Show(failedToken.Message, "Login Failed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                Environment.Exit((int)DalneZoServiceResult.DalneZoLoginFailed);
            }
            return null;
        }

        /// <summary>
        /// function to get application access token
        /// </summary>
        /// <param name="username">username to get token for</param>
        /// <param name="token">desktop user token to pass in</param>
        /// <returns>DalneZoAppToken results</returns>
        public DalneZoAppToken GetApplicationAccessToken(string username, DalneZoDesktopUserToken token)
        {
            ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            // Needs the user access token from the desktop step, so token.Data must be present.
            HttpClient app = new HttpClient
            {
                Method = "POST",
                Url = Session.ApiUrl.TrimEnd('/') + "/getAccess",
                Headers = new Dictionary<string, string> 
                {
                    {"Content-Type", "application/json"},
                    {"Access-Token", Session.DalneZoToken}
                },
                Content = JsonConvert.SerializeObject(new
                {
                    email = username,
                    contextName = "mca",
                    userAccessToken = token.Data.UserAccessToken
                })
            };
            app.SendRequest();
            if (System.Net.HttpStatusCode.OK == app.HttpStatus)
            {
                return JsonConvert.DeserializeObject<DalneZoAppToken>(app.ResponseText);
            }
            // Any non-OK status yields null, which GetReport treats as a failed login round.
            return null;
        }

        /// <summary>
        /// when dalnezo returns an orderId this method will do the rest of the work
        /// </summary>
        /// <param name="orderId">order id returned from dalnezo</param>
        public void setOrderId(string orderId)
        {
            ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            ServiceLogger.InfoFormat("orderId {0}", orderId);
            if (null != OrderIdReceived)
            {
                OrderIdReceived();
            }
            if (string.IsNullOrEmpty(orderId))
            {
                return;
            }
            // Uses Session.ApiAccessToken obtained in GetReport.
            NorletecXmlService service = new NorletecXmlService(Session);
            string xmlFilePath = service.GetXml(orderId);
            if (string.IsNullOrEmpty(xmlFilePath))
            {
                // GetReport returns this result once the browser dialog closes.
                TheResult = DalneZoServiceResult.Exception;
                ServiceLogger.Error($"unable to get NORLETECXml");
                return;
            }
            // The converter's exit code decides Success or Exception.
            TheResult = service.ImportXml(xmlFilePath); // return result from import
        }
    }
}
