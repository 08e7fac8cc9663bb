namespace NORLETEC.Framework.FileSystem {
    /// <summary>
    /// Controls the content of options.ini.
    /// </summary>
    public interface IOptionsIniFile : IIniFile {
        /// <summary>
        /// Gives the global section of options.ini.
        /// </summary>
        GlobalOptions Global {
            get;
        }
    }
}
