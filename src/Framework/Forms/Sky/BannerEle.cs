/*
 * Describes a recorded banner as text element data plus banner type, length, height, justification
 * and inversion, all shown read-only under a Banner category in a property grid.
 */
using System.ComponentModel;
using NORLETEC.Framework.Forms.Designer;

namespace NORLETEC.Framework.Forms.Sky
{
    public class BannerEle : TextEle
    {
        public override string Name
        {
            get { return  "Banner"; }
        }

        [Category("Banner")]
        [ReadOnly(true)]
        public BannerType BannerType { get; set; }

        [ReadOnly(true)]
        [Category("Banner")]
        public int Length { get; set; }

        [ReadOnly(true)]
        [Category("Banner")]
        public int Height { get; set; }

        [Category("Banner")]
        [ReadOnly(true)]
        public JustifyType Justify { get; set; }

        [Category("Banner")]
        [ReadOnly(true)]
        public InversionType Inverse { get; set; }

        public override string ToString()
        {
            return string.Format("Banner @[{0},{1}], Text = {2}", Position.X, Position.Y, Text);
        }

        public bool IsVertical { get { return !IsHorizontal; } }

        public bool IsHorizontal
        {
            get
            {
                // Only the three Horizontal types count as horizontal; every other banner type is
                // treated as vertical by IsVertical.
                return BannerType.HorizontalTop == this.BannerType
                    || BannerType.HorizontalCenter == this.BannerType
                    || BannerType.HorizontalBottom == this.BannerType;
            }
        }
    }
}
