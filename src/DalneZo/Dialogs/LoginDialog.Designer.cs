namespace DalneZo.Dialogs
{
    partial class LoginDialog
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LoginDialog));
            this.TheBalloonTip = new DevComponents.DotNetBar.BalloonTip();
            this.TheLoginPanel = new DalneZo.Controls.SkyInspectLoginPanel(Username, Password);
            this.TheOKButton = new DalneZo.Controls.SkyButton();
            this.TheHeaderPanel = new System.Windows.Forms.Panel();
            this.TheHeaderLabel = new System.Windows.Forms.Label();
            this.TheCompanyLogoPictureBox = new System.Windows.Forms.PictureBox();
            this.TheCancelButton = new DalneZo.Controls.SkyButton();
            this.TheHeaderPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TheCompanyLogoPictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // TheBalloonTip
            // 
            this.TheBalloonTip.AutoClose = false;
            // 
            // TheLoginPanel
            // 
            this.TheLoginPanel.BackColor = System.Drawing.Color.White;
            this.TheLoginPanel.Location = new System.Drawing.Point(5, 67);
            this.TheLoginPanel.Name = "TheLoginPanel";
            this.TheLoginPanel.Size = new System.Drawing.Size(600, 386);
            this.TheLoginPanel.TabIndex = 40;
            // 
            // TheOKButton
            // 
            this.TheOKButton.ButtonDisabledImage = null;
            this.TheOKButton.ButtonHoverImage = null;
            this.TheOKButton.ButtonImage = null;
            this.TheOKButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheOKButton.EnabledBlurTarget = this.TheHeaderPanel;
            this.TheOKButton.FlatAppearance.BorderSize = 0;
            this.TheOKButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TheOKButton.ForeColor = System.Drawing.Color.White;
            this.TheOKButton.Location = new System.Drawing.Point(508, 472);
            this.TheOKButton.Name = "TheOKButton";
            this.TheOKButton.Size = new System.Drawing.Size(83, 34);
            this.TheOKButton.TabIndex = 25;
            this.TheOKButton.Text = "OK";
            this.TheOKButton.UseVisualStyleBackColor = true;
            this.TheOKButton.Click += new System.EventHandler(this.TheOKButton_Click);
            // 
            // TheHeaderPanel
            // 
            this.TheHeaderPanel.BackColor = System.Drawing.Color.White;
            this.TheHeaderPanel.Controls.Add(this.TheHeaderLabel);
            this.TheHeaderPanel.Controls.Add(this.TheCompanyLogoPictureBox);
            this.TheHeaderPanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheHeaderPanel.Location = new System.Drawing.Point(6, 2);
            this.TheHeaderPanel.Name = "TheHeaderPanel";
            this.TheHeaderPanel.Size = new System.Drawing.Size(598, 61);
            this.TheHeaderPanel.TabIndex = 27;
            this.TheHeaderPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TheDialog_DragDialog);
            // 
            // TheHeaderLabel
            // 
            this.TheHeaderLabel.AutoSize = true;
            this.TheHeaderLabel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheHeaderLabel.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TheHeaderLabel.ForeColor = System.Drawing.Color.Black;
            this.TheHeaderLabel.Location = new System.Drawing.Point(49, 23);
            this.TheHeaderLabel.Name = "TheHeaderLabel";
            this.TheHeaderLabel.Size = new System.Drawing.Size(152, 19);
            this.TheHeaderLabel.TabIndex = 2;
            this.TheHeaderLabel.Text = "";
            this.TheHeaderLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TheDialog_DragDialog);
            // 
            // TheCompanyLogoPictureBox
            // 
            this.TheCompanyLogoPictureBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.TheCompanyLogoPictureBox.BackColor = System.Drawing.Color.White;
            this.TheCompanyLogoPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheCompanyLogoPictureBox.Image = global::DalneZo.Properties.Resources.NORLETECSky_Mark;
            this.TheCompanyLogoPictureBox.InitialImage = global::DalneZo.Properties.Resources.NORLETECSky_Mark;
            this.TheCompanyLogoPictureBox.Location = new System.Drawing.Point(7, 15);
            this.TheCompanyLogoPictureBox.Name = "TheCompanyLogoPictureBox";
            this.TheCompanyLogoPictureBox.Size = new System.Drawing.Size(148, 42);
            this.TheCompanyLogoPictureBox.TabIndex = 3;
            this.TheCompanyLogoPictureBox.TabStop = false;
            this.TheCompanyLogoPictureBox.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TheDialog_DragDialog);
            // 
            // TheCancelButton
            // 
            this.TheCancelButton.ButtonDisabledImage = null;
            this.TheCancelButton.ButtonHoverImage = null;
            this.TheCancelButton.ButtonImage = null;
            this.TheCancelButton.Cursor = System.Windows.Forms.Cursors.Hand;
            this.TheCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.TheCancelButton.EnabledBlurTarget = this.TheHeaderPanel;
            this.TheCancelButton.FlatAppearance.BorderSize = 0;
            this.TheCancelButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.TheCancelButton.Location = new System.Drawing.Point(417, 472);
            this.TheCancelButton.Name = "TheCancelButton";
            this.TheCancelButton.Size = new System.Drawing.Size(83, 34);
            this.TheCancelButton.TabIndex = 26;
            this.TheCancelButton.Text = "Cancel";
            this.TheCancelButton.UseVisualStyleBackColor = true;
            this.TheCancelButton.Click += new System.EventHandler(this.TheCancelButton_Click);
            // 
            // TheLoginDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(612, 522);
            this.Controls.Add(this.TheHeaderPanel);
            this.Controls.Add(this.TheLoginPanel);
            this.Controls.Add(this.TheOKButton);
            this.Controls.Add(this.TheCancelButton);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(612, 522);
            this.Name = "TheLoginDialog";
            this.ShowInTaskbar = true;
            this.Text = "DalneZo";
            this.TheHeaderPanel.ResumeLayout(false);
            this.TheHeaderPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.TheCompanyLogoPictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        public DevComponents.DotNetBar.BalloonTip TheBalloonTip;
        private DalneZo.Controls.SkyButton TheOKButton;
        private DalneZo.Controls.SkyButton TheCancelButton;
        private DalneZo.Controls.SkyInspectLoginPanel TheLoginPanel;
        private System.Windows.Forms.Panel TheHeaderPanel;
        private System.Windows.Forms.Label TheHeaderLabel;
        private System.Windows.Forms.PictureBox TheCompanyLogoPictureBox;
    }
}
