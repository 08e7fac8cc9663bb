// Stand-in for the maker's forms service, the server that FormsServiceRestClient calls. It serves
// the form definitions (.formdef files, FormDefinition JSON) of one folder on 127.0.0.1:
//   GET /forms                 -> [{"FormName": id, "Info": <the definition's Info>}, ...]
//   GET /formdefinition/{id}   -> the definition's JSON, 404 when the folder has none
// Every request must carry the header x-api-key with the key given at start (else 401).
// Usage: FormsService.exe <port> <folder> <api-key>; prints "listening on <url>" once ready.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;

namespace FormsService
{
    internal static class Program
    {
        private const string DefinitionExtension = ".formdef";

        private static int Main(string[] args)
        {
            if (args.Length != 3)
            {
                Console.Error.WriteLine("usage: FormsService.exe <port> <folder> <api-key>");
                return 2;
            }

            int port = int.Parse(args[0]);
            string folder = args[1];
            string apiKey = args[2];

            string prefix = string.Format("http://127.0.0.1:{0}/", port);
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("listening on " + prefix);
            Console.Out.Flush();

            while (listener.IsListening)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context, folder, apiKey);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e);
                    Reply(context.Response, 500, "text/plain", e.Message);
                }
            }
            return 0;
        }

        private static void Handle(HttpListenerContext context, string folder, string apiKey)
        {
            HttpListenerRequest request = context.Request;
            if (request.Headers["x-api-key"] != apiKey)
            {
                Reply(context.Response, 401, "text/plain", "missing or wrong x-api-key");
                return;
            }

            string path = request.Url.AbsolutePath.Trim('/');
            if (string.Equals(path, "forms", StringComparison.OrdinalIgnoreCase))
            {
                JArray list = new JArray();
                foreach (string file in Directory.GetFiles(folder, "*" + DefinitionExtension).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    JObject definition = JObject.Parse(File.ReadAllText(file));
                    list.Add(new JObject(
                        new JProperty("FormName", Path.GetFileNameWithoutExtension(file)),
                        new JProperty("Info", definition["Info"])));
                }
                Reply(context.Response, 200, "application/json", list.ToString(Newtonsoft.Json.Formatting.None));
                return;
            }

            const string definitionPath = "formdefinition/";
            if (path.StartsWith(definitionPath, StringComparison.OrdinalIgnoreCase))
            {
                string formId = Uri.UnescapeDataString(path.Substring(definitionPath.Length));
                string file = Directory.GetFiles(folder, "*" + DefinitionExtension)
                    .FirstOrDefault(f => string.Equals(Path.GetFileNameWithoutExtension(f), formId, StringComparison.OrdinalIgnoreCase));
                if (file == null)
                {
                    Reply(context.Response, 404, "text/plain", "no form definition " + formId);
                    return;
                }
                Reply(context.Response, 200, "application/json", File.ReadAllText(file));
                return;
            }

            Reply(context.Response, 404, "text/plain", "not found");
        }

        private static void Reply(HttpListenerResponse response, int status, string contentType, string body)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(body);
            response.StatusCode = status;
            response.ContentType = contentType + "; charset=utf-8";
            response.ContentLength64 = bytes.Length;
            response.OutputStream.Write(bytes, 0, bytes.Length);
            response.OutputStream.Close();
        }
    }
}
