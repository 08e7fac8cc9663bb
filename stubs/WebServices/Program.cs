// Stand-in for the web services that DalneZo calls (the settings ApiUrl, ApiTokenEndpoint and
// XmlApiUrl): desktop sign-in and application access for the users given at the start, the
// client-credentials token endpoint, the order page at the redirect URL and the order XML.
// Binds to 127.0.0.1 only. Every answer is computed from the request and what was recorded here.
//
//   WebServices.exe --port 8750 --access-token TOKEN --client ID:SECRET --user EMAIL:PASSWORD[:CONTEXT,...] [--user ...]
//
// A user without ":CONTEXT,..." may use every context; with it only those named (none when empty).
// Routes (ApiUrl = http://127.0.0.1:PORT/api, ApiTokenEndpoint = http://127.0.0.1:PORT,
// XmlApiUrl = http://127.0.0.1:PORT/acixml):
//   POST /api/getDesktopUserAccessToken   header Access-Token, {email, password}
//   POST /api/getAccess                   header Access-Token, {email, contextName, userAccessToken}
//   POST /oauth2/token                    form grant_type=client_credentials, client_id, client_secret
//   GET  /order?session=S&pageID=InitiateOrder&subjectStreetAddress=...   the order page
//   GET  /acixml/{uid}/{orderId}          header Authorization: bearer TOKEN
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using System.Xml.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace WebServices
{
    internal class Program
    {
        /// <summary>The form of the order XML: the one in stubs/FormDefinitions (SUBJINFO, section SUBJECT).</summary>
        private const string OrderForm = "SUBJINFO";

        private class User
        {
            public string Password;
            public HashSet<string> Contexts; // null: every context
        }

        private class Order
        {
            public string Id;
            public string Email;
            public Dictionary<string, string> Tags;
        }

        private readonly Dictionary<string, User> _users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, string> _userTokens = new Dictionary<string, string>();     // token -> email
        private readonly Dictionary<string, string> _sessions = new Dictionary<string, string>();       // session -> email
        private readonly HashSet<string> _bearerTokens = new HashSet<string>();
        private readonly Dictionary<string, Order> _orders = new Dictionary<string, Order>();
        private string _accessToken;
        private string _clientId;
        private string _clientSecret;
        private int _port;

        private static int Main(string[] args)
        {
            Program program = new Program();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--port":
                        program._port = int.Parse(args[i + 1]);
                        break;
                    case "--access-token":
                        program._accessToken = args[i + 1];
                        break;
                    case "--client":
                        program._clientId = args[i + 1].Split(':')[0];
                        program._clientSecret = args[i + 1].Substring(program._clientId.Length).TrimStart(':');
                        break;
                    case "--user":
                        string[] parts = args[i + 1].Split(':');
                        program._users[parts[0]] = new User
                        {
                            Password = parts.Length > 1 ? parts[1] : string.Empty,
                            Contexts = parts.Length > 2 ? new HashSet<string>(parts[2].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) : null
                        };
                        break;
                }
            }
            if (0 == program._port || null == program._accessToken)
            {
                Console.Error.WriteLine("usage: WebServices.exe --port PORT --access-token TOKEN --client ID:SECRET --user EMAIL:PASSWORD[:CONTEXT,...] ...");
                return 1;
            }
            program.Run();
            return 0;
        }

        private void Run()
        {
            HttpListener listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{_port}/");
            listener.Start();
            Console.WriteLine($"listening on http://127.0.0.1:{_port}/");
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Handle(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    Reply(context, 500, "text/plain", ex.Message);
                }
            }
        }

        private void Handle(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath.TrimEnd('/');
            string body;
            using (StreamReader reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                body = reader.ReadToEnd();
            }
            Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery}");
            if ("POST" == request.HttpMethod && "/api/getDesktopUserAccessToken" == path)
            {
                GetDesktopUserAccessToken(context, body);
            }
            else if ("POST" == request.HttpMethod && "/api/getAccess" == path)
            {
                GetAccess(context, body);
            }
            else if ("POST" == request.HttpMethod && "/oauth2/token" == path)
            {
                Token(context, body);
            }
            else if ("GET" == request.HttpMethod && "/order" == path)
            {
                OrderPage(context);
            }
            else if ("GET" == request.HttpMethod && path.StartsWith("/acixml/"))
            {
                OrderXml(context, path.Substring("/acixml/".Length).Split('/'));
            }
            else
            {
                Reply(context, 404, "text/plain", $"no service at {request.HttpMethod} {path}");
            }
        }

        private static object Status(int code, string message, string type)
        {
            return new { code = code, message = message, type = type };
        }

        private void GetDesktopUserAccessToken(HttpListenerContext context, string body)
        {
            if (_accessToken != context.Request.Headers["Access-Token"])
            {
                ReplyJson(context, 401, new { status = "error", Message = "Invalid Access-Token." });
                return;
            }
            JObject json = JObject.Parse(body);
            string email = (string)json["email"] ?? string.Empty;
            User user;
            if (!_users.TryGetValue(email, out user) || user.Password != (string)json["password"])
            {
                ReplyJson(context, 401, new { status = "error", Message = $"Invalid email or password for {email}." });
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            _userTokens[token] = email;
            ReplyJson(context, 200, new { data = new { userAccessToken = token }, status = Status(200, "User access token issued.", "success") });
        }

        private void GetAccess(HttpListenerContext context, string body)
        {
            if (_accessToken != context.Request.Headers["Access-Token"])
            {
                ReplyJson(context, 401, new { status = Status(401, "Invalid Access-Token.", "error") });
                return;
            }
            JObject json = JObject.Parse(body);
            string email = (string)json["email"] ?? string.Empty;
            string contextName = (string)json["contextName"] ?? string.Empty;
            string owner;
            if (!_userTokens.TryGetValue((string)json["userAccessToken"] ?? string.Empty, out owner) || !owner.Equals(email, StringComparison.OrdinalIgnoreCase))
            {
                ReplyJson(context, 401, new { status = Status(401, "Invalid user access token.", "error") });
                return;
            }
            User user = _users[owner];
            if (null != user.Contexts && !user.Contexts.Contains(contextName))
            {
                ReplyJson(context, 403, new { status = Status(403, $"{email} has no access to {contextName}.", "error") });
                return;
            }
            string session = Guid.NewGuid().ToString("N");
            _sessions[session] = owner;
            ReplyJson(context, 200, new { data = new { redirectUrl = $"http://127.0.0.1:{_port}/order?session={session}" }, status = Status(200, "Access granted.", "success") });
        }

        private void Token(HttpListenerContext context, string body)
        {
            var form = HttpUtility.ParseQueryString(body);
            if ("client_credentials" != form["grant_type"])
            {
                ReplyJson(context, 400, new { error = "unsupported_grant_type" });
                return;
            }
            if (null == _clientId || _clientId != form["client_id"] || _clientSecret != form["client_secret"])
            {
                ReplyJson(context, 401, new { error = "invalid_client" });
                return;
            }
            string token = Guid.NewGuid().ToString("N");
            _bearerTokens.Add(token);
            // The token answer holds only access_token, and the token stays valid as long as this
            // process runs; a standard OAuth 2.0 client-credentials response also carries
            // token_type, which this stub leaves out.
            ReplyJson(context, 200, new { access_token = token });
        }

        private void OrderPage(HttpListenerContext context)
        {
            var query = context.Request.QueryString;
            string email;
            if (!_sessions.TryGetValue(query["session"] ?? string.Empty, out email))
            {
                Reply(context, 403, "text/html", "<html><body>Session expired.</body></html>");
                return;
            }
            if ("InitiateOrder" != query["pageID"])
            {
                Reply(context, 200, "text/html", $"<html><body>Signed in as {WebUtility.HtmlEncode(email)}.</body></html>");
                return;
            }
            Order order = new Order
            {
                Id = (_orders.Count + 1001).ToString(),
                Email = email,
                Tags = new Dictionary<string, string>
                {
                    { "SUBJ_PROPERTY_ADDRESS.1", query["subjectStreetAddress"] ?? string.Empty },
                    { "UNIT_NUMBER.1", query["subjectUnitNumber"] ?? string.Empty },
                    { "CITY.1", query["subjectCity"] ?? string.Empty },
                    { "STATE.1", query["subjectState"] ?? string.Empty },
                    { "ZIP_CODE.1", query["subjectPostalCode"] ?? string.Empty }
                }
            };
            _orders[order.Id] = order;
            string address = string.Join(", ", order.Tags.Values.Where(v => !string.IsNullOrEmpty(v)));
            Reply(context, 200, "text/html",
                  "<html><head><title>Order</title>\n<script>\n" +
                  $"window.getOrder = function () {{ norletecProxy.setOrderId({JsonConvert.ToString(order.Id)}); }};\n" +
                  "</script></head>\n" +
                  $"<body>Order {order.Id} for {WebUtility.HtmlEncode(address)}</body></html>");
        }

        private void OrderXml(HttpListenerContext context, string[] segments)
        {
            string authorization = context.Request.Headers["Authorization"] ?? string.Empty;
            if (!authorization.StartsWith("bearer ", StringComparison.OrdinalIgnoreCase) || !_bearerTokens.Contains(authorization.Substring(7).Trim()))
            {
                ReplyJson(context, 401, new { error = "invalid_token" });
                return;
            }
            Order order;
            if (2 != segments.Length || !_orders.TryGetValue(Uri.UnescapeDataString(segments[1]), out order) || !order.Email.Equals(Uri.UnescapeDataString(segments[0]), StringComparison.OrdinalIgnoreCase))
            {
                ReplyJson(context, 404, new { error = "order_not_found" });
                return;
            }
            XDocument xml = new XDocument(new XDeclaration("1.0", "utf-8", null),
                new XElement("norletecxml",
                    new XElement("appraisal",
                        new XElement("configuration", new XElement("primary-form", OrderForm)),
                        new XElement("data",
                            new XElement("form", new XAttribute("name", OrderForm), new XAttribute("id", OrderForm), new XAttribute("primary", "true"),
                                new XElement("section", new XAttribute("name", "SUBJECT"), new XAttribute("number", "0"), new XAttribute("type", "subject"),
                                    order.Tags.Where(t => !string.IsNullOrEmpty(t.Value)).Select(t => new XElement("tag", new XAttribute("name", t.Key), t.Value))))),
                        new XElement("attachments"))));
            using (StringWriter writer = new Utf8StringWriter())
            {
                xml.Save(writer);
                Reply(context, 200, "application/xml", writer.ToString());
            }
        }

        private class Utf8StringWriter : StringWriter
        {
            public override Encoding Encoding { get { return Encoding.UTF8; } }
        }

        private static void ReplyJson(HttpListenerContext context, int status, object value)
        {
            Reply(context, status, "application/json", JsonConvert.SerializeObject(value));
        }

        private static void Reply(HttpListenerContext context, int status, string contentType, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = contentType + "; charset=utf-8";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.OutputStream.Close();
        }
    }
}
