/*
 * Records a rectangle outlined with a given line width at a position; height, width and line width
 * are read-only in the property grid, and ToString lists all of them.
 */
using System.ComponentModel;

namespace NORLETEC.Framework.Forms.Sky
{
    public class LineBoxEle : Element
    {
        public override string Name
        {
            get { return "Line Box"; }
        }

        public override string Attributes
        {
            get { return string.Empty; }
        }

        [Category("Line Box")]
        [ReadOnly(true)]
        public int Height { get; set; }

        [ReadOnly(true)]
        [Category("Line Box")]
        public int Width { get; set; }

        [ReadOnly(true)]
        [Category("Line Box")]
        public int LineWidth { get; set; }

        public override string ToString()
        {
            return string.Format("LineBox @[{0},{1}], Height = {2}, Width = {3}, LineWidth = {4}", Position.X, Position.Y, Height, Width, LineWidth);
        }
    }
}
