using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using DalneZo.Services;
using System.Reflection;
using System.Web;

namespace DalneZo.Models
{
    /// <summary>
    /// Although this isn't really a model per se, the names System.Net.HttpClient and DalneZo.Services.HttpClient
    /// were colliding, and this class was only used like a model, so I moved it here.
    /// </summary>
    public class HttpClient
    {
        public string Url { get; set; }
        public string Content { get; set; }
        public string MultiPartBoundary { get; set; }
        public HttpStatusCode HttpStatus { get; private set; }
        public WebExceptionStatus ExStatus { get; private set; }
        public string ResponseText { get; private set; }
        public Stream ResponseStream { get; private set; }
        private readonly ManualResetEvent _syncReset = new ManualResetEvent(false);
        public IWebProxy Proxy { private get; set; }
        public string Method { get; set; }
        public Dictionary<string, string> Headers { get; set; }
        public Dictionary<string, string> FormFields { get; set; }
        public Dictionary<string, string> MultiPartContent { get; set; }
        public string RawRequest { get; set; }
        public string RawResponse { get; set; }
        public bool UseProxy { get; set; }
        public int Timeout { get; set; }

        public event HttpEvents.EventHandler Responded;
        public event HttpEvents.ExceptionHandler Failed;

        public HttpClient()
        {
            // The protocol set is widened only when it equals exactly Ssl3|Tls. This is a
            // process-wide setting, so it affects every request in the application, not just this
            // client.
            if ((SecurityProtocolType.Ssl3 | SecurityProtocolType.Tls) == ServicePointManager.SecurityProtocol)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls
                                                       | SecurityProtocolType.Tls11
                                                       | SecurityProtocolType.Tls12;
            }
            UseProxy = true;
            Headers = new Dictionary<string, string>();
            FormFields = new Dictionary<string, string>();
            MultiPartContent = new Dictionary<string, string>();
            // Clear runs after the dictionaries are created because it calls Clear on each of them
            // and would throw on null.
            Clear();
        }

        /// <summary>
        /// Clear does not reset HttpStatus, ResponseStream, Proxy, UseProxy or Timeout. Those
        /// survive between requests on the same instance.
        /// </summary>
        public void Clear()
        {
            ExStatus = WebExceptionStatus.Success;
            Url = string.Empty;
            Content = string.Empty;
            MultiPartBoundary = string.Empty;
            ResponseText = string.Empty;
            Method = string.Empty;
            Headers.Clear();
            FormFields.Clear();
            MultiPartContent.Clear();
            RawRequest = string.Empty;
            RawResponse = string.Empty;
        }

        /// <summary>
        /// Sends a GET request with a new HttpClient and returns the response text.
        /// </summary>
        /// <param name="url">The URL to get the response from.</param>
        /// <returns>The response from the HTTP request.</returns>
        public static string Get(string url)
        {
            DalneZoService.ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            var client = new HttpClient()
                         {
                             Url = url
                         };
            client.SendRequest();
            return client.ResponseText;
        }

        /// <summary>
        /// Makes the syncrhonous call to the underlying system request object and handles the main exception types.
        /// You should always check the ResponseText to see if you gave something good in your request (e.g valid fields that 
        /// the endpoint is expecting).
        /// </summary>
        public void SendRequest()
        {
            DalneZoService.ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            try
            {
                HttpWebRequest request = (HttpWebRequest)CreateRequest();
                // A GET, also one whose Method is left empty, never writes a body, even when
                // Content is set; CreateRequest gives it a ContentLength of 0.
                if ("GET" != request.Method && !string.IsNullOrEmpty(Content))
                {
                    WriteTextToStream(request.GetRequestStream(), Content);
                }

                // The raw request text is captured after the body is written, so it includes
                // Content as it was built from the form fields and multipart parts.
                BuildRawRequestText(request);
                HttpWebResponse response = (HttpWebResponse)request.GetResponse();
                ProcessResponse(response);
            }
            catch (WebException e)
            {
                HandleWebException(ref e);
            }
            catch (Exception e)
            {
                HandleUnknownException(ref e);
            }
        }

