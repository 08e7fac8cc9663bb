/*
 * Provides a borderless base form with a white background and rounded corners, and centres itself
 * over the service session when a service is supplied. Painting draws a light gray frame, two
 * horizontal rules a scaled 65 units from the top and bottom edges, and an outline around each
 * visible SkyTextBox child. DisableControls and EnableControls switch the direct children off and
 * on and toggle the wait cursor, so a caller can bracket a long operation with them.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DalneZo.Services;

namespace DalneZo.Controls
{
    /// <summary>
    /// Template form, defaults to white background and paints gray lines at the top and bottom (wizard style).
    /// </summary>
    public class SkyForm : Form
    {
        /// <summary>
        /// Both colours are public fields rather than properties, so child panels such as the login
        /// panel read DisabledColor straight from their parent form.
        /// </summary>
        public Color                EnabledColor    = Color.FromArgb(255, 121, 0);
        public Color                DisabledColor   = Color.FromArgb(167, 167, 167);

        public DalneZoService       TheService { get; set; }

        public SkyForm() : this(null)
        {
        }

        /// <summary>
        /// The scaling settings are assigned after InitializeComponent because that method sets
        /// Font-based scaling; placed before it, they would be overwritten.
        /// </summary>
        public SkyForm(DalneZoService service)
        {
            InitializeComponent();

            AutoScaleDimensions = new SizeF(96F, 96F);
            AutoScaleMode = AutoScaleMode.Dpi;

            TheService = service;
        }

        /// <summary>
        /// Centring on the session happens here rather than in the constructor so that Width and
        /// Height are final. For example, a session at Top 100 with Height 600 and a form Height of
        /// 322 gives Top = 100 + 300 - 161 = 239.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            IntPtr hrgn = SkyDrawing.CreateRoundRectRgn(0, 0, this.Width, this.Height, 7, 7);
            this.Region = System.Drawing.Region.FromHrgn(hrgn); //create rounded corners
            this.Region.ReleaseHrgn(hrgn);

            // Without a service, the CenterScreen start position from InitializeComponent stays in
            // effect.
            if(null != TheService)
            {
                try
                {
                    this.TopMost = true;

                    this.Top = TheService.Session.Top + (TheService.Session.Height / 2) - (this.Height / 2);
                    this.Left = TheService.Session.Left + (TheService.Session.Width / 2) - (this.Width / 2);
                }
                catch (Exception ex)
                {
                    DalneZoService.ServiceLogger.Error("Unable to set window position", ex);
                }
            }

            base.OnShown(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // The scale converts the fixed 96-DPI layout to the current DPI; at 144 DPI it is 1.5,
            // so both rules sit 97.5 pixels from their edges.
            float           scale           = e.Graphics.DpiX / 96;

            ControlPaint.DrawBorder(
                                        e.Graphics, 
                                        this.ClientRectangle,
                                        Color.LightGray, 2, ButtonBorderStyle.Solid, //left
                                        Color.LightGray, 2, ButtonBorderStyle.Solid, //top
                                        Color.LightGray, 2, ButtonBorderStyle.Solid, //right
                                        Color.LightGray, 2, ButtonBorderStyle.Solid  //bottom
                                      ); //give wizard style border
            
            using (Pen pen = new Pen(Color.LightGray, 2))
            {
                e.Graphics.DrawLine(pen, 0, 65 * scale, Width, 65 * scale);
                e.Graphics.DrawLine(pen, 0, Height - (65 * scale), Width, Height - (65 * scale));
            }

            //draw outline boxes for text boxes
            foreach (Control ctrl in this.Controls)
            {
                // Only direct children are checked, so a SkyTextBox nested inside a panel gets no
                // outline from this loop.
                if (ctrl is SkyTextBox)
                {
                     SkyTextBox textBox = ctrl as SkyTextBox;

                    if(textBox.Visible)
                    {
                        using(Pen pen = new Pen(Color.DarkGray, 1))
                        {
                            // The outline reaches 6 pixels past each side of the box and 8 pixels
                            // above and below it. The bottom y is passed before the top y.
                            SkyDrawing.DrawBorder(e.Graphics, pen, textBox.Location.X - 6, textBox.Location.Y + textBox.Size.Height + 8, textBox.Location.X + textBox.Size.Width + 6, textBox.Location.Y - 8);
                        }
                    }
                }
            }

            base.OnPaint(e);
        }

        public void DisableControls()
        {
            UseWaitCursor   = true;

            foreach (Control ctrl in this.Controls)
            {
                // Children whose exact type is SkyForm, and any child named TheHeaderPanel, stay
                // enabled.
                if (typeof(SkyForm) != ctrl.GetType() && "TheHeaderPanel" != ctrl.Name)
                {
                    ctrl.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Every direct child is re-enabled, including any that were already disabled before
        /// DisableControls ran.
        /// </summary>
        public void EnableControls()
        {
            UseWaitCursor = false;

            foreach (Control ctrl in this.Controls)
            {
                ctrl.Enabled = true;
            }
        }

        #region Generated Code

        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            // 
            // SkyForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(379, 322);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Margin = new System.Windows.Forms.Padding(4);
            this.Name = "SkyForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "SkyForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
