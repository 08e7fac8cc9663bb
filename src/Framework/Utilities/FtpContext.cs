using System;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Holds information needed to send a file via ftp.
    /// </summary>
    internal class FtpContext
    {
        /// <summary>
        /// Default constructor.
        /// </summary>
        public FtpContext()
        {
            // By default no connection is kept alive, the transfer is binary, and files are copied
            // through a 2048-byte buffer.
            this.KeepAlive = false;
            this.UseBinary = true;
            // BufferLength sizes the read buffer in FtpService.UploadFile. For example, a
            // 10,000-byte file goes out in 5 writes of at most 2048 bytes, and a negative length
            // makes the array allocation throw.
            this.BufferLength = 2048;
        }

        /// <summary>
        /// Gets or sets the request URI.
        /// </summary>
        public Uri RequestUri { get; set; }

        /// <summary>
        /// Gets or sets the filename of the local file on the users
        /// computer to send.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// Gets or sets the username.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the password.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets keep alive.
        /// </summary>
        public bool KeepAlive { get; set; }

        /// <summary>
        /// Gets or sets whether to use the binary method 
        /// of reading in the stream.
        /// </summary>
        public bool UseBinary { get; set; }

        /// <summary>
        /// Gets or sets the buffer size of the send.
        /// </summary>
        public int BufferLength { get; set; }
    }
}
