/*
 * A modal address form: callers set or read Street, City, State, Zip and Unit through properties
 * that pass straight to the text boxes. The constructor builds the designer layout, styles the
 * buttons, enables the text boxes and defaults the result to Cancel. OK checks Street, City, State
 * and Zip in that order, stops at the first empty one with a balloon on that box, and sets OK only
 * when all four have text; Unit is not checked.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DalneZo.Controls;
using DalneZo.Properties;
using DalneZo.Services;

namespace DalneZo.Dialogs
{
    public class DetailDialog : SkyForm
    {
        private IContainer components;
        public DevComponents.DotNetBar.BalloonTip balloonTip;
        public PictureBox TheInfoIcon;
        public Label TheInfoLabel;
        private Label TheStreetLabel;
        private SkyTextBox TheStreetTextBox;
        private Panel TheHeaderPanel;
        private Label TheHeaderLabel;
        private PictureBox TheCompanyLogoPictureBox;
        private Label TheCityLabel;
        private Label TheStateLabel;
        private Label TheZipLabel;
        private Label TheUnitLabel;
        private SkyTextBox TheCityTextBox;
        private SkyTextBox TheStateTextBox;
        private SkyTextBox TheZipTextBox;
        private SkyTextBox TheUnitTextBox;
        private SkyButton TheCancelButton;
        private SkyButton TheOKButton;

        public string Street { get { return TheStreetTextBox.Text; } set { TheStreetTextBox.Text = value; } }
        public string City { get { return TheCityTextBox.Text; } set { TheCityTextBox.Text = value; } }
        public string State { get { return TheStateTextBox.Text; } set { TheStateTextBox.Text = value; } }
        public string Zip { get { return TheZipTextBox.Text; } set { TheZipTextBox.Text = value; } }
        public string Unit { get { return TheUnitTextBox.Text; } set { TheUnitTextBox.Text = value; } }

        public DetailDialog(DalneZoService service) :
            base(service)
        {
            InitializeComponent();
            InitializeCustomStyles();

            // The designer leaves every text box disabled, and this loop turns them on. It only
            // walks the form's direct children, so a text box moved into a panel would stay
            // disabled.
            foreach (object item in this.Controls)
            {
                if (item is SkyTextBox)
                {
                    (item as SkyTextBox).Enabled = true;
                }
            }
            // Defaulting to Cancel means closing the form any way other than a passing OK reports
            // Cancel.
            DialogResult = DialogResult.Cancel;
            Load += DetailDialog_Load;
        }

        private void DetailDialog_Load(object sender, EventArgs e)
        {
            TopMost = true;
        }

        private void InitializeCustomStyles()
        {
            TheCancelButton.ConfigureButton(SkyButtonColor.White, SkyButtonSize.Small);
            TheOKButton.ConfigureButton(SkyButtonColor.Orange, SkyButtonSize.Small);
        }

        /// <summary>
        /// Wired to MouseDown on the header panel, header label and logo, so pressing anywhere on
        /// the header moves the window by the form's handle.
        /// </summary>
        private void DragDialog(object sender, MouseEventArgs e)
        {
            DalneZo.Controls.SkyDrawing.DragDialog(Handle, e);
        }

        /// <summary>
        /// IsNullOrEmpty lets a value of only spaces pass. An early return leaves the form open;
        /// setting OK is what closes it.
        /// </summary>
        private void TheOKButton_Click(object sender, EventArgs e)
        {
            if (String.IsNullOrEmpty(this.Street))
            {
                balloonTip.SetBalloonCaption(TheStreetTextBox, "Street Address is required.");
                balloonTip.ShowBalloon(TheStreetTextBox);
                return;
            }

            if (String.IsNullOrEmpty(this.City))
            {
                balloonTip.SetBalloonCaption(TheCityTextBox, "City is required.");
                balloonTip.ShowBalloon(TheCityTextBox);
                return;
            }

            if (String.IsNullOrEmpty(this.State))
            {
                balloonTip.SetBalloonCaption(TheStateTextBox, "State is required.");
                balloonTip.ShowBalloon(TheStateTextBox);
                return;
            }

            if (String.IsNullOrEmpty(this.Zip))
            {
                balloonTip.SetBalloonCaption(TheZipTextBox, "Zip is required.");
                balloonTip.ShowBalloon(TheZipTextBox);
                return;
            }

            DialogResult = DialogResult.OK;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// The Cancel button carries DialogResult.Cancel and closes the form without code, while
        /// the OK button has none, so it closes only through TheOKButton_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DetailDialog));
            this.TheInfoIcon = new System.Windows.Forms.PictureBox();
            this.TheInfoLabel = new System.Windows.Forms.Label();
            this.TheStreetLabel = new System.Windows.Forms.Label();
            this.TheStreetTextBox = new DalneZo.Controls.SkyTextBox();
            this.TheHeaderPanel = new System.Windows.Forms.Panel();
            this.TheHeaderLabel = new System.Windows.Forms.Label();
            this.TheCompanyLogoPictureBox = new System.Windows.Forms.PictureBox();
            this.TheCityLabel = new System.Windows.Forms.Label();
            this.TheStateLabel = new System.Windows.Forms.Label();
            this.TheZipLabel = new System.Windows.Forms.Label();
            this.TheUnitLabel = new System.Windows.Forms.Label();
            this.TheCityTextBox = new DalneZo.Controls.SkyTextBox();
            this.TheStateTextBox = new DalneZo.Controls.SkyTextBox();
            this.TheZipTextBox = new DalneZo.Controls.SkyTextBox();
            this.TheUnitTextBox = new DalneZo.Controls.SkyTextBox();
            this.TheCancelButton = new DalneZo.Controls.SkyButton();
            this.TheOKButton = new DalneZo.Controls.SkyButton();
            this.balloonTip = new DevComponents.DotNetBar.BalloonTip();
            ((System.ComponentModel.ISupportInitialize)(this.TheInfoIcon)).BeginInit();
            this.TheHeaderPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TheCompanyLogoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // TheInfoIcon
            // 
            this.TheInfoIcon.BackgroundImage = global::DalneZo.Properties.Resources.info;
            this.TheInfoIcon.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.TheInfoIcon.Location = new System.Drawing.Point(33, 94);
            this.TheInfoIcon.Name = "TheInfoIcon";
            this.TheInfoIcon.Size = new System.Drawing.Size(18, 17);
            this.TheInfoIcon.TabIndex = 27;
            this.TheInfoIcon.TabStop = false;
            // 
            // TheInfoLabel
            // 
            this.TheInfoLabel.BackColor = System.Drawing.Color.White;
            this.TheInfoLabel.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheInfoLabel.ForeColor = System.Drawing.SystemColors.ControlText;
            this.TheInfoLabel.Location = new System.Drawing.Point(53, 95);
            this.TheInfoLabel.Name = "TheInfoLabel";
            this.TheInfoLabel.Size = new System.Drawing.Size(529, 50);
            this.TheInfoLabel.TabIndex = 26;
            this.TheInfoLabel.Text = "Verify subject address below";
            // 
            // TheStreetLabel
            // 
            this.TheStreetLabel.AutoSize = true;
            this.TheStreetLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheStreetLabel.Location = new System.Drawing.Point(78, 192);
            this.TheStreetLabel.Name = "TheStreetLabel";
            this.TheStreetLabel.Size = new System.Drawing.Size(46, 14);
            this.TheStreetLabel.TabIndex = 28;
            this.TheStreetLabel.Text = "Street:";
            // 
            // TheStreetTextBox
            // 
            this.TheStreetTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TheStreetTextBox.Enabled = false;
            this.TheStreetTextBox.EnabledBlurTarget = null;
            this.TheStreetTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheStreetTextBox.Location = new System.Drawing.Point(143, 190);
            this.TheStreetTextBox.Name = "TheStreetTextBox";
            this.TheStreetTextBox.Size = new System.Drawing.Size(364, 15);
            this.TheStreetTextBox.TabIndex = 29;
            // 
            // TheHeaderPanel
            // 
            this.TheHeaderPanel.BackColor = System.Drawing.Color.White;
            this.TheHeaderPanel.Controls.Add(this.TheHeaderLabel);
            this.TheHeaderPanel.Controls.Add(this.TheCompanyLogoPictureBox);
            this.TheHeaderPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheHeaderPanel.Location = new System.Drawing.Point(6, 4);
            this.TheHeaderPanel.Name = "TheHeaderPanel";
            this.TheHeaderPanel.Size = new System.Drawing.Size(595, 57);
            this.TheHeaderPanel.TabIndex = 30;
            this.TheHeaderPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragDialog);
            // 
            // TheHeaderLabel
            // 
            this.TheHeaderLabel.AutoSize = true;
            this.TheHeaderLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheHeaderLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheHeaderLabel.ForeColor = System.Drawing.Color.Black;
            this.TheHeaderLabel.Location = new System.Drawing.Point(15, 21);
            this.TheHeaderLabel.Name = "TheHeaderLabel";
            this.TheHeaderLabel.Size = new System.Drawing.Size(0, 19);
            this.TheHeaderLabel.TabIndex = 20;
            this.TheHeaderLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragDialog);
            // 
            // TheCompanyLogoPictureBox
            // 
            this.TheCompanyLogoPictureBox.BackColor = System.Drawing.Color.White;
            this.TheCompanyLogoPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheCompanyLogoPictureBox.Image = global::DalneZo.Properties.Resources.NORLETECSky_Mark;
            this.TheCompanyLogoPictureBox.InitialImage = global::DalneZo.Properties.Resources.NORLETECSky_Mark;
            this.TheCompanyLogoPictureBox.Location = new System.Drawing.Point(7, 15);
            this.TheCompanyLogoPictureBox.Name = "TheCompanyLogoPictureBox";
            this.TheCompanyLogoPictureBox.Size = new System.Drawing.Size(148, 42);
            this.TheCompanyLogoPictureBox.TabIndex = 3;
            this.TheCompanyLogoPictureBox.TabStop = false;
            this.TheCompanyLogoPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.DragDialog);
            // 
            // TheCityLabel
            // 
            this.TheCityLabel.AutoSize = true;
            this.TheCityLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheCityLabel.Location = new System.Drawing.Point(93, 233);
            this.TheCityLabel.Name = "TheCityLabel";
            this.TheCityLabel.Size = new System.Drawing.Size(31, 14);
            this.TheCityLabel.TabIndex = 31;
            this.TheCityLabel.Text = "City:";
            // 
            // TheStateLabel
            // 
            this.TheStateLabel.AutoSize = true;
            this.TheStateLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheStateLabel.Location = new System.Drawing.Point(83, 274);
            this.TheStateLabel.Name = "TheStateLabel";
            this.TheStateLabel.Size = new System.Drawing.Size(41, 14);
            this.TheStateLabel.TabIndex = 32;
            this.TheStateLabel.Text = "State:";
            // 
            // TheZipLabel
            // 
            this.TheZipLabel.AutoSize = true;
            this.TheZipLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheZipLabel.Location = new System.Drawing.Point(97, 315);
            this.TheZipLabel.Name = "TheZipLabel";
            this.TheZipLabel.Size = new System.Drawing.Size(27, 14);
            this.TheZipLabel.TabIndex = 33;
            this.TheZipLabel.Text = "Zip:";
            // 
            // TheUnitLabel
            // 
            this.TheUnitLabel.AutoSize = true;
            this.TheUnitLabel.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheUnitLabel.Location = new System.Drawing.Point(388, 315);
            this.TheUnitLabel.Name = "TheUnitLabel";
            this.TheUnitLabel.Size = new System.Drawing.Size(33, 14);
            this.TheUnitLabel.TabIndex = 34;
            this.TheUnitLabel.Text = "Unit:";
            // 
            // TheCityTextBox
            // 
            this.TheCityTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TheCityTextBox.Enabled = false;
            this.TheCityTextBox.EnabledBlurTarget = null;
            this.TheCityTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheCityTextBox.Location = new System.Drawing.Point(143, 231);
            this.TheCityTextBox.Name = "TheCityTextBox";
            this.TheCityTextBox.Size = new System.Drawing.Size(364, 15);
            this.TheCityTextBox.TabIndex = 35;
            // 
            // TheStateTextBox
            // 
            this.TheStateTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TheStateTextBox.Enabled = false;
            this.TheStateTextBox.EnabledBlurTarget = null;
            this.TheStateTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheStateTextBox.Location = new System.Drawing.Point(143, 272);
            this.TheStateTextBox.Name = "TheStateTextBox";
            this.TheStateTextBox.Size = new System.Drawing.Size(364, 15);
            this.TheStateTextBox.TabIndex = 36;
            // 
            // TheZipTextBox
            // 
            this.TheZipTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TheZipTextBox.Enabled = false;
            this.TheZipTextBox.EnabledBlurTarget = null;
            this.TheZipTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheZipTextBox.Location = new System.Drawing.Point(143, 313);
            this.TheZipTextBox.Name = "TheZipTextBox";
            this.TheZipTextBox.Size = new System.Drawing.Size(230, 15);
            this.TheZipTextBox.TabIndex = 37;
            // 
            // TheUnitTextBox
            // 
            this.TheUnitTextBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.TheUnitTextBox.Enabled = false;
            this.TheUnitTextBox.EnabledBlurTarget = null;
            this.TheUnitTextBox.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheUnitTextBox.Location = new System.Drawing.Point(436, 313);
            this.TheUnitTextBox.Name = "TheUnitTextBox";
            this.TheUnitTextBox.Size = new System.Drawing.Size(70, 15);
            this.TheUnitTextBox.TabIndex = 38;
            // 
            // TheCancelButton
            // 
            this.TheCancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.TheCancelButton.ButtonDisabledImage = null;
            this.TheCancelButton.ButtonHoverImage = null;
            this.TheCancelButton.ButtonImage = null;
            this.TheCancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.TheCancelButton.EnabledBlurTarget = this.TheHeaderPanel;
            this.TheCancelButton.FlatAppearance.BorderSize = 0;
            this.TheCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TheCancelButton.Location = new System.Drawing.Point(415, 469);
            this.TheCancelButton.Name = "TheCancelButton";
            this.TheCancelButton.Size = new System.Drawing.Size(83, 34);
            this.TheCancelButton.TabIndex = 19;
            this.TheCancelButton.Text = "Cancel";
            this.TheCancelButton.UseVisualStyleBackColor = true;
            // 
            // TheOKButton
            // 
            this.TheOKButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.TheOKButton.ButtonDisabledImage = null;
            this.TheOKButton.ButtonHoverImage = null;
            this.TheOKButton.ButtonImage = null;
            this.TheOKButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheOKButton.EnabledBlurTarget = this.TheHeaderPanel;
            this.TheOKButton.FlatAppearance.BorderSize = 0;
            this.TheOKButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TheOKButton.ForeColor = System.Drawing.Color.White;
            this.TheOKButton.Location = new System.Drawing.Point(507, 469);
            this.TheOKButton.Name = "TheOKButton";
            this.TheOKButton.Size = new System.Drawing.Size(83, 34);
            this.TheOKButton.TabIndex = 0;
            this.TheOKButton.Text = "OK";
            this.TheOKButton.UseVisualStyleBackColor = true;
            this.TheOKButton.Click += new System.EventHandler(this.TheOKButton_Click);
            // 
            // balloonTip
            // 
            this.balloonTip.AutoClose = false;
            // 
            // DetailDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(612, 522);
            this.Controls.Add(this.TheOKButton);
            this.Controls.Add(this.TheCancelButton);
            this.Controls.Add(this.TheUnitTextBox);
            this.Controls.Add(this.TheZipTextBox);
            this.Controls.Add(this.TheStateTextBox);
            this.Controls.Add(this.TheCityTextBox);
            this.Controls.Add(this.TheUnitLabel);
            this.Controls.Add(this.TheZipLabel);
            this.Controls.Add(this.TheStateLabel);
            this.Controls.Add(this.TheCityLabel);
            this.Controls.Add(this.TheHeaderPanel);
            this.Controls.Add(this.TheStreetTextBox);
            this.Controls.Add(this.TheStreetLabel);
            this.Controls.Add(this.TheInfoIcon);
            this.Controls.Add(this.TheInfoLabel);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "DetailDialog";
            this.ShowInTaskbar = true;
            this.Text = "DetailDialog";
            ((System.ComponentModel.ISupportInitialize)(this.TheInfoIcon)).EndInit();
            this.TheHeaderPanel.ResumeLayout(false);
            this.TheHeaderPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TheCompanyLogoPictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
