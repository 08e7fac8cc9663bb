using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using NORLETEC.Framework.External;
using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.FileSystem
{
    internal partial class UadFields
    {
        /// <summary>
        /// The table is read once from the form definitions (.formdef) of the local forms folder:
        /// each form that has UAD fields lists their tag names.
        /// </summary>
        static UadFields()
        {
            _UadFields = new Dictionary<string, IList<string>>(StringComparer.OrdinalIgnoreCase);

            string folder = FilePathDefaults.CommonAppDataGenericForms;
            if (!Directory.Exists(folder))
                return;

            foreach (string file in Directory.GetFiles(folder, "*.formdef"))
            {
                FormDefinition formDef = FormDefinition.FromFile(file);
                IList<string> names = formDef.AllFields.Where(f => f.Type.IsAnyUAD).Select(f => f.TagName).ToList();
                if (names.Count > 0)
                    _UadFields[formDef.Info.FormId] = names;
            }
        }
    }
}
