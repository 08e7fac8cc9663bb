using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CefSharp.WinForms;

namespace DalneZo.Dialogs
{
	partial class WebBrowserDialog
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region Windows Form Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(WebBrowserDialog));
			this.TheWebBrowser = new ChromiumWebBrowser();
			this.SuspendLayout();
			//
			// TheWebBrowser
			//
			this.TheWebBrowser.Dock = DockStyle.Fill;
			this.TheWebBrowser.Location = new System.Drawing.Point(0, 0);
			this.TheWebBrowser.Margin = new Padding(4);
			this.TheWebBrowser.Name = "TheWebBrowser";
			this.TheWebBrowser.Size = new System.Drawing.Size(1094, 767);
			this.TheWebBrowser.TabIndex = 0;
			//
			// WebBrowserDialog
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ClientSize = new System.Drawing.Size(1094, 767);
			this.Controls.Add(this.TheWebBrowser);
			this.Icon = (System.Drawing.Icon)(resources.GetObject("$this.Icon"));
			this.Margin = new Padding(4);
			this.Name = "WebBrowserDialog";
			this.Text = "DalneZo";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WebBrowserDialog_FormClosing);
			this.Load += new System.EventHandler(this.WebBrowserDialog_Load);
			this.Shown += new EventHandler(this.WebBrowserDialog_Shown);
			this.ResumeLayout(false);
		}
		#endregion

		private ChromiumWebBrowser TheWebBrowser;
	}
}
