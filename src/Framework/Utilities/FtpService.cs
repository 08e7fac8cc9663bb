/*
 * Uploads one local file to an FTP URI. FtpWebRequest is set up from the FtpContext, and the file
 * is then copied into the request stream in chunks of at most BufferLength bytes.
 */
using System.Net;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Ftp service.
    /// </summary>
    internal class FtpService : IFtpService
    {
        /// <summary>
        /// Uploads a file to the specified Ftp location.
        /// </summary>
        /// <param name="ftpContext">The ftp context.</param>
        public void UploadFile(FtpContext ftpContext)
        {
            var ftpUri = ftpContext.RequestUri;
            var localFile = new System.IO.FileInfo(ftpContext.Filename);
            var ftpRequest = (FtpWebRequest)FtpWebRequest.Create(ftpUri);

            // Setup the ftp request.
            ftpRequest.Credentials = new NetworkCredential(ftpContext.Username, ftpContext.Password);
            ftpRequest.KeepAlive = ftpContext.KeepAlive;
            ftpRequest.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
            ftpRequest.UseBinary = ftpContext.UseBinary;
            // The announced length is the full file size, read before the file is opened.
            ftpRequest.ContentLength = localFile.Length;

            // Initialize a few variables.
            var bytesRead = 0;
            // With the default BufferLength of 2048, a 5000-byte file goes out in writes of 2048,
            // 2048 and 904 bytes.
            var buffer = new byte[ftpContext.BufferLength];

            using (var localFileStream = localFile.OpenRead())
            {
                using (var ftpStream = ftpRequest.GetRequestStream())
                {
                    bytesRead = localFileStream.Read(buffer, 0, buffer.Length);

                    // Read returns 0 only at end of file, which ends the copy, so an empty file
                    // sends no data.
                    while (bytesRead != 0)
                    {
                        ftpStream.Write(buffer, 0, bytesRead);
                        bytesRead = localFileStream.Read(buffer, 0, buffer.Length);
                    }
                }
            }
        }
    }
}
