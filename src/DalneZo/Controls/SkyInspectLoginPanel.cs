/*
 * Hosts username and password boxes that show gray placeholder words until focused, plus a
 * save-password checkbox. The Username, Password and SavePassword properties are seeded by the
 * constructor and then kept in step through TextChanged and CheckedChanged handlers. The password
 * box uses its UseSystemPasswordChar flag to record whether its placeholder has already been
 * cleared. When the panel sits on a SkyForm, the placeholder colour is taken from that form's
 * DisabledColor.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DalneZo.Controls
{
    public class SkyInspectLoginPanel : UserControl
    {
        #region auto-gernerated code
        private System.ComponentModel.IContainer components = null;

        public System.Windows.Forms.PictureBox      TheLoginInfoIcon;
        public System.Windows.Forms.CheckBox        TheSavePasswordCheckBox;
        public System.Windows.Forms.TextBox         TheUsernameTextBox;
        public System.Windows.Forms.TextBox         ThePasswordTextBox;
        public System.Windows.Forms.Label           TheUsernameLabel;
        public System.Windows.Forms.Label           TheLoginResultLabel;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.TheLoginInfoIcon = new System.Windows.Forms.PictureBox();
            this.TheSavePasswordCheckBox = new System.Windows.Forms.CheckBox();
            this.TheUsernameTextBox = new System.Windows.Forms.TextBox();
            this.ThePasswordTextBox = new System.Windows.Forms.TextBox();
            this.TheUsernameLabel = new System.Windows.Forms.Label();
            this.TheLoginResultLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.TheLoginInfoIcon)).BeginInit();
            this.SuspendLayout();
            // 
            // TheLoginInfoIcon
            // 
            this.TheLoginInfoIcon.BackgroundImage = global::DalneZo.Properties.Resources.info;
            this.TheLoginInfoIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.TheLoginInfoIcon.Location = new System.Drawing.Point(35, 41);
            this.TheLoginInfoIcon.Name = "TheLoginInfoIcon";
            this.TheLoginInfoIcon.Size = new System.Drawing.Size(18, 17);
            this.TheLoginInfoIcon.TabIndex = 25;
            this.TheLoginInfoIcon.TabStop = false;
            // 
            // TheSavePasswordCheckBox
            // 
            this.TheSavePasswordCheckBox.AutoSize = true;
            this.TheSavePasswordCheckBox.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheSavePasswordCheckBox.Location = new System.Drawing.Point(162, 260);
            this.TheSavePasswordCheckBox.Name = "TheSavePasswordCheckBox";
            this.TheSavePasswordCheckBox.Size = new System.Drawing.Size(114, 20);
            this.TheSavePasswordCheckBox.TabIndex = 19;
            this.TheSavePasswordCheckBox.Text = "Save Password";
            this.TheSavePasswordCheckBox.UseVisualStyleBackColor = true;
            // 
            // TheUsernameTextBox
            // 
            this.TheUsernameTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TheUsernameTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheUsernameTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(167)))), ((int)(((byte)(167)))), ((int)(((byte)(167)))));
            this.TheUsernameTextBox.Location = new System.Drawing.Point(167, 186);
            this.TheUsernameTextBox.Name = "TheUsernameTextBox";
            this.TheUsernameTextBox.Size = new System.Drawing.Size(276, 15);
            this.TheUsernameTextBox.TabIndex = 20;
            this.TheUsernameTextBox.Text = "Username";
            this.TheUsernameTextBox.EnabledChanged += new System.EventHandler(this.TheUsernameTextBox_EnabledChanged);
            this.TheUsernameTextBox.Enter += new System.EventHandler(this.TheUsernameTextBox_Enter);
            this.TheUsernameTextBox.Leave += new System.EventHandler(this.TheUsernameTextBox_Leave);
            // 
            // ThePasswordTextBox
            // 
            this.ThePasswordTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.ThePasswordTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ThePasswordTextBox.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(167)))), ((int)(((byte)(167)))), ((int)(((byte)(167)))));
            this.ThePasswordTextBox.Location = new System.Drawing.Point(167, 226);
            this.ThePasswordTextBox.Name = "ThePasswordTextBox";
            this.ThePasswordTextBox.Size = new System.Drawing.Size(276, 15);
            this.ThePasswordTextBox.TabIndex = 21;
            this.ThePasswordTextBox.Text = "Password";
            this.ThePasswordTextBox.EnabledChanged += new System.EventHandler(this.ThePasswordTextBox_EnabledChanged);
            this.ThePasswordTextBox.Enter += new System.EventHandler(this.ThePasswordTextBox_Enter);
            this.ThePasswordTextBox.Leave += new System.EventHandler(this.ThePasswordTextBox_Leave);
            // 
            // TheUsernameLabel
            // 
            this.TheUsernameLabel.BackColor = System.Drawing.Color.White;
            this.TheUsernameLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheUsernameLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TheUsernameLabel.Location = new System.Drawing.Point(55, 42);
            this.TheUsernameLabel.Name = "TheUsernameLabel";
            this.TheUsernameLabel.Size = new System.Drawing.Size(529, 83);
            this.TheUsernameLabel.TabIndex = 18;
            this.TheUsernameLabel.Text = "Welcome to the DalneZo import wizard.  Log in using your DalneZo username and pas" +
    "sword.";
            // 
            // TheLoginResultLabel
            // 
            this.TheLoginResultLabel.BackColor = System.Drawing.Color.Transparent;
            this.TheLoginResultLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheLoginResultLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TheLoginResultLabel.Location = new System.Drawing.Point(277, 292);
            this.TheLoginResultLabel.Name = "TheLoginResultLabel";
            this.TheLoginResultLabel.Size = new System.Drawing.Size(273, 23);
            this.TheLoginResultLabel.TabIndex = 22;
            this.TheLoginResultLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // SkyInspectLoginPanel
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.TheLoginInfoIcon);
            this.Controls.Add(this.TheSavePasswordCheckBox);
            this.Controls.Add(this.TheUsernameTextBox);
            this.Controls.Add(this.ThePasswordTextBox);
            this.Controls.Add(this.TheUsernameLabel);
            this.Controls.Add(this.TheLoginResultLabel);
            this.Name = "SkyInspectLoginPanel";
            this.Size = new System.Drawing.Size(617, 390);
            ((System.ComponentModel.ISupportInitialize)(this.TheLoginInfoIcon)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        public string   Username        { get; set; }
        public string   Password        { get; set; }
        public bool     SavePassword    { get; set; }

        public SkyInspectLoginPanel(string username, string password)
        {
            this.Username   = username;
            this.Password   = password;

            InitializeComponent();

            // The Enter handler runs before the saved value is written because it clears the box
            // only while it still holds the placeholder, and it also switches the text to black.
            // Supplying either value ticks the save box.
            if (!string.IsNullOrEmpty(username))
            {
                TheUsernameTextBox_Enter(null, null);

                TheUsernameTextBox.Text     = username;
                SavePassword                = true;
                TheSavePasswordCheckBox.Checked = true;
            }

            if(!string.IsNullOrEmpty(password))
            {
                ThePasswordTextBox_Enter(null, null);

                ThePasswordTextBox.Text     = password;
                SavePassword                = true;
                TheSavePasswordCheckBox.Checked = true;
            }

            // These handlers are attached last so the initial placeholder text does not overwrite
            // the properties. A box that is left empty later puts its placeholder word back, and
            // that word is then copied into the matching property.
            TheUsernameTextBox.TextChanged  += (s, args) => { this.Username     = TheUsernameTextBox.Text; };
            ThePasswordTextBox.TextChanged  += (s, args) => { this.Password     = ThePasswordTextBox.Text; };
            TheSavePasswordCheckBox.CheckedChanged += (s, args) => { this.SavePassword = TheSavePasswordCheckBox.Checked; };
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            //draw outline boxes for text boxes
            foreach (Control ctrl in this.Controls)
            {
                // Unlike SkyForm, this matches any TextBox, using the same outline geometry.
                if (ctrl is TextBox)
                {
                    TextBox textBox = ctrl as TextBox;

                    if (textBox.Visible)
                    {
                        using (Pen pen = new Pen(Color.DarkGray, 1))
                        {
                            SkyDrawing.DrawBorder(e.Graphics, pen, textBox.Location.X - 6, textBox.Location.Y + textBox.Size.Height + 8, textBox.Location.X + textBox.Size.Width + 6, textBox.Location.Y - 8);
                        }
                    }
                }
            }

            base.OnPaint(e);
        }

        #region GotFocus / LostFocus handlers for textboxes
        public void TheUsernameTextBox_Enter(object sender, EventArgs e)
        {
            // The check compares with the exact placeholder, so a user who actually types
            // "Username" has it cleared on the next focus.
            if("Username" != this.TheUsernameTextBox.Text)
                return;

            TheUsernameTextBox.Text         = string.Empty;
            TheUsernameTextBox.ForeColor    = Color.Black;
        }

        public void TheUsernameTextBox_Leave(object sender, EventArgs e)
        {
            if(!string.IsNullOrEmpty(TheUsernameTextBox.Text))
            return;

            TheUsernameTextBox.Text = "Username";

            // Outside a SkyForm the placeholder keeps whatever colour the box last had, which is
            // black after the box has been entered.
            if (ParentForm is SkyForm)
            {
                TheUsernameTextBox.ForeColor = (ParentForm as SkyForm).DisabledColor;
            }
        }

        public void ThePasswordTextBox_Enter(object sender, EventArgs e)
        {
            // Masking doubles as a flag that the placeholder is gone, so focusing the box again
            // keeps what the user typed.
            if(this.ThePasswordTextBox.UseSystemPasswordChar)
                return;

            ThePasswordTextBox.Text         = string.Empty;
            ThePasswordTextBox.ForeColor    = Color.Black;
            ThePasswordTextBox.UseSystemPasswordChar = true;
        }

        public void ThePasswordTextBox_Leave(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.ThePasswordTextBox.Text))
                return;

            ThePasswordTextBox.Text     = "Password";
            // Masking is turned off so the placeholder word is readable. This also re-arms the
            // Enter handler to clear the box next time.
            ThePasswordTextBox.UseSystemPasswordChar = false;

            if(ParentForm is SkyForm)
            {
                ThePasswordTextBox.ForeColor = (ParentForm as SkyForm).DisabledColor;
            }
        }
        #endregion

        private void TheUsernameTextBox_EnabledChanged(object sender, EventArgs e)
        {

        }

        private void ThePasswordTextBox_EnabledChanged(object sender, EventArgs e)
        {

        }
    }
}
