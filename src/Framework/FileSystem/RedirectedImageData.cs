using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Drawing.Imaging;
using NORLETEC.Framework.Utilities;

namespace NORLETEC.Framework.FileSystem
{
    /// <summary>
    /// Holds an image and its thumbnail, each as a stream or an Image; whichever was set last is
    /// the source, and the other form is derived lazily and cached.
    /// </summary>
    class RedirectedImageData : RedirectedData, IRedirectedImageData
    {
        public RedirectedImageData()
            : base()
        {
        }

        // Paths to the various data in the redirection.
        public const string ImagePathTempl = @"\IMAGES\{0}\IMAGE";
        /// <summary>
        /// Image and thumbnail are separate streams under one folder per tag data value.
        /// </summary>
        public const string ThumbnailPathTempl = @"\IMAGES\{0}\THUMBNAIL";
        public const string DrawingWMFPathTempl = @"\DRAWINGS\WMF\{0}";
        public const string DrawingEMFPathTempl = @"\DRAWINGS\EMF\{0}";

        // The backing stores.
        private ICompoundStream _ImageStream;
        private Image _Image;
        private ICompoundStream _ThumbnailStream;
        private Image _Thumbnail;

        #region IRedirectedImageData Members

        /// <summary>
        /// Gets or sets the image stream.
        /// </summary>
        /// <value>The image stream.</value>
        /// <remarks>Getting the image stream can return null because a stream wasn't present in the last
        /// setting or because the Image or Thumbnail property was set last.    </remarks>
        public ICompoundStream ImageStream
        {
            get
            {
                // If _ImageStream is non-null, it means it was either read from the byte data
                // or was never converted to an image.  If it was set last by the Image or 
                // Thumbnail properity, reset _ImageStream to be converted to an image again, if
                // needed.
                if (_ImageStream == null && _Image != null)
                {
                    // The cached stream is a JPEG re-encode, not the bytes originally read.
                    _ImageStream = ImageToCompoundStream(_Image);
                }

                return _ImageStream;
            }
            set
            {   // Clear the image to force it to be created again, if needed.
                _ImageStream = value;
                _Image = null;
            }
        }

        /// <summary>
        /// Gets or sets the image.
        /// </summary>
        /// <value>The image.</value>
        /// <remarks>Reconstrcuts the image from the byte array, if needed.</remarks>
        [ComVisible(false)]
        public Image Image
        {
            get
            {   
                // If _Image is non-null, it means it was either reconstructed from the byte
                // data already or was created by the client code and set dirrectly.  If
                // _ImageStream is set last, reset _Image so it will be reconstructed again,
                // if needed.
                if (_Image == null && _ImageStream != null && _ImageStream.RawData != null && _ImageStream.RawData.Length > 0)
                {
                    // An empty or missing stream leaves Image null, and so does a failed decode,
                    // because the PCX fallback gives null for bytes it cannot read.
                    _Image = CreateImage(_ImageStream.RawData);
                }

                return _Image;
            }
            set
            {   
                // Clear the stream to force it to be created again, if needed.
                _Image = value;
                _ImageStream = null;
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail stream.
        /// </summary>
        /// <value>The thumbnail stream.</value>
        /// <remarks>Getting the thumbnail stream can return null because a stream wasn't present in the last
        /// setting or because the Image or Thumbnail property was set last.</remarks>
        public ICompoundStream ThumbnailStream
        {
            get
            {   // If _Thumbnail is non-null, it means it was either read from the byte data
                // or was never converted to an image.  If it was set last by the Image or 
                // Thumbnail properity, reset _Thumbnail to be converted to an image again, if
                // needed.
                if (_ThumbnailStream == null && _Thumbnail != null)
                {
                    _ThumbnailStream = ImageToCompoundStream(_Thumbnail);
                }

                return _ThumbnailStream;
            }
            set
            {   // Clear the image to force it to be created again, if needed.
                _ThumbnailStream = value;
                _Thumbnail = null;
            }
        }

        /// <summary>
        /// Gets or sets the thumbnail.
        /// </summary>
        /// <value>The thumbnail.</value>
        /// <remarks>Reconstrcuts the thumbnail from the byte array, if needed.</remarks>
        [ComVisible(false)]
        public Image Thumbnail
        {
            get
            {   // If _Thumbnail is non-null, it means it was either reconstructed from the byte
                // data already or was created by the client code and set dirrectly.  If
                // _ThumbnailStream is set last, reset _Thumbnail so it will be reconstructed again,
                // if needed.
                if (_Thumbnail == null && _ThumbnailStream != null && _ThumbnailStream.RawData != null && _ThumbnailStream.RawData.Length > 0)
                {
                    _Thumbnail = CreateImage(_ThumbnailStream.RawData);
                }

                return _Thumbnail;
            }
            set
            {
                // Clear the stream to force it to be created again, if needed.
                _Thumbnail = value;
                _ThumbnailStream = null;
            }
        }

        /// <summary>
        /// Gets a value indicating whether an error happens while trying to convert ImageStream in an image.
        /// </summary>
        public bool UnsupportedImage
        {
            // True when bytes exist but no image came from them; a zero-length array also counts,
            // since the Image getter skips empty data.
            get { return (this.Image == null && this.ImageStream != null && !(null == this.ImageStream.RawData)); }
        }

        /// <summary>
        /// Gets a value indicating whether an error happens while trying to convert ThumbnailStream in an image.
        /// </summary>
        public bool UnsupportedThumbnail
        {
            get { return (this.Thumbnail == null && this.ThumbnailStream != null && !(null == this.ThumbnailStream.RawData)); }
        }

        #endregion

        /// <summary>
        /// Create an image given a stream of raw bytes.
        /// </summary>
        /// <param name="rawData">Stream of bytes.</param>
        /// <returns>A bitmap image with data extracted from the binary data.</returns>
        /// <remarks>
        /// This routine is static because it's externalized to make testing easier.  By making
        /// it a static method it can be called without instantiating an object first.
        /// </remarks>
        public static Image CreateImage(byte[] rawData)
        {
            try
            {
                // The MemoryStream is not disposed, because GDI+ needs a Bitmap's source stream
                // for the bitmap's whole lifetime.
                return new Bitmap(new MemoryStream(rawData));
            }
            catch (Exception)
            {
                // Any decoding failure falls back to the PCX format.
                PcxConverter pcx = new PcxConverter(rawData);
                return pcx.PcxImage;
            }


        }
    }
}
