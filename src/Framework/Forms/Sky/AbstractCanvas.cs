/*
 * Keeps the pen state shared by the form canvases (current and saved position, left margin,
 * movement indices, character spacing and the current font) and turns printer-style commands such
 * as jumps, CR/LF and font selection into changes of that state. Each font change ends in
 * RecalcFontWidths, which measures characters 0 to 255 through GDI into a width table that
 * GetTextExtent, GetTextData and CalcTextLength then sum. Subclasses implement the abstract Draw
 * methods and read the protected state to place what they draw. Begin resets position, margin,
 * spacing and orientation to the page and must come before drawing; it does not reset the movement
 * indices or the font.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


using NORLETEC.Framework.InteropServices;
using NORLETEC.Framework.WinAPI;

using NORLETEC.Framework.Forms.Designer;

namespace NORLETEC.Framework.Forms.Sky
{
    abstract class AbstractCanvas : IAbstractCanvas
    {
        #region Constants

        /// <summary>
        /// Sentinel value: SetLMargin takes it to mean "use the current X" and SetCharSpacing takes
        /// it to mean "reset to zero".
        /// </summary>
        const int            ResetMarker = 0x7FFF;
        /// <summary>
        /// Added to the magnitude of the height of non-bold fonts with either of the two face names
        /// below; see SetFont.
        /// </summary>
        const int            NorletecSansAdjustment = 1;
        const string         BoldFontName = "NORLETEC Sans Bold";
        const string         FormFontName = "NORLETEC Sans Narrow";

        #endregion

        #region Data Members

        /// <summary>
        /// Movement indices; _VMI is the step that SetLF and SetCRLF add to Y.
        /// </summary>
        protected int                _HMI;
        protected int                _VMI;

        // current absolute position
        protected Point              _currentPos;

        /// <summary>
        /// Current font description, rewritten by each SetFont variant and then measured into
        /// _fontWidths and _currentTextMetric.
        /// </summary>
        protected LOGFONT            _currentLogFont;
        protected TEXTMETRIC         _currentTextMetric;

        protected OrientationType    _currentOrientation;
        /// <summary>
        /// Extra width added after each character by CalcTextLength; reset to zero by CR, LF, CRLF
        /// and Begin.
        /// </summary>
        protected int                _charSpacing;
        protected int                _leftMargin;
        /// <summary>
        /// Position captured by Save; the constructor and Begin reset it to (0, 0).
        /// </summary>
        protected Point              _savedPos;

        #endregion

        #region Properties

        protected IPage Page { get; set; }

        /// <summary>
        /// This array stores the width of each character of the font
        /// </summary>
        protected int[] _fontWidths = new int[256];
        #endregion

        #region Construction

        protected AbstractCanvas()
        {
            _currentPos = new Point(0, 0);
            _currentOrientation = NORLETEC.Framework.Forms.Designer.OrientationType.Portrait;
            _savedPos = new Point(0, 0);
            LogToDebug = false;
        }

        #endregion

        #region Enable Visualization
        public bool LogToDebug { get; set; }
        #endregion

        #region Begin

        public virtual void Begin(IPage page, int viewPortOrgX, int viewPortOrgY)
        {
            Page = page;

            // The pen starts at the page area's top-left corner, while the saved position starts
            // at (0, 0).
            _currentPos.X = page.AreaRect.Left;
            _currentPos.Y = page.AreaRect.Top;

            _currentOrientation = NORLETEC.Framework.Forms.Designer.OrientationType.Portrait;
            _charSpacing = 0;
            _leftMargin = 0;
            _savedPos = new Point(0, 0);
        }

        #endregion

        #region End

        public virtual void End()
        {
        }

        #endregion

        #region Horizontal and Vertical Movement Indices

        public void SetHMI(int value)
        {
            _HMI = value;
        }

        /// <summary>
        /// /100th of an inch
        /// </summary>
        public void SetVMI(int value)
        {
            _VMI = value;
        }

        #endregion

        #region Set Jump X

        /// <summary>
        /// absolute jump
        /// </summary>
        public void Jump(int x, int y)
        {
            _currentPos.X = x;
            _currentPos.Y = y;
        }

        /// <summary>
        /// absolute horizontal jump
        /// </summary>
        public void JumpH(int x)
        {
            _currentPos.X = x;
        }

        /// <summary>
        /// absolute vertical jump
        /// </summary>
        public void JumpV(int y)
        {
            _currentPos.Y = y;
        }

        #endregion

        #region Save

        public void Save()
        {
            _savedPos = new Point(_currentPos.X, _currentPos.Y);
        }

        #endregion

        #region Set Left Margin

        public void SetLMargin(int value)
        {
            // ResetMarker sets the margin to where the pen is now, so with X at 300 the margin
            // becomes 300; any other value is taken as an absolute X.
            if (ResetMarker == value)
                _leftMargin = _currentPos.X;
            else
                _leftMargin = value;
        }
        #endregion

        #region Set Rel H or V

        public void SetHRel(short value)
        {
            // Relative moves take a short, so one call shifts by at most -32768 to 32767 units.
            _currentPos.X += value;
        }

        /// <summary>
        /// full lines feed after a field 
        /// </summary>
        public void SetVRel(short value)
        {
            _currentPos.Y += value;
        }

        #endregion

        #region Character Positions

        /// <summary>
        /// Carriage Return. Not quite
        /// </summary>
        public void SetCR()
        {
            // Returns to the left margin, not to zero, and also clears the accumulated character
            // spacing.
            _currentPos.X = _leftMargin;
            _charSpacing = 0;
        }

        /// <summary>
        /// Line Feed. Not quite
        /// </summary>
        public void SetLF()
        {
            // Y advances by the last VMI set; if SetVMI was never called the step is 0.
            _currentPos.Y += _VMI;
            _charSpacing = 0;
        }

        /// <summary>
        /// SetCR and SetLF combined
        /// </summary>
        public void SetCRLF()
        {
            _currentPos.X = _leftMargin;
            _currentPos.Y += _VMI;
            _charSpacing = 0;
        }

        public void SetCharSpacing(int value)
        {
            // Spacing accumulates, so calls with 2 and then 3 give 5, while ResetMarker clears it;
            // AbsCharSpacing replaces it outright.
            if (ResetMarker == value)
                _charSpacing = 0;
            else
                _charSpacing += value;
        }

        public void AbsCharSpacing(int value)
        {
            _charSpacing = value;
        }

        #endregion

        #region Set Field Size

        public void SetFieldSize(ref short x, ref short y)
        {
        }

        #endregion

        #region Set Absolute Position

        public virtual void SetAbs(short x, short y)
        {
            _currentPos.X = x;
            _currentPos.Y = y;
        }

        #endregion

        #region Set Font

        public virtual void SetFont(FontType fontNumber, OrientationType orientation)
        {
            _currentLogFont = GlobalFontTable.Instance[(int)fontNumber];
            _currentOrientation = orientation;

            if (IsNorletecSans(_currentLogFont))
            {

                // Only faces of these two names with weight below 700 are enlarged, by one unit in
                // magnitude: a height of -40 becomes -41 and 40 becomes 41, keeping the sign that
                // tells GDI whether the height is a cell or a character height.
                if (_currentLogFont.lfWeight < 700)
                {
                    if (_currentLogFont.lfHeight > 0)
                    {
                        _currentLogFont.lfHeight += NorletecSansAdjustment;
                    }
                    else
                    {
                        _currentLogFont.lfHeight -= NorletecSansAdjustment;
                    }
                }
            }

            // Widths must be measured again whenever the font changes, because every text length
            // here comes from _fontWidths.
            RecalcFontWidths();
        }

        /// <summary>
        /// Sets the current font from a face name, pitch, warp and style.
        /// 
        /// fontName: Name of the font
        /// pitch: in points. CPI = 144/pitch - e.g., 12 * 12 = 144
        /// </summary>
        public virtual void SetFont2(string fontName, int pitch, FontWarp fontWarp, NORLETEC.Framework.Forms.Designer.FontStyle fontStyle, NORLETEC.Framework.Forms.Designer.OrientationType orientation)
        {
            // Pitch becomes a negative GDI character height and the warp value is then subtracted:
            // pitch 12 gives 12 / 0.24 = 50, plus 0.5 truncates to 50, so lfHeight = -50 - warp.
            var lfHeight = -(int)((pitch / 0.24) + 0.5) - (int)fontWarp;

            // Weight is 700 only when the style equals styleBold exactly; italic and strike-out
            // are tested as single flags within the style.
            var lfWeight = NORLETEC.Framework.Forms.Designer.FontStyle.styleBold == fontStyle ? 700 : 400;
            var lfItalic = (byte)(NORLETEC.Framework.Forms.Designer.FontStyle.styleItalic == (fontStyle & NORLETEC.Framework.Forms.Designer.FontStyle.styleItalic) ? 1 : 0);

            //
            // No caching of identical fonts.
            //
            _currentLogFont = GlobalFontTable.Create(lfHeight, lfWeight, lfItalic, fontName);

            //
            // Add support for the remaining factors of FontStyle
            // 
            _currentLogFont.lfStrikeOut = (byte)(NORLETEC.Framework.Forms.Designer.FontStyle.styleStikeOut == (fontStyle & NORLETEC.Framework.Forms.Designer.FontStyle.styleStikeOut) ? 1 : 0);
            // Escapement and orientation both take the orientation's numeric value, which
            // SetFontEx reads back from lfOrientation.
            _currentLogFont.lfEscapement = _currentLogFont.lfOrientation = (int)orientation;
            _currentOrientation = orientation;

            // EdgeCase - 33%
            EdgeCaseArial33(ref _currentLogFont);
            
            RecalcFontWidths();
        }

        /// <summary>
        /// Sets the current font from a LOGFONT structure.
        /// </summary>
        public virtual void SetFontEx(NORLETEC.Framework.InteropServices.LOGFONT logfont)
        {
            // Note - need to fixup the LOGFONT structure since it's a c-style, zero-terminated string
            // in a 32-byte array.
            if (logfont.lfFaceName.Contains("\0"))
                logfont.lfFaceName = logfont.lfFaceName.Substring(0, logfont.lfFaceName.IndexOf('\0'));

            // EdgeCase - 33%
            EdgeCaseArial33(ref logfont);

            // LogFont param is a ByVal copy, need to keep it in scope forever
            _currentLogFont = logfont;

            // The orientation is cast straight from lfOrientation, so only values matching the
            // enum's numbers give a named orientation.
            _currentOrientation = (NORLETEC.Framework.Forms.Designer.OrientationType)logfont.lfOrientation;

            RecalcFontWidths();
        }
        #endregion

        #region Edge Cases
        void EdgeCaseArial33(ref LOGFONT logfont)
        {
        }

        #endregion

        #region Log
        protected void Log(string format, params object[] args)
        {
            if (LogToDebug == false)
                return;
        }
        #endregion

        #region AdjustSpaceWidth
        /// <summary>
        /// Narrows the space width by one unit for the bold face, comparing names
        /// case-insensitively under the current culture; each call subtracts again.
        /// </summary>
        protected void AdjustSpaceWidth()
        {
            // Adjust for the randomly expanded space character widths in the Bold Font face
            if (string.Compare(_currentLogFont.lfFaceName, BoldFontName, StringComparison.CurrentCultureIgnoreCase) == 0)
                _fontWidths[' ']--;
        }
        

        #endregion

        #region Get Extents and Width
        /// <summary>
        /// Sums per-character widths without character spacing, so widths 10 and 12 give 22; a
        /// character above 255 falls outside the table and the resulting IndexOutOfRangeException
        /// is rethrown.
        /// </summary>
        protected int GetTextExtent(string text)
        {
            try
            {
                var unitWidth = 0;

                for (var ix = 0; ix < text.Length; ix++)
                    unitWidth += _fontWidths[text[ix]];

                return unitWidth;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Appends each character's own width to widths and returns the total; the list is appended
        /// to, not cleared.
        /// </summary>
        protected int GetTextData(string text, IList<int> widths)
        {
            try
            {
                var unitWidth = 0;

                var extent = 0;
                var adj = 0;

                for (var ix = 0; ix < text.Length; ix++)
                {
                    // adj is the running total and extent still holds the previous total, so their
                    // difference is this character's width: with widths 10 and 12 the totals go 10
                    // and 22, the entries 10 and 12 are added, and 22 is returned.
                    adj = unitWidth += _fontWidths[text[ix]];
                    extent = adj - extent;

                    widths.Add(extent);

                    extent = adj;
                }

                return unitWidth;
            }
            catch (Exception)
            {
                throw;
            }
        }


        /// <summary>
        /// Resolves the absolute width of each character in the
        /// loaded font.
        /// 
        /// Assumes a 1-1 relationship between resident fonts and renderer (DOC/XPS/ETC)
        /// </summary>
        private void RecalcFontWidths()
        {
            try
            {

                // The font is realized on a screen DC taken from the desktop window, so widths are
                // in that DC's logical units rather than those of any output device.
                var font = Gdi32.CreateFontIndirect(ref _currentLogFont);

                var hWnd = User32.GetDesktopWindow();
                var dc = User32.GetDC(hWnd);

                var oldFont = Gdi32.SelectObject(dc, font);

                TEXTMETRIC tm;

                Gdi32.GetTextMetrics(dc, out tm);

                _currentTextMetric = tm;

                // Replaces the whole table, so any earlier space adjustment is dropped before the
                // one below is applied.
                _fontWidths = GetWidths(dc);

                // Adjust for the randomly expanded space character widths in the Bold Font face
                if (string.Compare(_currentLogFont.lfFaceName, BoldFontName, StringComparison.OrdinalIgnoreCase) == 0)
                    _fontWidths[' ']--;

                // The previous font is selected back before DeleteObject, since a GDI object
                // should not be deleted while selected into a DC; the DC is then released to the
                // window it came from.
                Gdi32.SelectObject(dc, oldFont);
                Gdi32.DeleteObject(font);

                User32.ReleaseDC(hWnd, dc);

            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region IsNorletecSans
        /// <summary>
        /// Matches the whole face name, ignoring case; a name with extra text does not match.
        /// </summary>
        private bool IsNorletecSans(LOGFONT logfont)
        {
            if (0 == string.Compare(logfont.lfFaceName, BoldFontName, StringComparison.OrdinalIgnoreCase))
                return true;

            if (0 == string.Compare(logfont.lfFaceName, FormFontName, StringComparison.OrdinalIgnoreCase))
                return true;

            return false;
        }
        #endregion

        #region Get Widths
        /// <summary>
        /// Returns the width in mils of all 255 character widths in the font.
        /// Beware of returning mm in XP or Win2000 systems :(
        /// </summary>
        /// <param name="dc"></param>
        /// <returns></returns>
        public unsafe int[] GetWidths(IntPtr dc)
        {
            try
            {
                // unsafe variant changed return type to int
                int[] result = new int[256];
                int[] charWidths = new int[256];

                fixed (int* widths = charWidths)
                {
                    IntPtr ptr = new IntPtr(widths);
                    // Fills widths for character codes 0 through 255; the fixed block pins the
                    // array so it cannot move while GDI writes through the pointer.
                    NORLETEC.Framework.WinAPI.Gdi32.GetCharWidth(dc, 0, 255, ptr);

                    // Carriage return and line feed get a width of zero
                    charWidths[13] = 0;
                    charWidths[10] = 0;

                    charWidths.CopyTo(result, 0);
                }

                


                return result;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #region Type Specific Implementations
        /// <summary>
        /// Drawing operations each canvas type supplies; CaptureCanvas records them into a page
        /// definition.
        /// </summary>
        public abstract void DrawBanner(BannerType type, int font, int length, int height, string text, JustifyType justify, InversionType inverse);

        public abstract void DrawBanner2(BannerType value, int length, int height, string text, JustifyType justify, InversionType inversion);

        public abstract void DrawBannerEx(BannerType value, LOGFONT logfont, int length, int height, string text, JustifyType justify, InversionType inversion);

        public abstract void DrawText(string text);

        public abstract void DrawHLine(int length, int width, LineType lineType);

        public abstract void DrawVLine(int length, int width, LineType lineType);

        public abstract void DrawBox(BoxType boxType);

        public abstract void DrawShade(int height, int width, int shading);

        public abstract void DrawLineBox(int height, int width, int lineWidth);

        public abstract void DrawField(IField field);

        public abstract void DrawBitmap(System.Drawing.Bitmap bitmap);

        public abstract void DefineSection(ISection section);
        #endregion

        #region Data
        /// <summary>
        /// Unlike GetTextExtent, adds the current character spacing after every character, so
        /// widths 10 and 12 with spacing 2 give 26; on failure the offending character's code goes
        /// into the wrapping exception's message.
        /// </summary>
        protected int CalcTextLength(string text)
        {
            var character = default(char);
            try
            {
                var width = 0;

                for (var index = 0; index < text.Length; index++)
                {
                    character = text[index];
                    width += _fontWidths[character] + _charSpacing;
                }

                return width;
            }
            catch (Exception e)
            {
                throw new Exception(string.Format("Unhandled exception calculating text length, character: '{0}' {1}", (int)character, character), e);
            }
        }
        #endregion
    }
}
