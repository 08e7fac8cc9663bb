/*
 * Scales an image to fit within DesiredSize, 800x600 by default, keeping its aspect ratio. Resize
 * picks the mode, DoResize draws the original into a new bitmap, and AspectRectangle computes the
 * fitted size inside a rectangle inset by two pixels on each side.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;

namespace NORLETEC.Framework.Utilities
{
    class ImageResizer
    {
        public enum When
        {
            Never,
            Prompt,
            Always,
        }

        public When ResizeWhen {get;set;}
        public Size DesiredSize {get;set;}

        public ImageResizer()
        {
            ResizeWhen = When.Always;
            DesiredSize = new Size( 800, 600 );
        }

        public Image Resize( Image image )
        {
            // Prompt has no case, so it falls to default and throws InvalidOperationException.
            switch ( ResizeWhen )
            {
                case When.Never:
                    // Returns the caller's own instance, so disposing the result disposes the
                    // input.
                    return image;
                case When.Always:
                    return DoResize( image );
                default:
                    throw new InvalidOperationException( string.Format( "Option to resize image {0} currently unsupported.", ResizeWhen ) );
            }
        }

        #region Implementation

        private Image DoResize( Image original )
        {
            // Only the fitted width and height are used; the centering offsets are dropped and the
            // image fills the whole bitmap from 0,0. A 1600x800 image yields a 796x398 bitmap, not
            // 800x600.
            var drawingRect = AspectRectangle( new Rectangle( 0, 0, DesiredSize.Width, DesiredSize.Height ), original.Size );
            Image resized = new Bitmap( drawingRect.Width, drawingRect.Height );
            using ( Graphics g = Graphics.FromImage( resized ) )
            {
                g.DrawImage( original, new Rectangle( 0, 0, drawingRect.Width, drawingRect.Height ) );
            }
            return resized;
        }

        private static Rectangle AspectRectangle(Rectangle drawingArea, Size imageSize)
        {
            Rectangle rect = new Rectangle();
            // A zero width or height would divide by zero when scaling, so such an image gets the
            // full drawing area without the inset.
            if ((imageSize.Width != 0) && (imageSize.Height != 0))
            {
                Rectangle sourceRect = drawingArea;
                // Inset the destination rect a bit so that our border is visible
                sourceRect.Inflate(-2, -2);

                // Scale the sketchSize to the client drawable aspect ratio
                int fittedHeight = (int)((float)sourceRect.Width / (float)imageSize.Width * imageSize.Height);
                int fittedWidth = sourceRect.Width;

                // Width-fit first. A 1600x800 image in 800x600 becomes 796x398 at Y=101. A
                // 600x1200 image gives fittedHeight=1592, over 596, so it is height-fit to 298x596.
                if (fittedHeight > sourceRect.Height)
                {
                    fittedWidth = (int)((float)sourceRect.Height / (float)imageSize.Height * imageSize.Width);
                    fittedHeight = sourceRect.Height;
                }

                // Centers the fitted size in the inset rectangle; for the height-fit 600x1200 case
                // X is (796-298)/2+2 = 251.
                rect.X = (sourceRect.Width - fittedWidth) / 2 + sourceRect.Left;
                rect.Y = (sourceRect.Height - fittedHeight) / 2 + sourceRect.Top;

                rect.Width = fittedWidth;
                rect.Height = fittedHeight;
            }
            else
            {
                rect = drawingArea;
            }

            return rect;
        }

        #endregion //Implementation
    }
}
