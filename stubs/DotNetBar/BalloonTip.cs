// Stand-in for DevComponents.DotNetBar's BalloonTip (a commercial control suite that is not available
// here): a balloon over a WinForms ToolTip, with only the members the callers use.
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.DotNetBar
{
    public class BalloonTip : ToolTip
    {
        /// <summary>When true the balloon hides itself after the tool tip's delay; else it stays until hidden.</summary>
        public bool AutoClose { get; set; } = true;

        /// <summary>The balloon has no close button of its own here; the value is kept for callers.</summary>
        public bool ShowCloseButton { get; set; } = true;

        /// <summary>An error icon shows the balloon's error symbol; any other icon the information symbol.</summary>
        public Icon CaptionIcon { get; set; }

        public BalloonTip()
        {
            IsBalloon = true;
        }

        /// <summary>Sets the caption that ShowBalloon shows for the control.</summary>
        public void SetBalloonCaption(Control control, string caption)
        {
            SetToolTip(control, caption);
        }

        /// <summary>Shows the control's caption in a balloon beside the control.</summary>
        public void ShowBalloon(Control control)
        {
            ToolTipIcon = null == CaptionIcon ? ToolTipIcon.None : CaptionIcon == SystemIcons.Error ? ToolTipIcon.Error : ToolTipIcon.Info;
            Point at = new Point(control.Width / 2, control.Height);
            if (AutoClose)
            {
                Show(GetToolTip(control), control, at, AutoPopDelay);
            }
            else
            {
                Show(GetToolTip(control), control, at);
            }
        }
    }
}
