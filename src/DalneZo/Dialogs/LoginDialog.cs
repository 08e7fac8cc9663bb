/*
 * Login form that collects a username, a password and a save-password choice through a login
 * panel. OK checks both text boxes and shows an error balloon on the first failure. On success it
 * copies the panel's values into the public properties and closes with OK. Any other way of
 * closing reports Cancel.
 */
using System;


using System.Drawing;
using System.Windows.Forms;

using DalneZo.Controls;
using DalneZo.Extensions;
using DalneZo.Properties;
using DalneZo.Services;

namespace DalneZo.Dialogs
{
    public partial class LoginDialog : SkyForm
    {
        public string Username { get; set; }
        public string Password { get; set; }
        public bool SavePassword { get; set; }


        public LoginDialog(DalneZoService service, string username, string password)
            : base(service)
        {
            // These must be set before InitializeComponent, which passes Username and Password to
            // the login panel's constructor. Null inputs become empty strings.
            Username = username ?? String.Empty;
            Password = password ?? String.Empty;

            InitializeComponent();
            InitializeCustomStyles();

            // Result defaults to Cancel, so closing the form without a successful OK reports
            // Cancel.
            DialogResult = DialogResult.Cancel;

            TheLoginPanel.TheUsernameTextBox.KeyPress += LoginPanelTextBox_KeyPress;
            TheLoginPanel.ThePasswordTextBox.KeyPress += LoginPanelTextBox_KeyPress;

            TheBalloonTip.ShowCloseButton = false;
            TheBalloonTip.CaptionIcon     = SystemIcons.Error;

            Load += LoginDialog_Load;
        }

        void LoginDialog_Load(object sender, EventArgs e)
        {
            TopMost = true;
        }

        private void InitializeCustomStyles()
        {
            TheCancelButton.ConfigureButton(SkyButtonColor.White, SkyButtonSize.Small);
            TheOKButton.ConfigureButton(SkyButtonColor.Orange, SkyButtonSize.Small);
        }

        public void  TheOKButton_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(TheLoginPanel.TheUsernameTextBox.Text))
            {
                TheBalloonTip.SetBalloonCaption(TheLoginPanel.TheUsernameTextBox,"Please enter a valid username.");
                TheBalloonTip.ShowBalloon(TheLoginPanel.TheUsernameTextBox);
                return;
            }

            // The password is also rejected when the box is not masking its characters, even if it
            // holds text.
            if (String.IsNullOrEmpty(TheLoginPanel.ThePasswordTextBox.Text) ||
                !TheLoginPanel.ThePasswordTextBox.UseSystemPasswordChar)
            {
                TheBalloonTip.SetBalloonCaption(TheLoginPanel.ThePasswordTextBox, "Please enter your password.");
                TheBalloonTip.ShowBalloon(TheLoginPanel.ThePasswordTextBox);
                return;
            }

            // Values are read from the panel's own properties, not from the text boxes checked
            // above.
            Username       = TheLoginPanel.Username;
            Password       = TheLoginPanel.Password;
            SavePassword   = TheLoginPanel.SavePassword;
            DialogResult   = DialogResult.OK;

            Close();
        }

        private void LoginPanelTextBox_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Enter in either text box acts like clicking OK, but only while OK is enabled. Null
            // arguments are passed because the handler does not read them.
            if (TheOKButton.Enabled &&  ((char) Keys.Return) == e.KeyChar)
                TheOKButton_Click(null, null);
        }

        private void TheDialog_DragDialog(object sender, MouseEventArgs e)
        {
            // Wired to MouseDown on the header panel, label and logo, so the user can drag the
            // dialog by its header.
            SkyDrawing.DragDialog(Handle, e);
        }

        private void TheCancelButton_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }
}