        /// <summary>
        /// Makes the asyncrhonous call to the underlying system request object and handles the main exception types.
        /// You should always check the ResponseText to see if you gave something good in your request (e.g valid fields that 
        /// the endpoint is expecting).
        /// </summary>
        public void SendRequestAsync()
        {
            DalneZoService.ServiceLogger.InfoFormat("Method {0}", MethodBase.GetCurrentMethod());
            try
            {
                WebRequest request = CreateRequest();
                if ("GET" != request.Method && !string.IsNullOrEmpty(Content))
                {
                    // This waits until GetRequestStreamCallback has written the body and
                    // signalled. The event is reset first, so a second call waits as well.
                    _syncReset.Reset();
                    request.BeginGetRequestStream(GetRequestStreamCallback, request);
                    _syncReset.WaitOne();
                }

                BuildRawRequestText(request);
                // Completion is reported only through the Responded or Failed events; this method
                // returns before any response arrives.
                request.BeginGetResponse(GetResponseCallBack, request);
            }
            catch (WebException e)
            {
                HandleWebException(ref e);
            }
            catch (Exception ex)
            {
                HandleUnknownException(ref ex);
            }
        }

        #region Private Methods

        /// <summary>
        /// Gets the text out of the response stream - since the underlying system request object
        /// operates on Streams, this is just a helper method to take a string out of the stream.
        /// </summary>
        /// <param name="response">The HTTP response from the system request object.</param>
        /// <returns>The text from the response body.</returns>
        public string GetResponseText(HttpWebResponse response)
        {
            return GetTextFromStream(response.GetResponseStream());
        }

        /// <summary>
        /// Gets the text out of the response stream - since the underlying system response object
        /// operates on Streams, this is just a helper method to take a string out of the stream.
        /// 
        /// Note:  By the time you get an HttpResponse from System.Web you've already read the Response.OutputStream
        /// so you cannot get the Response.OutputStream again since it will just return empty.
        /// </summary>
        /// <param name="response">The HTTP response to grab the OutputStream from.</param>
        /// <returns>The text from the response body.</returns>
        public string GetResponseText(HttpResponse response)
        {
            return GetTextFromStream(response.OutputStream);
        }

        /// <summary>
        /// Gets the text out of the request stream - since the underlying system request object
        /// operates on Streams, this is just a helper method to take a string out of the stream.
        /// </summary>
        /// <param name="request">The HTTP request from the system request object.</param>
        /// <returns>The text from the request body.</returns>
        public string GetRequestText(HttpWebRequest request)
        {
            return GetTextFromStream(request.GetRequestStream());
        }

        /// <summary>
        /// Gets the text out of the request input stream - since the underlying system request object
        /// operates on Streams, this is just a helper method to take a string out of the stream.
        /// </summary>
        /// <param name="request">The HTTP request to grab the InputStream from.</param>
        /// <returns>The text from the request body.</returns>
        public string GetRequestText(HttpRequest request)
        {
            return GetTextFromStream(request.InputStream);
        }

        /// <summary>
        /// Returns a string from the stream that was passed and puts the contents of the Stream into
        /// the ResponseStream.
        /// </summary>
        /// <param name="stream">The stream that has the content we want.</param>
        /// <returns>The actual text we pulled from the stream.</returns>
        private string GetTextFromStream(Stream stream)
        {
            // A copy of the body stays in ResponseStream, positioned at 0, while the text is read
            // from a second copy. The source stream is closed afterwards.
            ResponseStream = new MemoryStream();
            stream.CopyTo(ResponseStream);
            ResponseStream.Position = 0;

            using (var memStream = new MemoryStream())
            {
                ResponseStream.CopyTo(memStream);
                memStream.Position = 0;
                // StreamReader detects the encoding from a byte-order mark and otherwise reads
                // UTF-8.
                using (StreamReader sr = new StreamReader(memStream))
                {
                    var s = sr.ReadToEnd();
                    sr.DiscardBufferedData();
                    sr.Close();
                    sr.Dispose();
                    stream.Close();
                    stream.Dispose();
                    return s;
                }
            }
        }

        /// <summary>
        /// Takes a string and puts it into a Stream.  If the string is null or empty
        /// then nothing happens.  It also makes sure to close the stream when it is 
        /// done.
        /// </summary>
        /// <param name="stream">The stream to write to.</param>
        /// <param name="text">The text we want to write into the stream.</param>
        private static void WriteTextToStream(Stream stream, string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return;
            }

