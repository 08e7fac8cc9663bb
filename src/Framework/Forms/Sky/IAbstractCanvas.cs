/*
 * Declares the surface that form drawing commands are played on, with one method per command such
 * as Jump, SetFont, DrawText or DrawBanner, in step with the FormFunctionId values. Begin takes
 * the page being drawn and a viewport origin, and End takes no arguments. IGraphicsCanvas adds
 * InitGraphics so a Graphics object can be handed to the canvas.
 */
using System.ComponentModel;
using System.Drawing;

using NORLETEC.Framework.Forms.Collections;
using NORLETEC.Framework.Forms.Designer;
using NORLETEC.Framework.InteropServices;

using FontStyle = NORLETEC.Framework.Forms.Designer.FontStyle;

namespace NORLETEC.Framework.Forms.Sky {
    /// <summary>A surface that form drawing commands are played on.</summary>
    internal interface IAbstractCanvas {

        bool LogToDebug { get; set; }

        void Begin(IPage page, int viewPortOrgX, int viewPortOrgY);
        void End();

        void SetHMI(int value);
        void SetVMI(int value);

        void Jump(int x, int y);
        void JumpH(int x);
        void JumpV(int y);
        void Save();

        void SetLMargin(int value);

        void SetHRel(short value);
        void SetVRel(short value);

        void SetCR();
        void SetLF();
        void SetCRLF();

        /// <summary>
        /// SetAbs takes shorts, so absolute positions are limited to -32768 through 32767, while
        /// Jump and its variants take int.
        /// </summary>
        void SetAbs(short x, short y);
        void SetCharSpacing(int value);
        void AbsCharSpacing(int value);

        void SetFont(FontType fontNumber, OrientationType orientation);
        /// <summary>
        /// FontStyle here is the Designer enum through the using alias, not
        /// System.Drawing.FontStyle, which the System.Drawing import would otherwise make
        /// ambiguous.
        /// </summary>
        void SetFont2(string fontName, int pitch, FontWarp fontWarp,
            FontStyle fontStyle, OrientationType orientation);
        void SetFontEx(NORLETEC.Framework.InteropServices.LOGFONT logfont);

        /// <summary>
        /// The three banner methods differ in font source: DrawBanner takes a font as an int,
        /// DrawBannerEx a LOGFONT, and DrawBanner2 none at all.
        /// </summary>
        void DrawBanner(BannerType type, int font, int length, int height, string text,
            JustifyType justify, InversionType inverse);
        void DrawBanner2(BannerType value, int length, int height, string text,
            JustifyType justify, InversionType inversion);
        void DrawBannerEx(BannerType value, LOGFONT logfont, int length, int height,
            string text, JustifyType justify, InversionType inversion);
        void DrawText(string text);

        void DrawHLine(int length, int width, LineType lineType);
        void DrawVLine(int length, int width, LineType lineType);

        /// <summary>Draws a box.</summary>
        /// <param name="boxType">The box type.</param>
        void DrawBox(BoxType boxType);

        void DrawShade(int height, int width, int shading);

        void DrawLineBox(int height, int width, int lineWidth);

        void DrawField(IField field);
        void DrawBitmap(Bitmap bitmap);

        void DefineSection(ISection section);
    }

    /// <summary>A canvas that draws on a Graphics object.</summary>
    internal interface IGraphicsCanvas : IAbstractCanvas {
        void InitGraphics(Graphics g);
    }
}
