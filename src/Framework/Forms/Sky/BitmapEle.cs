/*
 * Stores an image element as encoded bytes; the Bitmap property converts to and from those bytes
 * and is excluded from data-contract serialization, so only BitmapData is persisted.
 */
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization;

namespace NORLETEC.Framework.Forms.Sky
{
    public class BitmapEle : Element
    {
        public override string Name
        {
            get { return "Image"; }
        }

        public override string Attributes
        {
            get { return string.Empty; }
        }

        [ReadOnly(true)]
        [Category("Bitmap Data")]
        public byte[] BitmapData { get; set; }

        [IgnoreDataMember]
        public Bitmap Bitmap
        {
            get
            {
                // Each read decodes a new Bitmap from the bytes, or returns null when none are
                // set.
                Bitmap image = null;

                if (BitmapData != null)
                {
                    using (var imageStream = new System.IO.MemoryStream(BitmapData))
                    {
                        image = new Bitmap(imageStream);
                    }
                }

                return image;
            }
            set
            {
                using (var imageStream = new MemoryStream())
                {
                    value.Save(imageStream, System.Drawing.Imaging.ImageFormat.Png);
                    // When the PNG encoding exceeds 1,000,000 bytes, the stream is rewound and
                    // truncated and the image is encoded again as JPEG in its place.
                    if (1000000 < imageStream.Length)
                    {
                        imageStream.Position = 0;
                        imageStream.SetLength(0);
                        value.Save(imageStream, System.Drawing.Imaging.ImageFormat.Jpeg);
                    }

                    imageStream.Position = 0;
                    this.BitmapData = new byte[imageStream.Length];
                    imageStream.Read(BitmapData, 0, (int)imageStream.Length);
                }
            }
        }

        public override string ToString()
        {
            // Each use of Bitmap here decodes the bytes again, once for the null test and once per
            // dimension.
            if (Bitmap == null)
                return string.Format("Bitmap @[{0},{1}], null bitmap", Position.X, Position.Y);
            else
                return string.Format("Bitmap @[{0},{1}], width={2}, height={3}", Position.X, Position.Y, Bitmap.Width, Bitmap.Height);
        }
    }
}