            // The body is always sent as UTF-8, which matches the ContentLength computed in
            // CreateRequest.
            byte[] byteArray = Encoding.UTF8.GetBytes(text);
            stream.Write(byteArray, 0, byteArray.Length);
            stream.Flush();
            stream.Close();
            stream.Dispose();
        }

        /// <summary>
        /// The callback method to handle the async response.  This method kicks of when the IAsyncResult says
        /// it's done to process our callback.  Note:  We have a public event/delegate to handle this.
        /// </summary>
        /// <param name="asynchronousResult">The object that this operation starts with.</param>
        private void GetResponseCallBack(IAsyncResult asynchronousResult)
        {
            try
            {
                // AsyncState is the request passed to BeginGetResponse. A null here means a
                // different object was passed in.
                HttpWebRequest request = asynchronousResult.AsyncState as HttpWebRequest;
                if (request == null)
                {
                    throw new ApplicationException("Asnyc Request was null?");
                }

                HttpWebResponse response = (HttpWebResponse)request.EndGetResponse(asynchronousResult);
                ProcessResponse(response);
                RaiseResponseEvent();
            }
            catch (WebException e)
            {
                HandleWebException(ref e);
            }
            catch (Exception e)
            {
                HandleUnknownException(ref e);
            }
        }

        /// <summary>
        /// Puts the content into the RequestStream for our request object.  Upon completion of this operation, we 
        /// signal the GetResponseCallBack to process the response.
        /// </summary>
        /// <param name="asynchronousResult">The stream to process and write to.</param>
        private void GetRequestStreamCallback(IAsyncResult asynchronousResult)
        {
            try
            {
                HttpWebRequest request = asynchronousResult.AsyncState as HttpWebRequest;
                if (request == null)
                {
                    throw new ApplicationException("Asnyc Request was null?");
                }
                Stream postStream = request.EndGetRequestStream(asynchronousResult);
                WriteTextToStream(postStream, Content);
                // The wait handle is set on every path, including the catch blocks, so
                // SendRequestAsync never blocks forever.
                _syncReset.Set();
            }
            catch (WebException e)
            {
                _syncReset.Set();
                HandleWebException(ref e);
            }
            catch (Exception e)
            {
                _syncReset.Set();
                HandleUnknownException(ref e);
            }
        }

        /// <summary>
        /// Kicks of the responded event and subsequently sends the callers HttpEventArgs.
        /// </summary>
        public void RaiseResponseEvent()
        {
            if (Responded == null)
            {
                return;
            }
            var e = new HttpEventArgs
                    {
                        HttpStatus = HttpStatus,
                        ExStatus = ExStatus,
                        ResponseText = ResponseText
                    };
            Responded(this, e);
        }

        /// <summary>
        /// Kicks of the failed event and subsequently sends the callers HttpClientFailedArgs.
        /// </summary>
        public void RaiseFailedEvent(string message, Exception ex)
        {
            if (Failed == null)
            {
                return;
            }
            var e = new HttpClientFailedArgs
                    {
                        Message = message,
                        ex = ex
                    };
            Failed(this, e);
        }

        /// <summary>
        /// Creates the request object and sets the various properties off our HttpClass properties.
        /// </summary>
        /// <returns>The request to process via GetResponse or BeginGetResposne.</returns>
        private WebRequest CreateRequest()
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(Url);
            // A Timeout of 0 means 900000 ms, which is 15 minutes.
            request.Timeout = (Timeout == 0) ? 900000 : Timeout;

            // A proxy server is used to relay HTTP requests to the actual target server, as a middle-man. 
            // The server receives the IP address of the proxy server, not the client.
            if (null == Proxy)
            {
                // The system proxy is cached into Proxy on first use. Once UseProxy is false it is
                // cleared to null, and the next call fetches it again.
                Proxy = WebRequest.GetSystemWebProxy();
            }

            if (false == UseProxy)
            {
                Proxy = null;
            }

            request.Proxy = Proxy;
            request.Method = (string.IsNullOrEmpty(Method)) ? "GET" : Method;
            // Form fields and multipart parts are appended to any existing Content. Calling
            // CreateRequest twice without Clear would append them twice.
            SetFormFields();
            SetHeaders(ref request);
            AddMultiPartContent();

            // ContentLength is the UTF-8 byte count, not the character count. For example, "é"
            // gives 2.
            if (string.IsNullOrEmpty(Content) || "GET" == request.Method)
            {
                request.ContentLength = 0;
            }
            else
            {
                request.ContentLength = Encoding.UTF8.GetBytes(Content).Length;
            }
            return request;
        }

        /// <summary>
        /// Processes the response by grabbing the response text out of the response and setting the HttpStatus we got back
        /// the call.  Finally after we've procesed, we close the response stream.
        /// </summary>
        /// <param name="response"></param>
        private void ProcessResponse(HttpWebResponse response)
        {
            ResponseText = GetResponseText(response);
            HttpStatus = response.StatusCode;
            BuildRawResponseText(response);
            response.Close();
        }

        /// <summary>
        /// I would normally make this more generic, but for the client, it just allows us to set the most common Headers.
        /// </summary>
        /// <param name="request">The reference to the request that was passed in our private CreateRequest() method.</param>
        private void SetHeaders(ref HttpWebRequest request)
        {
            if (Headers == null || Headers.Count == 0)
            {
                return;
            }

            if (Headers.ContainsKey("User-Agent"))
            {
                request.UserAgent = Headers["User-Agent"];
            }

            if (Headers.ContainsKey("Content-Type"))
            {
                request.ContentType = Headers["Content-Type"];
            }

            if (Headers.ContainsKey("Accept"))
            {
                request.Accept = Headers["Accept"];
            }

            // An explicit Content-Length header overrides the computed length, and an unparseable
            // value becomes 0. CreateRequest sets ContentLength again after this, so that later
            // value wins.
            if (Headers.ContainsKey("Content-Length"))
            {
                int l;
                if (!int.TryParse(Headers["Content-Length"], out l))
                {
                    l = 0;
                }
                request.ContentLength = l;
            }

            foreach (string key in Headers.Keys)
            {
                // These four are restricted headers that WebHeaderCollection.Add rejects, so they
                // go through the typed properties instead.
                if ("User-Agent" == key || "Content-Type" == key || "Content-Length" == key || "Accept" == key)
                {
                    continue;
                }
                request.Headers.Add(key, Headers[key]);
            }
        }

        /// <summary>
        /// Sets the Content (which is really post data and typically non-mulitipart).  The field structure looks like:
        /// <input type="text" name="UserName" />
        /// </summary>
        private void SetFormFields()
        {
            if (FormFields == null || FormFields.Count == 0)
            {
                return;
            }
            foreach (string key in FormFields.Keys)
            {
                if (false == string.IsNullOrEmpty(Content))
                {
                    Content += "&";
                }
                // Both name and value are URL-encoded and joined with "&". For example, a=1 and
                // b=x y give "a=1&b=x+y".
                Content += string.Format("{0}={1}", HttpUtility.UrlEncode(key), HttpUtility.UrlEncode(FormFields[key]));
            }
        }

        /// <summary>
        /// Sets the Content (which is really post data and multipart).  The field structure looks like:
        /// <input type="file" name="file" />
        /// </summary>
        private void AddMultiPartContent()
        {
            if (MultiPartContent == null || MultiPartContent.Count == 0)
            {
                return;
            }

            foreach (string key in MultiPartContent.Keys)
            {
                // Parts are not URL-encoded. The closing "--boundary--" line is not added here, so
                // it must be present elsewhere if the server requires it.
                Content += string.Format("--{0}\r\nContent-Disposition: form-data; name=\"{1}\"\r\n\r\n{2}\r\n", MultiPartBoundary, key, MultiPartContent[key]);
            }
        }

        /// <summary>
        /// A log friendly version of the "raw" request text.  A "raw" request gives you the entire request text that
        /// would show up in a telnet equivalent.
        /// </summary>
        /// <param name="request"></param>
        private void BuildRawRequestText(WebRequest request)
        {
            try
            {
                RawRequest = request.Method + " " + request.RequestUri + " HTTP/1.1" + Environment.NewLine;
                foreach (string key in request.Headers.Keys)
                {
                    // If they passed a nulled header we don't care.
                    if (key == null || request.Headers[key] == null) continue;
                    RawRequest += key + ": " + request.Headers[key] + Environment.NewLine;
                }
                RawRequest += Environment.NewLine + Content;
            }
            catch (Exception e)
            {
                DalneZoService.ServiceLogger.Error("Error in BuildRawRequestText()", e);
            }
        }

        /// <summary>
        /// A log friendly version of the "raw" response text.  A "raw" response gives you the entire response header and body text that
        /// would show up in a telnet equivalent.
        /// </summary>
        /// <param name="response">The response to build the 'Raw' Response from.</param>
        private void BuildRawResponseText(WebResponse response)
        {
            try
            {
                // Url is written where a status line would normally show the protocol; this text
                // exists only for logging.
                RawResponse = Environment.NewLine + Url + " HTTP/1.1 " + ((int)HttpStatus) + " " + HttpStatus + Environment.NewLine;
                foreach (string key in response.Headers.Keys)
                {
                    // If they passed a nulled header we don't care.
                    if (key == null || response.Headers[key] == null) continue;
                    RawResponse += key + ": " + response.Headers[key] + Environment.NewLine;
                }
                RawResponse += Environment.NewLine + ResponseText;
            }
            catch (Exception e)
            {
                DalneZoService.ServiceLogger.Error("Error in BuildRawResponseText()", e);
            }
        }

        /// <summary>
        /// Handles the WebException.  These are exceptions from the system request object that generally have
        /// status codes that we can parse.  If the proxy port is wrong then you'll kick off this exception.
        /// </summary>
        /// <param name="e"></param>
        private void HandleWebException(ref WebException e)
        {
            try
            {
                ExStatus = e.Status;
                // When e.Response is null, as with DNS or proxy failures, the cast dereference
                // throws. The catch below then supplies the fallback message.
                HttpStatus = ((HttpWebResponse)e.Response).StatusCode;
                ResponseText = GetResponseText((HttpWebResponse)e.Response);
                if (string.IsNullOrEmpty(ResponseText))
                {
                    ResponseText = string.Format("An unknown exception was caught by the client. Message: {0} StackTrace: {1}", e.Message, e.StackTrace);
                }

                BuildRawResponseText(e.Response);
            }
            catch
            {
                ResponseText = string.Format("An unknown exception was caught by the client. Message: {0} StackTrace: {1}", e.Message, e.StackTrace);
            }

            // The full raw request, including any credentials in the body or headers, is written
            // to the error log.
            DalneZoService.ServiceLogger.Error(RawRequest, e);
            DalneZoService.ServiceLogger.Error(ResponseText, e);
            RaiseFailedEvent(ResponseText, e);
        }

        /// <summary>
        /// Handles any other type of exception, returns an unknown status and logs the exception.
        /// </summary>
        /// <param name="e"></param>
        private void HandleUnknownException(ref Exception e)
        {
            // HttpStatus is left from any previous request, so callers should check ExStatus
            // first.
            ExStatus = WebExceptionStatus.UnknownError;
            ResponseText = string.Format("An unknown exception was caught by the client. Message: {0} StackTrace: {1}", e.Message, e.StackTrace);
            DalneZoService.ServiceLogger.Error(RawRequest, e);
            DalneZoService.ServiceLogger.Error(ResponseText, e);
            RaiseFailedEvent(ResponseText, e);
        }

        #endregion
    }

    /// <summary>
    /// A basic HttpEventArgs-like object carrying the outcome of a request.
    /// </summary>
    public class HttpEventArgs : EventArgs
    {
        public HttpStatusCode HttpStatus { get; set; }
        public WebExceptionStatus ExStatus { get; set; }
        public string ResponseText { get; set; }
    }

    public class HttpClientFailedArgs : EventArgs
    {
        public string Message { get; set; }
        public Exception ex { get; set; }
    }

    public class HttpEvents
    {
        //Delegates for callback
        public delegate void EventHandler(object sender, HttpEventArgs e);
        public delegate void ExceptionHandler(object sender, HttpClientFailedArgs e);

    }
}
