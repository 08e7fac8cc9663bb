namespace DalneZo.Services
{
    // Standard Library
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    // DalneZo
    using Models;



    /// <summary>
    /// Service to work work on Norletec XMLs
    /// </summary>
    public class NorletecXmlService : HttpClient
    {
        /// <summary> property holding session information</summary>
        public Session Session { get; set; }

        /// <summary>
        /// default constructor requiring integration session information
        /// </summary>
        /// <param name="session">session information object</param>
        public NorletecXmlService(Session session)
        {
            // Inherits HttpClient, so the Url, headers and response all live on this object; use
            // one instance per fetch.
            Session = session;
        }

        /// <summary>
        /// method to send request to cloud to get norletec xml
        /// </summary>
        /// <param name="orderid">order Id</param>
        /// <returns>xml response</returns>
        public string GetXml(string orderid)
        {
            string xmlFilePath = null;
            try
            {
                // Trailing slash trimmed so the path does not double it, e.g. base "api/" with
                // user "u1" and order "42" gives "api/u1/42".
                Url = $"{Session.XmlApiUrl.TrimEnd('/')}/{Session.Uid}/{orderid}";
                Headers = new Dictionary<string, string>
                {
                    {"Authorization", $"bearer {Session.ApiAccessToken}"},
                    {"ReferenceClient", Session.ApiCustomerClient }
                };
                SendRequest();
                if (System.Net.HttpStatusCode.OK == HttpStatus)
                {
                    // A file is written only on 200; any other status returns null, which
                    // setOrderId treats as failure.
                    xmlFilePath = CreateXmlFile(ResponseText);
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged and null is returned.
                DalneZoService.ServiceLogger.Fatal($"Unable to get acixml", ex);
            }
            return xmlFilePath;
        }

        /// <summary>
        /// create and xml temp file for further processing
        /// </summary>
        /// <param name="xml">xml data</param>
        /// <returns>full path to file</returns>
        public string CreateXmlFile(string xml)
        {
            try
            {
                // create temp file 
                string tmpFile = Path.GetTempFileName();
                // The returned file is not deleted by this class; ImportXml removes only its own
                // argument file.
                File.WriteAllText(tmpFile, xml);
                return tmpFile;
            }
            catch (Exception ex)
            {
                DalneZoService.ServiceLogger.Fatal($"Unable to create acixml", ex);
            }
            return null;
        }

        /// <summary>
        /// method to call executable to import xml
        /// </summary>
        /// <param name="xmlFilePath">full path to location xml has been saved</param>
        /// <returns>ServiceResult</returns>
        public DalneZoServiceResult ImportXml(string xmlFilePath)
        {
            string tmpFile = null;
            try
            {
                // The converter reads these from a file, one per line, in this order: XML path,
                // report path, two empty lines, vendor name.
                List<string> args = new List<string> 
                { 
                    xmlFilePath, 
                    Session.ReportFilePath, 
                    string.Empty, 
                    string.Empty, 
                    "DalneZo" 
                };
                tmpFile = Path.GetTempFileName();
                File.WriteAllText(tmpFile, string.Join(Environment.NewLine, args));
                // The copy next to the running application wins; the common files folder is only
                // the fallback.
                string norletecConverter = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NorletecXml2Norletec.exe");
                if (!File.Exists(norletecConverter))
                {
                    norletecConverter = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), @"Common Files\NORLETEC\Controls\NorletecXml2Norletec\NorletecXml2Norletec.exe");
                }
                if (!File.Exists(norletecConverter))
                {
                    DalneZoService.ServiceLogger.Fatal("NorletecXml2Norletec.exe was not found");
                    return DalneZoServiceResult.Exception;
                }
                Process process = new Process();
                process.StartInfo = new ProcessStartInfo
                {
                    FileName = norletecConverter,
                    Arguments = $"\"{tmpFile}\""
                };
                process.Start();
                // Blocks until the converter exits; exit code 0 is the only success.
                process.WaitForExit();
                return 0 == process.ExitCode ? DalneZoServiceResult.Success : DalneZoServiceResult.Exception;
            }
            catch (Exception ex)
            {
                DalneZoService.ServiceLogger.Fatal("Unable to create NorletecXml2Norletec.exe process", ex);
            }
            finally
            {
                // Runs on every path, including returns and exceptions, so the argument file never
                // outlives the call.
                if (null != tmpFile)
                {
                    File.Delete(tmpFile);
                }
            }
            return DalneZoServiceResult.Exception;
        }
    }
}
