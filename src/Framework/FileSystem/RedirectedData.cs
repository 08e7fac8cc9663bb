using System;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using NORLETEC.Framework.Utilities;

namespace NORLETEC.Framework.FileSystem
{
    /// <summary>
    /// Base for data redirected from a tag into separate streams of the report file, such as
    /// images, sketches and signatures.
    /// </summary>
    abstract class RedirectedData : IRedirectedData
    {
        /// <summary>
        /// Read a specified redirection data stream from the report file.
        /// </summary>
        /// <param name="reportFile">The report file from which to read the stream.</param>
        /// <param name="tagInfo">The tag whose redirection data to read.</param>
        /// <returns>An IRedirectedData object containing the redirection data.  Null if the report file takes
        /// no redirection data.</returns>
        public static IRedirectedData Read(IReportFile reportFile, ITagInfo tagInfo)
        {
            // Map redirectors share the image layout of a picture and its thumbnail.
            if (tagInfo.IsImageRedirector || tagInfo.IsMapRedirector)
            {
                return ReadImage(reportFile, tagInfo);
            }
            else if (tagInfo.IsDrawingRedirector)
            {
                return ReadSketch(reportFile, tagInfo);
            }
            else if (tagInfo.IsSignature)
            {
                return ReadSignature(reportFile, tagInfo);
            }

            return null;
        }

        /// <summary>
        /// Read a signature image from the report file.
        /// </summary>
        /// <param name="reportFile">The report file from which to read the image.</param>
        /// <param name="tagInfo">The tag whose signature image to read.</param>
        /// <returns>An IRedirectedSignatureData object containing the signature image.  Null if the file doesn't take
        /// signature data.</returns>
        private static RedirectedSignatureData ReadSignature(IReportFile reportFile, ITagInfo tagInfo)
        {
            RedirectedSignatureData data = null;

            // An empty tag data value means nothing is redirected, so null is returned.
            if (!String.IsNullOrEmpty(tagInfo.DataStream.TagData))
            {
                data = new RedirectedSignatureData();

                // The tag data fills the {0} slot of the path template.
                string signaturePath = String.Format(RedirectedSignatureData.SignaturePathTempl, tagInfo.DataStream.TagData);
                data.ImageStream = reportFile.ReadStream(signaturePath);

                string spottedSignaturePath = String.Format(RedirectedSignatureData.SpottedSignaturePathTempl, tagInfo.DataStream.TagData);
                data.SpottedImageStream = reportFile.ReadStream(spottedSignaturePath);
            }
         
            return data;
        }


        /// <summary>
        /// Read the image properties from the report file.
        /// </summary>
        /// <param name="reportFile">The report file from which to read the image properties.</param>
        /// <param name="tagInfo">The tag whose image to read.</param>
        /// <returns>An IRedirectedImageData object containing the image properties.  Null if the file doesn't take
        /// image data.</returns>
        private static RedirectedImageData ReadImage(IReportFile reportFile, ITagInfo tagInfo)
        {
            RedirectedImageData data = null;
          
            if (!String.IsNullOrEmpty(tagInfo.DataStream.TagData))
            {
                data = new RedirectedImageData();
                string imagePath = String.Format(RedirectedImageData.ImagePathTempl, tagInfo.DataStream.TagData);
                string thumbnailPath = String.Format(RedirectedImageData.ThumbnailPathTempl, tagInfo.DataStream.TagData);

                data.ImageStream = reportFile.ReadStream(imagePath);
                data.ThumbnailStream = reportFile.ReadStream(thumbnailPath);
            }

            return data;
        }

        /// <summary>
        /// Read sketch image properties from the report file.
        /// </summary>
        /// <param name="reportFile">The report file from which to read the image properties.</param>
        /// <param name="tagInfo">The tag whose image to read.</param>
        /// <returns>An IRedirectedImageData object containing the sketch image properties.  Null if the file doesn't take
        /// sketch data.</returns>
        private static RedirectedImageData ReadSketch(IReportFile reportFile, ITagInfo tagInfo)
        {
            RedirectedImageData data = null;

            if (!String.IsNullOrEmpty(tagInfo.DataStream.TagData))
            {
                string drawingWMFPath = String.Format(RedirectedImageData.DrawingWMFPathTempl, tagInfo.DataStream.TagData);
                string drawingEMFPath = String.Format(RedirectedImageData.DrawingEMFPathTempl, tagInfo.DataStream.TagData);

                // Try the windows meta file first.  If that fails, read the enhanced meta file.
                string path = drawingWMFPath;
                // A null return from ReadAllBytes is taken to mean the stream is absent, which
                // triggers the EMF fallback.
                byte[] imageBytes = reportFile.ReadAllBytes(drawingWMFPath);
                if (imageBytes == null)
                {
                    imageBytes = reportFile.ReadAllBytes(drawingEMFPath);
                    path = drawingEMFPath;
                }
                // If we were successful opening the .wmf or .emf file, create an image wrapper.
                if (imageBytes != null)
                {
                    data = new RedirectedImageData();

                    // Determine the type of image the data represents.
                    Image image = null;
                    // The MemoryStream is not disposed, because GDI+ needs the source stream for
                    // the image's whole lifetime; the image is disposed once it has been used below.
                    image = Image.FromStream(new MemoryStream(imageBytes));
                    // If it is a standard bitmap image, create a compound stream with the data as is.
                    if (image is Bitmap)
                    {
                        // The stream keeps the path that was actually read, WMF or EMF.
                        data.ImageStream = new NORLETECCompoundStream(path, imageBytes);
                    }
                    // If it is a metafile image, convert it to a JPEG image and create a compound stream from the JPEG data.
                    if (image is Metafile)
                    {
                        // Create a white page-sized image.
                        Size pageSize = new Size(720, 1100);
                        Rectangle rect = new Rectangle(0, 0, pageSize.Width, pageSize.Height);

                        Bitmap paperImage = new Bitmap(pageSize.Width, pageSize.Height);

                        using (Graphics g = Graphics.FromImage(paperImage))
                        {
                            // JPEG has no transparency, so the page is filled white first to keep
                            // the background white.
                            g.FillRectangle(Brushes.White, rect);
                            g.DrawImage(image, new Point(0, 0));
                        }
                        // Convert the image to a JPEG image.
                        using (MemoryStream jpegStream = new MemoryStream())
                        {
                            paperImage.Save(jpegStream, ImageFormat.Jpeg);

                            jpegStream.Position = 0;
                            // ToArray copies the whole buffer whatever the Position is.
                            byte[] jpegBytes = jpegStream.ToArray();

                            // Create a compound stream with the JPEG image data.
                            data.ImageStream = new NORLETECCompoundStream(drawingWMFPath, jpegBytes);
                        }
                        paperImage.Dispose();
                    }
                    image.Dispose();
                }
            }

            return data;
        }

        /// <summary>
        /// Any image is re-encoded as JPEG, so formats with alpha or lossless data lose that on the
        /// way out.
        /// </summary>
        public static ICompoundStream ImageToCompoundStream(Image image)
        {
            // For consistency, convert the image to a stream of bytes and create a JPEG image before 
            // converting to a compound stream.
            MemoryStream jpegStream = new MemoryStream();
            image.Save(jpegStream, ImageFormat.Jpeg);
            jpegStream.Position = 0;

            // The stream has an empty path, so it carries no location in the report file.
            return new NORLETECCompoundStream(string.Empty, jpegStream);
        }
    }
}
