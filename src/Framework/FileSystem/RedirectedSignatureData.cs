using System.Drawing;
using System.Drawing.Imaging;
using NORLETEC.Framework.Utilities;

namespace NORLETEC.Framework.FileSystem
{
    /// <summary>
    /// Signature holder: only the raw stream and the spotted copy are kept, and the image and
    /// thumbnail members are fixed no-ops.
    /// </summary>
    class RedirectedSignatureData : RedirectedData, IRedirectedImageData
    {
        public RedirectedSignatureData()
            : base()
        {
        }

        /// <summary>
        /// Signature and spotted copy live under different root folders but use the same tag data
        /// key.
        /// </summary>
        public const string SignaturePathTempl = @"\SECURITY\SIGNATURES\{0}\SIGNATURE";
        public const string SpottedSignaturePathTempl = @"\ATTACHMENTS\ORIGINALSIGNATURES\{0}\SIGNATURE";
        #region IRedirectedImageData Members

        public ICompoundStream ImageStream { get; set; }

        public Image Image
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public ICompoundStream ThumbnailStream
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        public Image Thumbnail
        {
            get
            {
                return null;
            }
            set
            {
            }
        }

        #endregion

        /// <summary>
        /// Gets a value indicating whether an error happens while trying to convert SignatureImageData in an image.
        /// </summary>
        public bool UnsupportedImage
        {
            // Since Image is always null, this is true whenever the stream has raw data.
            get { return (this.Image == null && this.ImageStream != null && !(null == this.ImageStream.RawData)); }
        }

        /// <summary>
        /// Gets a value indicating whether an error happens while trying to convert SignatureImageData in an image.
        /// </summary>
        public bool UnsupportedThumbnail
        {
            // A signature never has a thumbnail, so this is always reported as unsupported.
            get { return true; }
        }

        public ICompoundStream SpottedImageStream { get; set; }
    }
}
