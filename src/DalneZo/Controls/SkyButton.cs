using System;
using System.Drawing;
using System.Windows.Forms;
using DalneZo.Extensions;

namespace DalneZo.Controls
{
    /// <summary>
    /// Flat button drawn from images: ButtonImage normally, ButtonHoverImage under the mouse and
    /// ButtonDisabledImage while disabled.
    /// </summary>
    public class SkyButton : Button
    {
        public Image ButtonImage { get; set; }
        public Image ButtonHoverImage { get; set; }
        public Image ButtonDisabledImage { get; set; }

        /// <summary>Control that takes the focus when this button is enabled, so the button shows no focus cue.</summary>
        public Control EnabledBlurTarget { get; set; }

        /// <summary>
        /// Takes the images of the colour and size from the resources.
        /// </summary>
        public void ConfigureButton(SkyButtonColor color, SkyButtonSize size)
        {
            ButtonImage = color.ButtonImage(size);
            ButtonHoverImage = color.ButtonImage(size, "Hover");
            ButtonDisabledImage = color.ButtonImage(size, "Disabled");
            BackgroundImageLayout = ImageLayout.Stretch;
            ShowImage(Enabled ? ButtonImage : ButtonDisabledImage);
        }

        private void ShowImage(Image image)
        {
            if (null != image)
            {
                BackgroundImage = image;
            }
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            ShowImage(ButtonHoverImage);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            ShowImage(Enabled ? ButtonImage : ButtonDisabledImage);
            base.OnMouseLeave(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            ShowImage(Enabled ? ButtonImage : ButtonDisabledImage);
            base.OnEnabledChanged(e);

            if (Enabled && null != EnabledBlurTarget)
            {
                EnabledBlurTarget.Focus();
            }
        }
    }
}
