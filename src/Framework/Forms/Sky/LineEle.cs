/*
 * Shared length, width and line type for horizontal and vertical line elements; the two subclasses
 * differ only in their name and ToString prefix.
 */
using System.ComponentModel;
using NORLETEC.Framework.Forms.Designer;

namespace NORLETEC.Framework.Forms.Sky
{
    public abstract class LineEle : Element
    {
        [Category("Line")]
        [ReadOnly(true)]
        public int Length { get; set; }

        [Category("Line")]
        [ReadOnly(true)]
        public int Width { get; set; }

        [Category("Line")]
        [ReadOnly(true)]
        public LineType LineType { get; set; }
    }

    public class HLineEle : LineEle
    {
        public override string Name
        {
            get { return "H-Line"; }
        }

        public override string Attributes
        {
            get { return string.Empty; }
        }

        public override string ToString()
        {
            // The line type is not printed; the text ends in a literal ellipsis.
            return string.Format("HLine @[{0},{1}], Length = {2}, Width = {3}, Style = ...", Position.X, Position.Y, Length, Width);
        }
    }

    public class VLineEle : LineEle
    {
        public override string Name
        {
            get { return "V-Line"; }
        }

        public override string Attributes
        {
            get { return string.Empty; }
        }

        public override string ToString()
        {
            return string.Format("VLine @[{0},{1}], Length = {2}, Width = {3}, Style = ...", Position.X, Position.Y, Length, Width);
        }
    }
}
