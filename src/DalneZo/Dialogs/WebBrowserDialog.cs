/*
 * Hosts an embedded Chromium browser that loads the given URL once it is initialized, exposes the
 * service to page scripts as norletecProxy, and re-injects a script resource after every address
 * change. The first close request is cancelled and asks the page to run getOrder, if it exists.
 * The service's OrderIdReceived event then calls Close again, and that close goes through.
 */
using System;
using System.Windows.Forms;
using CefSharp;
using DalneZo.Services;
using DalneZo.Properties;

namespace DalneZo.Dialogs
{

	public partial class WebBrowserDialog : Form
	{
		/// <summary>
		/// Set by the first close attempt so that the next one is allowed through.
		/// </summary>
		public bool Shutdown = false;

		public  string TheUrl { get; set; }
		public DalneZoService TheService { get; set; }

		int _rightClickCount = 0;

		protected override void WndProc(ref Message message)
		{
			// 0xa4 is the Windows non-client right-button-down message; these clicks are
			// swallowed, and from the third click onward each one opens dev tools.
			if (0xa4 == message.Msg) {
				_rightClickCount++;
				if (3 <= _rightClickCount) {
					TheWebBrowser.ShowDevTools();
				}
				return;
			}
			base.WndProc(ref message);
		}
		public WebBrowserDialog(DalneZoService service, string url)
		{
			InitializeComponent();
			TheService = service;
			TheUrl = url;
			TheService.OrderIdReceived += TheService_OrderIdReceived;
		}

		private void WebBrowserDialog_Load(object sender, EventArgs e) {
			TheWebBrowser.AddressChanged += (s, args) => {
				TheWebBrowser.ExecuteScriptAsyncWhenPageLoaded(Resources.jsproxy);
			};
			// If initialization has already finished, the event will not fire again, so the page
			// is loaded directly.
			if (TheWebBrowser.IsBrowserInitialized) {
				ShowDalneZo();
			} else
				TheWebBrowser.IsBrowserInitializedChanged += WebBrowser_IsBrowserInitializedChanged;
		}

		private void WebBrowserDialog_Shown(object sender, EventArgs e) {
			if (null == TheService)
				return;
			try {
				TopMost = true;
				// Centres the form on the session, for example session Top 100, Height 600 and
				// form Height 400 give 100 + 300 - 200 = 200.
				Top = TheService.Session.Top + TheService.Session.Height / 2 - Height / 2;
				Left = TheService.Session.Left + TheService.Session.Width / 2 - Width / 2;
			} catch (Exception ex) {
				DalneZoService.ServiceLogger.Error("Unable to set window position", ex);
			}
		}

		void WebBrowser_IsBrowserInitializedChanged(object sender, IsBrowserInitializedChangedEventArgs e) {
			if (!e.IsBrowserInitialized)
				return;
			ShowDalneZo();
		}

		public void ShowDalneZo() {
			TheWebBrowser.JavascriptObjectRepository.Register("norletecProxy", TheService, true);
			TheWebBrowser.Load(TheUrl);
		}

		private void WebBrowserDialog_FormClosing(object sender, FormClosingEventArgs e) {
			if (Shutdown) {
				TheWebBrowser.CloseDevTools();
			} else {
				Shutdown = true;
				e.Cancel = true;
				// The form stays open until the service raises OrderIdReceived.
				TheWebBrowser.ExecuteScriptAsync("if(\"getOrder\" in window) window.getOrder();");
			}
		}

		void TheService_OrderIdReceived() {
			Close();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
