using System;
using System.IO;
using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.NorletecXml;

namespace NorletecXml2Norletec
{
    /// <summary>
    /// Brings an XML file into a report. The one argument names a file whose lines are the XML
    /// file, the report file, two unused lines and the caller's name. A report that does not exist
    /// yet is created. Exits 0 on success.
    /// </summary>
    static class Program
    {
        [STAThread]
        internal static int Main(string[] args)
        {
            var lines = File.ReadAllLines(args[0]);
            // Without a rest client the factory reads the local forms folder.
            var factory = new FormDefinitionFactory(null);
            var translator = new NorletecXmlTranslator(factory, new NorletecXmlFormNameToFormIdResolver(factory));
            var options = new NorletecXmlTranslatorOptions { OverwriteNorletecFile = !File.Exists(lines[1]) };
            return translator.ToNorletec(lines[0], lines[1], options).Successful ? 0 : 1;
        }
    }
}
