/*
 * INI file loaded from a fixed path in the compound file; Global wraps it so that its settings are
 * read and written through this file.
 */
namespace NORLETEC.Framework.FileSystem
{
	internal class OptionsIniFile : IniFile, IOptionsIniFile, IIniFile
	{
		public const string IniFileName = @"\CONFIGURATION\OPTIONS.INI";

		public OptionsIniFile(ICompoundFile rapidFile)
			: base(rapidFile, IniFileName)
		{
            this.Global = new GlobalOptions(this);
		}

        public GlobalOptions Global
        {
            get;
            private set;
        }
    }
}
