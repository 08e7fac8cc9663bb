using System;
using System.Windows.Forms;

namespace DalneZo.Controls
{
    /// <summary>
    /// Borderless text box of the Sky dialogs; the form paints its outline.
    /// </summary>
    public class SkyTextBox : TextBox
    {
        /// <summary>Control that takes the focus when this box is enabled, so the box is not focused by it.</summary>
        public Control EnabledBlurTarget { get; set; }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);

            if (Enabled && null != EnabledBlurTarget)
            {
                EnabledBlurTarget.Focus();
            }
        }
    }
}
