/*
 * Typed access to report options kept in an INI file: ReportOptions holds the file, and
 * GlobalOptions maps settings in its Global section onto properties. Each setting is stored as "1"
 * or "0". A missing key reads as "1", so PrintPhotoBox defaults to true and PhotoSize to
 * FourBySix, while any value other than "1" reads as false or ThreeByFive.
 */
namespace NORLETEC.Framework.FileSystem
{
    public abstract class ReportOptions
    {
        protected IIniFile IniFile { get; set; }

        protected ReportOptions(IIniFile iniFile)
        {
            this.IniFile = iniFile;
        }
    }

    public class GlobalOptions : ReportOptions
    {
        public GlobalOptions(IIniFile iniFile)
            : base(iniFile)
        { }

        #region Addendum

        public bool PrintPhotoBox
        {
            get { return "1" == IniFile.GetValue("Global", "cb_PRINT_PHOTO_BOX", "1"); }
            set { IniFile.WriteValue("Global", "cb_PRINT_PHOTO_BOX", value ? "1" : "0"); }
        }

        public PhotoSize PhotoSize
        {
            get { return "1" == IniFile.GetValue("Global", "rb_PRINT_PHOTO_SIZE", "1") ? PhotoSize.FourBySix : PhotoSize.ThreeByFive; }
            set { IniFile.WriteValue("Global", "rb_PRINT_PHOTO_SIZE", value == PhotoSize.FourBySix ? "1" : "0"); }
        }

        #endregion


    }
}
