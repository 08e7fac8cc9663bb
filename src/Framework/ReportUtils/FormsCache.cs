/*
 * Finds the form whose data belongs to a given data storage name, and the iteration number when
 * that storage is one of a numbered series. GetPakBuilderEntry first looks the name up as a form
 * name. It then loads each form file in turn and matches either its common root or a command-line
 * argument that the root points to.
 */
using System;
using System.Collections.Generic;
using NORLETEC.Framework.Forms;

namespace NORLETEC.Framework.ReportUtils
{
    internal class FormsCache
    {
        private readonly IFormFileManager _formFileManager;

        public FormsCache(IFormFileManager formFileManager)
        {
            _formFileManager = formFileManager;
        }

        public PakBuilderEntry GetPakBuilderEntry(string dataStorage)
        {
            // DataStorage stays set on the returned entry even when no form matches.
            PakBuilderEntry entry = new PakBuilderEntry();
            entry.DataStorage = dataStorage;
            entry.Iteration = -1;
            entry.TheForm = null;

            entry.TheForm = _formFileManager.GetFormByFormname(dataStorage, false);
            if (entry.TheForm != null)
                return entry;

            // Each form file is loaded afresh on every call, in the manager's file order, and the
            // first match wins.
            foreach (string formFilename in _formFileManager.FormFilenames)
            {
                #region [ Check Common Root ]
                entry.TheForm = new Form(formFilename);
                // This compare is case-sensitive, unlike the command-line compares below.
                if (0 == String.Compare(entry.TheForm.CommonRoot, dataStorage))
                    return entry;
                #endregion

                #region [ Check Iteration ]
                // A root such as "@2" points to a command-line argument, here CommandLine[2]; this
                // branch needs at least two arguments.
                if (-1 != entry.TheForm.CommonRoot.IndexOf('@')
                    && 1 < entry.TheForm.CommandLine.Count)
                {
                    int argIndex = 0;
                    if (int.TryParse(entry.TheForm.CommonRoot.Replace("@", String.Empty), out argIndex) && argIndex < entry.TheForm.CommandLine.Count)
                    {
                        string storageName = entry.TheForm.CommandLine[argIndex];
                        if (-1 != storageName.IndexOf("%NUM%"))
                        {
                            // Numbered storages are tried for 1 to 98, ignoring case; for example
                            // "ABC%NUM%" matches storage "abc3" and gives Iteration 3.
                            for (int i = 1; 99 > i; ++i)
                            {
                                string candidate = storageName.Replace("%NUM%", i.ToString());
                                if (0 == String.Compare(candidate, dataStorage, true))
                                {
                                    entry.Iteration = i;
                                    return entry;
                                }
                            }
                        }
                        else if (0 == String.Compare(storageName, dataStorage, true))
                        {
                            return entry;
                        }
                    }
                }
                #endregion
            }
            // No match gives an entry with a null form and Iteration -1 rather than a null entry.
            entry.TheForm = null;
            entry.Iteration = -1;
            return entry;
        }
    }
}
