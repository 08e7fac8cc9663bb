/*
 * Records a run of text with its font index, character spacing and measured extent; Attributes
 * returns the text itself, and BannerEle extends this class.
 */
using System.ComponentModel;

namespace NORLETEC.Framework.Forms.Sky
{
    public class TextEle : Element
    {
        public override string Name
        {
            get { return "Text"; }
        }

        public override string Attributes
        {
            get { return Text; }
        }

        [ReadOnly(true)]
        [Category("Text")]
        public int FontIndex { get; set; }

        [ReadOnly(true)]
        [Category("Text")]
        public string Text { get; set; }

        [ReadOnly(true)]
        [Category("Text")]
        public int CharSpacing { get; set; }

        [ReadOnly(true)]
        [Category("Text")]
        public int TextExtent { get; set; }

        public override string ToString()
        {
            return string.Format("Text @[{0},{1}], Text = {2}", Position.X, Position.Y, Text);
        }
    }
}
