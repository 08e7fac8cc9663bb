using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DalneZo.Controls
{
    /// <summary>
    /// Drawing helpers of the borderless Sky dialogs.
    /// </summary>
    public static class SkyDrawing
    {
        /// <summary>
        /// Starts dragging the window by a mouse press on its header: the window follows the mouse
        /// until the left button is released.
        /// </summary>
        public static void DragDialog(IntPtr handle, MouseEventArgs e)
        {
            Form form = Control.FromHandle(handle) as Form;
            if (MouseButtons.Left != e.Button || null == form)
            {
                return;
            }
            Application.AddMessageFilter(new DragFilter(form));
        }

        /// <summary>
        /// A region of the rectangle (left, top)-(right, bottom) with corners rounded by an ellipse of
        /// width x height, as a region handle; Region.FromHrgn copies it, so the caller then frees it
        /// with Region.ReleaseHrgn.
        /// </summary>
        public static IntPtr CreateRoundRectRgn(int left, int top, int right, int bottom, int width, int height)
        {
            using (GraphicsPath path = new GraphicsPath())
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                path.AddArc(left, top, width, height, 180, 90);
                path.AddArc(right - width, top, width, height, 270, 90);
                path.AddArc(right - width, bottom - height, width, height, 0, 90);
                path.AddArc(left, bottom - height, width, height, 90, 90);
                path.CloseFigure();
                using (Region region = new Region(path))
                {
                    return region.GetHrgn(graphics);
                }
            }
        }

        /// <summary>
        /// Draws the outline of the box from x1 to x2 and from yTop to yBottom.
        /// </summary>
        public static void DrawBorder(Graphics graphics, Pen pen, int x1, int yBottom, int x2, int yTop)
        {
            graphics.DrawRectangle(pen, x1, yTop, x2 - x1, yBottom - yTop);
        }

        /// <summary>
        /// Moves the form with the mouse until the left button is released.
        /// </summary>
        private class DragFilter : IMessageFilter
        {
            private const int WM_MOUSEMOVE = 0x0200;
            private const int WM_LBUTTONUP = 0x0202;

            private readonly Form _form;
            private readonly Point _startCursor;
            private readonly Point _startLocation;

            public DragFilter(Form form)
            {
                _form = form;
                _startCursor = Cursor.Position;
                _startLocation = form.Location;
            }

            public bool PreFilterMessage(ref Message m)
            {
                if (WM_MOUSEMOVE == m.Msg && MouseButtons.Left == (Control.MouseButtons & MouseButtons.Left) && !_form.IsDisposed)
                {
                    Point cursor = Cursor.Position;
                    _form.Location = new Point(_startLocation.X + cursor.X - _startCursor.X, _startLocation.Y + cursor.Y - _startCursor.Y);
                }
                else if (WM_LBUTTONUP == m.Msg || WM_MOUSEMOVE == m.Msg)
                {
                    Application.RemoveMessageFilter(this);
                }
                return false;
            }
        }
    }
}
