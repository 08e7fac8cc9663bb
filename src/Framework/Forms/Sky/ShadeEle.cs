/*
 * Records a shaded rectangle at a position by width, height and a shading value, all read-only in
 * the property grid; ToString lists height before width.
 */
using System.ComponentModel;

namespace NORLETEC.Framework.Forms.Sky
{
    public class ShadeEle : Element
    {
        public override string Name
        {
            get { return "Shade"; }
        }

        public override string Attributes
        {
            get { return string.Empty; }
        }

        [Category("Shade")]
        [ReadOnly(true)]
        public int Width { get; set; }

        [ReadOnly(true)]
        [Category("Shade")]
        public int Height { get; set; }

        [Category("Shade")]
        [ReadOnly(true)]
        public int Shading { get; set; }

        public override string ToString()
        {
            return string.Format("Shade @[{0},{1}], Height = {2}, Width = {3}, Shading = {4}", Position.X, Position.Y, Height, Width, Shading);
        }
    }
}
