/*
 * Draws one page onto an abstract canvas by replaying the page's form functions and then its
 * fields. Render gives the canvas to every strategy, calls Begin, and walks the page's functions,
 * then each section's and each subsection's functions in turn. Each function is sent by its type
 * to a strategy that casts its boxed parameters and calls one canvas method. Exceptions thrown
 * while a strategy handles a function become error messages, and rendering goes on. A function
 * type with no strategy stops the whole render, and End still runs.
 */
namespace NORLETEC.Framework.Forms.Sky
{
    using System;
    using System.Collections.Generic;

    using NORLETEC.Framework.Forms.Collections;
    using NORLETEC.Framework.Forms.Designer;
    using NORLETEC.Framework.InteropServices;
    using NORLETEC.Framework.SOA;

    /// <summary>
    /// Renders a single page.
    /// </summary>
    internal class PageRenderer : IPageRenderer
    {
        /// <summary>
        /// Set at the start of each Render call; read by the layout and field passes and by error
        /// messages.
        /// </summary>
        private IPage _page;

        /// <summary>
        /// The same list is cleared and returned by every Render call, so a result kept from an
        /// earlier call is emptied by the next one.
        /// </summary>
        public IList<StatusMessage> Messages { get; private set; }

        /// <summary>
        /// One strategy instance per function type, reused across Render calls on this renderer.
        /// None and ClearField both map to NoneFx, so they are accepted and do nothing. A type
        /// missing from this table makes Render(IFormFunction) throw.
        /// </summary>
        private IDictionary<FormFunctionId, FxStrategy> _strategies = new Dictionary<FormFunctionId, FxStrategy>
        {
            { FormFunctionId.None, new NoneFx() },
            { FormFunctionId.ClearField, new NoneFx() },
            { FormFunctionId.SetVMI, new SetVMIFx() },
            { FormFunctionId.SetHMI, new SetHMIFx() },
            { FormFunctionId.Jump, new JumpFx() },
            { FormFunctionId.JumpH, new JumpHFx() },
            { FormFunctionId.JumpV, new JumpVFx() },
            { FormFunctionId.SetLMargin, new SetLMarginFx() },
            { FormFunctionId.SetHRel, new SetHRelFx() },
            { FormFunctionId.SetVRel, new SetVRelFx() },
            { FormFunctionId.SetFont, new SetFontFx() },
            { FormFunctionId.SetFont2, new SetFont2Fx() },
            { FormFunctionId.SetFontEx, new SetFontExFx() },
            { FormFunctionId.DrawBanner, new DrawBannerFx() },
            { FormFunctionId.DrawBanner2, new DrawBanner2Fx() },
            { FormFunctionId.DrawBannerEx, new DrawBannerExFx() },
            { FormFunctionId.DrawText, new DrawTextFx() },
            { FormFunctionId.SetCR, new SetCRFx() },
            { FormFunctionId.SetLF, new SetLFFx() },
            { FormFunctionId.SetCRLF, new SetCRLFFx() },
            { FormFunctionId.DrawHLine, new DrawHLineFx() },
            { FormFunctionId.DrawVLine, new DrawVLineFx() },
            { FormFunctionId.CharSpacing, new CharSpacingFx() },
            { FormFunctionId.AbsCharSpacing, new AbsCharSpacingFx() },
            { FormFunctionId.DrawBox, new DrawBoxFx() },
            { FormFunctionId.DrawShade, new DrawShadeFx() },
            { FormFunctionId.DrawLineBox, new DrawLineBoxFx() },
            { FormFunctionId.SetAbs, new SetAbsFx() },
            { FormFunctionId.InsertBMP, new DrawBitmapFx() },
            { FormFunctionId.Save, new SaveFx() }
        };

        public PageRenderer()
        {
            Messages = new List<StatusMessage>();
        }

        public IEnumerable<StatusMessage> Render(IPage page, IAbstractCanvas canvas)
        {
            try
            {
                _page = page;
                Messages.Clear();

                // Every strategy calls the canvas directly, so each one must be given this call's
                // canvas before any function is handled.
                foreach (var strategy in _strategies.Values)
                {
                    strategy.Canvas = canvas;
                }

                // Begin comes before any drawing, and End sits in finally, so End runs even when
                // an unknown function type throws out of the layout pass.
                canvas.Begin(page, 0, 0);

                RenderLayout(canvas);
                // Fields are drawn only after all layout functions have run.
                RenderFields(canvas);
            }
            finally
            {
                canvas.End();
            }

            return Messages;
        }

