// Stand-in for CefSharp.WinForms' ChromiumWebBrowser (the embedded Chromium browser, not available
// here): a plain control that fetches a page, runs its inline scripts and the injected ones with Jint,
// lets those scripts call the objects registered in its JavascriptObjectRepository, and runs
// ExecuteScriptAsync's script on the UI thread after the current event. It draws no page.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Jint;
using Jint.Native;
using Jint.Runtime.Interop;

namespace CefSharp.WinForms
{
    public class ChromiumWebBrowser : Control
    {
        private static readonly Regex InlineScript = new Regex(@"<script\b(?<attrs>[^>]*)>(?<code>.*?)</script\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        private readonly List<string> _whenLoaded = new List<string>();
        private Engine _engine;
        private bool _loading;

        public bool IsBrowserInitialized { get; private set; }

        public JavascriptObjectRepository JavascriptObjectRepository { get; } = new JavascriptObjectRepository();

        public event EventHandler<IsBrowserInitializedChangedEventArgs> IsBrowserInitializedChanged;

        public event EventHandler AddressChanged;

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The browser comes up after its window, as Chromium's does.
            BeginInvoke(new Action(() =>
            {
                IsBrowserInitialized = true;
                IsBrowserInitializedChanged?.Invoke(this, new IsBrowserInitializedChangedEventArgs(true));
            }));
        }

        /// <summary>Starts loading the page; it is fetched and its scripts run after the current event.</summary>
        public void Load(string url)
        {
            _loading = true;
            BeginInvoke(new Action(() => Navigate(url)));
        }

        private void Navigate(string url)
        {
            AddressChanged?.Invoke(this, EventArgs.Empty);
            string html;
            try
            {
                using (WebClient client = new WebClient { Encoding = Encoding.UTF8 })
                {
                    html = client.DownloadString(url);
                }
            }
            catch (WebException ex)
            {
                Trace.WriteLine($"ChromiumWebBrowser: unable to load {url}: {ex.Message}");
                html = string.Empty;
            }
            _engine = new Engine();
            _engine.SetValue("window", _engine.Global);
            JsValue cefSharp = _engine.Object.Construct(new JsValue[0]);
            cefSharp.AsObject().FastAddProperty("BindObjectAsync", new ClrFunctionInstance(_engine, BindObjectAsync), true, false, true);
            _engine.SetValue("CefSharp", cefSharp);
            foreach (Match m in InlineScript.Matches(html))
            {
                if (!m.Groups["attrs"].Value.ToLowerInvariant().Contains("src="))
                {
                    Run(m.Groups["code"].Value);
                }
            }
            _loading = false;
            string[] whenLoaded = _whenLoaded.ToArray();
            _whenLoaded.Clear();
            foreach (string script in whenLoaded)
            {
                Run(script);
            }
        }

        /// <summary>CefSharp.BindObjectAsync(name, ...): puts the registered objects named on window.</summary>
        private JsValue BindObjectAsync(JsValue thisObject, JsValue[] arguments)
        {
            foreach (JsValue name in arguments)
            {
                object bound;
                if (name.IsString() && JavascriptObjectRepository.Objects.TryGetValue(name.AsString(), out bound))
                {
                    _engine.Global.Put(name.AsString(), JsValue.FromObject(_engine, bound), false);
                }
            }
            return JsValue.Undefined;
        }

        private void Run(string script)
        {
            if (null == _engine)
            {
                return;
            }
            try
            {
                _engine.Execute(script);
            }
            catch (Exception ex)
            {
                // a page's script error goes to the console and the page goes on, as in a browser
                Trace.WriteLine($"ChromiumWebBrowser: script error: {ex.Message}");
            }
        }

        internal void ExecuteScriptAsync(string script)
        {
            BeginInvoke(new Action(() => Run(script)));
        }

        internal void ExecuteScriptAsyncWhenPageLoaded(string script)
        {
            if (!_loading && null != _engine)
            {
                ExecuteScriptAsync(script);
                return;
            }
            _whenLoaded.Add(script);
        }
    }
}
