/*
 * Records drawing calls as elements of a PageDefinition instead of rendering them, using the
 * position and font state kept by AbstractCanvas. Begin must run first, since it creates the
 * PageDefinition every Draw method adds to; a call before it meets a null PageDefinition. Each
 * recorded element takes the current position, and most calls then move the pen as the drawn item
 * would, so later items are placed after earlier ones.
 */
#region Using Directives

using System.Drawing;

using NORLETEC.Framework.InteropServices;

using NORLETEC.Framework.Forms.Designer;

#endregion

namespace NORLETEC.Framework.Forms.Sky
{
    /// <summary>
    /// CaptureCanvas - records the drawing calls of a page into a page definition.
    /// </summary>
    class CaptureCanvas : AbstractCanvas, IElementGeneratorCanvas
    {
        #region IElementGeneratorCanvas Members

        public PageDefinition PageDefinition { get; private set; }

        #endregion

        #region Overrides
        public override void Begin(IPage page, int viewPortOrgX, int viewPortOrgY)
        {
            base.Begin(page, viewPortOrgX, viewPortOrgY);

            // A new definition on each Begin, so the canvas holds only the page recorded last; it
            // copies the page's area, movement indices and DPI.
            var pageDef = new PageDefinition();

            pageDef.Position = new Point(page.AreaRect.X, page.AreaRect.Y);
            pageDef.Size = new Size(page.AreaRect.Width, page.AreaRect.Height);

            pageDef.HMI = page.HMI;
            pageDef.VMI = page.VMI;
            pageDef.DPI = page.DPI;

            PageDefinition = pageDef;
        }

        public override void DrawBanner(BannerType type, int font, int length, int height, string text, JustifyType justify, InversionType inverse)
        {
            Log("Banner - length: {0}, height: {1}, text: {2}", length, height, text);

            // The font is chosen by number with portrait orientation before recording, so the
            // banner's stored font and measured width come from that table entry.
            SetFont((FontType)font, OrientationType.Portrait);

            PageDefinition.AddBanner(_currentPos, type, _currentLogFont, text, GetTextExtent(text), _charSpacing, length, height, justify, inverse);

            // Horizontal banners move right by their length and down by their height; vertical
            // ones move left by the length and down by the height, as in BannerEx and Banner2.
            if (type.IsHorizontal())
                _currentPos = new Point(_currentPos.X + length, _currentPos.Y + height);
            else
                _currentPos = new Point(_currentPos.X - length, _currentPos.Y + height);
        }

        public override void DrawBannerEx(BannerType type, NORLETEC.Framework.InteropServices.LOGFONT logfont, int length, int height, string text, JustifyType justify, InversionType inversion)
        {
            Log("BannerEx - length: {0}, height: {1}, text: {2}", length, height, text);

            // Unlike DrawBanner, the font comes from the given LOGFONT, which also sets the
            // current orientation.
            SetFontEx(logfont);

            PageDefinition.AddBanner(_currentPos, type, _currentLogFont, text, GetTextExtent(text), _charSpacing, length, height, justify, inversion);

            if (type.IsHorizontal())
                _currentPos = new Point(_currentPos.X + length, _currentPos.Y + height);
            else
                _currentPos = new Point(_currentPos.X - length, _currentPos.Y + height);
        }


        public override void DrawBanner2(BannerType type, int length, int height, string text, JustifyType justify, InversionType inversion)
        {
            Log("Banner2 - length: {0}, height: {1}, text: {2}", length, height, text);

            // Keeps whatever font is already current.
            PageDefinition.AddBanner(_currentPos, type, _currentLogFont, text, GetTextExtent(text), _charSpacing, length, height, justify, inversion);

            if (type.IsHorizontal())
                _currentPos = new Point(_currentPos.X + length, _currentPos.Y + height);
            else
                _currentPos = new Point(_currentPos.X - length, _currentPos.Y + height);
        }


        public override void DrawText(string text)
        {
            // The stored extent leaves out character spacing, while the pen moves by
            // CalcTextLength, which includes it: widths 10 and 12 with spacing 2 record 22 but
            // advance X by 26.
            PageDefinition.AddText(_currentPos, _currentLogFont, text, GetTextExtent(text), _charSpacing);

            _currentPos.X += CalcTextLength(text);
        }

        public override void DrawHLine(int length, int width, LineType lineType)
        {
            PageDefinition.AddHLine(_currentPos, length, width, lineType);

            // Only X moves; Y stays on the line's row.
            _currentPos.X += length;
        }

        public override void DrawVLine(int length, int width, LineType lineType)
        {
            var signedLength = length;
            var start = _currentPos;

            // A negative length draws upward: with Y at 500 and length -100 the line is recorded
            // from Y 400 with length 100, and the pen ends at Y 400.
            if (length < 0)
            {
                length = System.Math.Abs(length);
                start.Y -= length;
            }


            PageDefinition.AddVLine(start, length, width, lineType);

            _currentPos.Y += signedLength;
        }

        /// <summary>
        /// Boxes, fields, bitmaps and section definitions are recorded without moving the pen.
        /// </summary>
        public override void DrawBox(BoxType boxType)
        {
            PageDefinition.AddBox(_currentPos, boxType);
        }

        public override void DrawShade(int height, int width, int shading)
        {
            // The pen then moves diagonally by width and height to the shade's far corner, as
            // DrawLineBox does.
            PageDefinition.AddShade(_currentPos, width, height, shading);

            _currentPos.X += width;
            _currentPos.Y += height;
        }

        public override void DrawLineBox(int height, int width, int lineWidth)
        {
            PageDefinition.AddLineBox(_currentPos, height, width, lineWidth);

            _currentPos.X += width;
            _currentPos.Y += height;
        }

        public override void DrawField(IField field)
        {
            // Fields are recorded as given, without the current position.
            PageDefinition.AddField(field);
        }

        public override void DrawBitmap(Bitmap bitmap)
        {
            PageDefinition.AddBitmap(_currentPos, bitmap);
        }

        public override void DefineSection(ISection section)
        {
            PageDefinition.DefineSection(section);
        }
        #endregion
    }
}
