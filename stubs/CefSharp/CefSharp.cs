// Stand-in for the CefSharp core types (the Chromium embedding library, not available here) that the
// callers use: the events' argument types, the object repository and the browser extension methods.
using System;
using System.Collections.Generic;
using CefSharp.WinForms;

namespace CefSharp
{
    public class IsBrowserInitializedChangedEventArgs : EventArgs
    {
        public bool IsBrowserInitialized { get; }

        public IsBrowserInitializedChangedEventArgs(bool isBrowserInitialized)
        {
            IsBrowserInitialized = isBrowserInitialized;
        }
    }

    /// <summary>Objects that a page binds by name with CefSharp.BindObjectAsync(name).</summary>
    public class JavascriptObjectRepository
    {
        internal readonly Dictionary<string, object> Objects = new Dictionary<string, object>();

        public void Register(string name, object objectToBind, bool isAsync = false)
        {
            Objects[name] = objectToBind;
        }
    }

    public static class WebBrowserExtensions
    {
        /// <summary>Runs the script in the page after the current event, on the UI thread.</summary>
        public static void ExecuteScriptAsync(this ChromiumWebBrowser browser, string script)
        {
            browser.ExecuteScriptAsync(script);
        }

        /// <summary>Runs the script once the page loading now (or the one loaded) has run its own scripts.</summary>
        public static void ExecuteScriptAsyncWhenPageLoaded(this ChromiumWebBrowser browser, string script)
        {
            browser.ExecuteScriptAsyncWhenPageLoaded(script);
        }

        /// <summary>There are no developer tools in this stand-in: nothing to show.</summary>
        public static void ShowDevTools(this ChromiumWebBrowser browser)
        {
        }

        /// <summary>There are no developer tools in this stand-in: nothing to close.</summary>
        public static void CloseDevTools(this ChromiumWebBrowser browser)
        {
        }
    }
}
