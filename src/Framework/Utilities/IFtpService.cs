namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Ftp service.
    /// </summary>
    internal interface IFtpService
    {
        void UploadFile(FtpContext ftpContext);
    }
}
