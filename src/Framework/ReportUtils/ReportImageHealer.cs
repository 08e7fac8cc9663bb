using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Utilities;

namespace NORLETEC.Framework.ReportUtils
{
    /// <summary>
    /// Implements logic that validates images in a report file. It knows how to
    /// read the contents of images in a report and fix all manner of isssues with
    /// images stored in the report: for example, some reports carry TIFF images
    /// that are almost sure to cause Report Viewer to fail. TIFF images need
    /// to be clean, this healer can fix that.
    /// </summary>
    class ReportImageHealer : ReportFileHealer
    {
        /// <summary>
        /// Runs the base healing before any image tag is read or rewritten.
        /// </summary>
        public override void Heal( IReportFile report )
        {
            base.Heal(report);
            // The full tag list is built before any image is rewritten, so writing back into the
            // report cannot disturb the FindFirst/FindNext walk.
            var images = GetImageTags();
            foreach (string tag in images)
            {
                byte[] bytes = Report.ReadAllBytes(tag);
                if ( bytes != null )
                {
                    // PCX is tried first because Image.FromStream cannot decode PCX. A decoded PCX
                    // image is rewritten as PNG under the same tag.
                    var pcxConverter = new PcxConverter( bytes );
                    if ( pcxConverter.PcxImage != null )
                    {
                        using ( var pcxImage = pcxConverter.PcxImage )
                            SaveImage( pcxImage, tag );
                    }
                    else
                        using ( MemoryStream ms = new MemoryStream( bytes ) )
                        {
                            // Bytes that GDI+ cannot read throw here. They are skipped and left in
                            // the report unchanged.
                            try
                            {
                                // Only TIFF is rewritten. Every other readable format stays
                                // exactly as stored.
                                using ( var image = Image.FromStream( ms ) )
                                if ( ImageFormat.Tiff.Equals( image.RawFormat ) )
                                    SaveImage( image, tag );
                                else if (ImageFormat.Emf.Equals(image.RawFormat)){
                                    //do nothing, it seems
                                } else if (ImageFormat.Wmf.Equals(image.RawFormat)){
                                    // do nothing, it seems.
                                } else if (ImageFormat.Jpeg.Equals(image.RawFormat)){
                                    // do nothing, it seems.
                                } else if (ImageFormat.Bmp.Equals(image.RawFormat)){
                                    // do nothing, it seems.
                                } else if (ImageFormat.Png.Equals(image.RawFormat)){
                                    //do nothing, it seems.
                                }
                            }
                            catch (Exception)
                            {
                                //Swallow errors for images that cannot be read.
                            }
                        }
                }
            }
        }

        #region Implementation ( void SaveImage( Image, string ) )

        /// <summary>
        /// Unilaterally saves images out as PNG.
        /// 
        /// In the future, this code may need to look at the RawFormat
        /// of the image to determine what format to save the image in.
        /// </summary>
        /// <param name="image"></param>
        /// <param name="imagePath"></param>
        private void SaveImage( Image image, string imagePath )
        {
            // Only the first frame survives, so a multi-page TIFF comes out as a single image.
            using ( var resized = GetResizedImage( image ) )
            using ( var ms = new MemoryStream() )
            {
                // The output is always PNG, whatever the source format was. The tag path is
                // unchanged, so readers find the new bytes in the same place.
                resized.Save( ms, ImageFormat.Png );
                ms.Position = 0;
                Report.WriteAllBytes( imagePath, ms.ToArray() );
            }
        }

        #endregion //Implementation ( void saveImage( Image, string ) )

        #region Implementation ( Image GetResizedImage( Image ) )

        private Image GetResizedImage( Image image )
        {
            // GetThumbnailImage at the image's own width and height gives a new flat bitmap of the
            // selected frame 0, at the same size.
            var dimension = new FrameDimension( image.FrameDimensionsList[ 0 ] );
            image.SelectActiveFrame( dimension, 0 );
            return image.GetThumbnailImage( image.Width, image.Height, null, IntPtr.Zero );
        }

        #endregion //Implementation ( Image GetResizedImage( Image ) )

        #region Implementation ( IEnumerable<string> GetImageTags() )
        
        private IEnumerable<string> GetImageTags()
        {
            var imageTags = new List<string>();
            // With no DATA folder, an empty list comes back and the current directory is not
            // changed.
            if ( !Report.ChDir( "\\DATA" ) )
                return imageTags;
            // Walks every file under DATA, subfolders included. A null or empty tag ends the walk.
            for ( string tag = Report.FindFirst( "*", FindFirstFlags.File | FindFirstFlags.IncludeSubFolders ); !string.IsNullOrEmpty( tag ); tag = Report.FindNext() )
            {
                ITagInfo info = Report.ReadTagInfo( tag, TagOptions.TagStream );
                    // Both the WMF and the EMF path are queued because either may hold the
                    // drawing. A path with no data reads back null and is skipped in Heal.
                    if ( (ushort)FieldFlags.Drawing == info.DataStream.Flags && !string.IsNullOrEmpty(info.DataStream.TagData) )
                    {
                        imageTags.Add( string.Format( "\\DRAWINGS\\WMF\\{0}", info.DataStream.TagData ) );
                        imageTags.Add( string.Format( "\\DRAWINGS\\EMF\\{0}", info.DataStream.TagData ) );
                    }
                    // Image and map redirectors name an entry whose picture sits at
                    // IMAGES\<name>\IMAGE.
                    if ( info.IsImageRedirector || info.IsMapRedirector )
                    {
                        if ( !string.IsNullOrEmpty( info.DataStream.TagData ) )
                        {
                            imageTags.Add( string.Format( "\\IMAGES\\{0}\\IMAGE", info.DataStream.TagData ) );
                        }
                    }
            }
            // Returns to the root so later path lookups on Report do not resolve relative to DATA.
            Report.ChDir( "\\" );
            return imageTags;
        }

        #endregion //Implementation ( IEnumerable<string> GetImageTags() )
    }
}