        private void RenderFields(IAbstractCanvas canvas)
        {
            foreach (var field in _page.Fields)
            {
                canvas.DrawField(field);
            }
        }

        /// <summary>
        /// The order is the page's own functions first, then for each section the DefineSection
        /// call, that section's functions, and then each subsection's functions.
        /// </summary>
        private void RenderLayout(IAbstractCanvas canvas)
        {
            Render(_page.FormFunctions);
            foreach (var section in _page.Sections)
            {
                canvas.DefineSection(section);

                Render(section.FormFunctions);

                foreach (var subsection in section.SubSections)
                {
                    Render(subsection.FormFunctions);
                }
            }
        }

        private void Render(FormFunctionCollection[] collections)
        {
            foreach (var collection in collections)
            {
                // Null entries in the array are skipped, not treated as errors.
                if (collection != null)
                {
                    Render(collection);
                }
            }
        }

        private void Render(FormFunctionCollection collection)
        {
            foreach (var fx in collection)
            {
                Render(fx);
            }
        }

        /// <summary>
        /// An exception thrown inside Handle, including a failed cast of a parameter, is caught and
        /// recorded as an Error message, and the next function still runs. A type with no strategy
        /// falls through to the throw outside the try, so it ends the whole render.
        /// </summary>
        private void Render(IFormFunction fx)
        {
            try
            {
                if (_strategies.ContainsKey(fx.Type))
                {
                    _strategies[fx.Type].Handle(fx);
                    return;
                }
            }
            catch (Exception ex)
            {
                AddMessage(
                    StatusSeverity.Error,
                    ex,
                    "Unhandled exception occured handling a form function on page {0}: {1}",
                    _page.Id,
                    fx);
                return;
            }

            // Reached only when no strategy is registered for fx.Type.
            throw new InvalidOperationException(
                    string.Format(
                        "Invalid function type encountered: {0}, {1}, {2}",
                        fx.Type,
                        fx.ParamCount,
                        fx.Params));
        }

        private void AddMessage(StatusSeverity severity, string format, params object[] args)
        {
            AddMessage(severity, null, format, args);
        }

        /// <summary>
        /// The text is built with string.Format, so a format whose placeholders exceed the supplied
        /// arguments throws FormatException.
        /// </summary>
        private void AddMessage(StatusSeverity severity, Exception ex, string format, params object[] args)
        {
            Messages.Add(
                new StatusMessage
                    {
                        Severity = severity,
                        Text = string.Format(format, args),
                        Exception = ex
                    });
        }

        /// <summary>
        /// Base for the per-type handlers. Render sets Canvas before any Handle call, and a handler
        /// used without it would have no canvas to draw on.
        /// </summary>
        public abstract class FxStrategy
        {
            public IAbstractCanvas Canvas { get; set; }

            public abstract void Handle(IFormFunction fx);
        }

        /// <summary>
        /// Used for None and ClearField; the function is consumed without reading its parameters.
        /// </summary>
        public class NoneFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
            }
        }

        public class SetVMIFx : FxStrategy
        {
            /// <summary>
            /// Params[0].Value is boxed and must hold an int for the unboxing cast to work. Any
            /// other type throws InvalidCastException, which Render(IFormFunction) records as a
            /// message.
            /// </summary>
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetVMI((int)fx.Params[0].Value);
            }
        }

        public class SetHMIFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetHMI((int)fx.Params[0].Value);
            }
        }

        public class JumpFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Passes the first two parameters to Jump in their stored order.
                Canvas.Jump((int)fx.Params[0].Value, (int)fx.Params[1].Value);
            }
        }

        public class JumpHFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.JumpH((int)fx.Params[0].Value);
            }
        }
        
        public class JumpVFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.JumpV((int)fx.Params[1].Value);
            }
        }

        public class SetLMarginFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetLMargin((int)fx.Params[0].Value);
            }
        }

        public class SetHRelFx : FxStrategy
        {
            /// <summary>
            /// The value is unboxed as int first and then narrowed; a direct short cast of a boxed
            /// int throws InvalidCastException. In an unchecked context the narrowing wraps, so
            /// 40000 becomes -25536.
            /// </summary>
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetHRel((short)(int)fx.Params[0].Value);
            }
        }

        public class SetVRelFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetVRel((short)(int)fx.Params[0].Value);
            }
        }
        
        public class SetFontFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Each boxed value is unboxed straight to an enum, which works when its stored
                // type matches the enum's underlying type.
                Canvas.SetFont((FontType)fx.Params[0].Value, (OrientationType)fx.Params[1].Value);
            }
        }

        public class SetFont2Fx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Reads five parameters, in order: face name, size, warp, style, orientation.
                Canvas.SetFont2((string)fx.Params[0].Value, (int)fx.Params[1].Value, (FontWarp)fx.Params[2].Value, (FontStyle)fx.Params[3].Value, (OrientationType)fx.Params[4].Value);
            }
        }

        public class SetFontExFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetFontEx((LOGFONT)fx.Params[0].Value);
            }
        }

        public class DrawBannerFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Reads seven parameters: type, three ints, text, justification, inversion.
                Canvas.DrawBanner((BannerType)fx.Params[0].Value, (int)fx.Params[1].Value, (int)fx.Params[2].Value, (int)fx.Params[3].Value, (string)fx.Params[4].Value, (JustifyType)fx.Params[5].Value, (InversionType)fx.Params[6].Value);
            }
        }

        public class DrawBanner2Fx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Reads six parameters, one int fewer than DrawBannerFx before the text.
                Canvas.DrawBanner2((BannerType)fx.Params[0].Value, (int)fx.Params[1].Value, (int)fx.Params[2].Value, (string)fx.Params[3].Value, (JustifyType)fx.Params[4].Value, (InversionType)fx.Params[5].Value);
            }
        }

        public class DrawBannerExFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Same layout as DrawBannerFx, with a LOGFONT in the second slot.
                Canvas.DrawBannerEx((BannerType)fx.Params[0].Value, (LOGFONT)fx.Params[1].Value, (int)fx.Params[2].Value, (int)fx.Params[3].Value, (string)fx.Params[4].Value, (JustifyType)fx.Params[5].Value, (InversionType)fx.Params[6].Value);
            }
        }

        public class DrawTextFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.DrawText((string)fx.Params[0].Value);
            }
        }
        
        public class SetCRFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Carriage return, line feed and the combined form read no parameters.
                Canvas.SetCR();
            }
        }

        public class SetLFFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetLF();
            }
        }

        public class SetCRLFFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetCRLF();
            }
        }
        
        public class DrawHLineFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.DrawHLine((int)fx.Params[0].Value, (int)fx.Params[1].Value, (LineType)fx.Params[2].Value);
            }
        }

        public class DrawVLineFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.DrawVLine((int)fx.Params[0].Value, (int)fx.Params[1].Value, (LineType)fx.Params[2].Value);
            }
        }

        public class CharSpacingFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.SetCharSpacing((int)fx.Params[0].Value);
            }
        }

        public class AbsCharSpacingFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.AbsCharSpacing((int)fx.Params[0].Value);
            }
        }

        public class DrawBoxFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.DrawBox((BoxType)fx.Params[0].Value);
            }
        }

        public class DrawShadeFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Reads three int parameters and passes them on in the same order.
                Canvas.DrawShade((int)fx.Params[0].Value, (int)fx.Params[1].Value, (int)fx.Params[2].Value);
            }
        }

        public class DrawLineBoxFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                Canvas.DrawLineBox((int)fx.Params[0].Value, (int)fx.Params[1].Value, (int)fx.Params[2].Value);
            }
        }

        public class SetAbsFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Both coordinates are narrowed the same way as in SetHRelFx.
                Canvas.SetAbs((short)(int)fx.Params[0].Value, (short)(int)fx.Params[1].Value);
            }
        }
        
        public class DrawBitmapFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // The parameter must hold a System.Drawing.Bitmap, or the cast fails and is
                // recorded as a message.
                Canvas.DrawBitmap((System.Drawing.Bitmap)fx.Params[0].Value);
            }
        }

        public class SaveFx : FxStrategy
        {
            public override void Handle(IFormFunction fx)
            {
                // Reads no parameters.
                Canvas.Save();
            }
        }
    }
}
