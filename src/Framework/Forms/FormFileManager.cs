using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using NORLETEC.Framework.External;

namespace NORLETEC.Framework.Forms
{
    /// <summary>
    /// Defines a manager for a set of .form files within a folder.
    /// </summary>
    internal class FormFileManager : IFormFileManager
    {
        #region Constants

        public const string FormFileSearchPattern = "*.form";
        public const string FormFileExtension = ".form";

        #endregion Constants

        #region Constructors

        /// <summary>
        /// Initializes the FormFileManager.
        /// </summary>
        public FormFileManager() : this(FilePathDefaults.CommonAppDataGenericForms, false)
        {
        }

        /// <summary>
        /// Initializes the FormFileManager.
        /// </summary>
        /// <param name="prescanFormIds">for performace set this to true (slower initialization are faster lookup).</param>
        public FormFileManager(bool prescanFormIds) : this(FilePathDefaults.CommonAppDataGenericForms, prescanFormIds)
        {
        }

        /// <summary>
        /// Initializes the FormFileManager.
        /// </summary>
        /// <param name="formsFolder">forms folder.</param>
        public FormFileManager(string formsFolder) : this(formsFolder, false)
        {
        }

        /// <summary>
        /// Initializes the FormFileManager.
        /// </summary>
        /// <param name="formsFolder">forms folder.</param>
        /// <param name="prescanFormIds">for performace set this to true (slower initialization are faster lookup).</param>
        public FormFileManager(string formsFolder, bool prescanFormIds)
        {
            // Null and empty are both rejected with the same exception type.
            if (string.IsNullOrEmpty(formsFolder))
            {
                throw new ArgumentNullException("formsFolder");
            }

            if (!Directory.Exists(formsFolder))
            {
                throw new ArgumentException("formsfolder is invalid.");
            }

            _FormsFolder = formsFolder;
            // LookInSubFolders is still false when the prescan below runs, so the initial index
            // covers only the top folder.
            this.LookInSubFolders = false;
            this.PrescanFormIds = prescanFormIds;

            this.PerformFormIdPrescan();
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Defines the folder where .form files are located.
        /// </summary>
        public string FormsFolder
        {
            get
            {
                return _FormsFolder;
            }

            set
            {
                if (!Directory.Exists(value))
                {
                    throw new DirectoryNotFoundException(value);
                }

                // The index is cleared first so entries from the old folder do not survive; with
                // prescan off it then refills one lookup at a time.
                _formByIdDict.Clear();
                _FormsFolder = value;
                this.PerformFormIdPrescan();
            }
        }

        /// <summary>
        /// Defines whether forms should be searched for among subfolders.
        /// </summary>
        public bool LookInSubFolders
        {
            get;
            set;
        }

        /// <summary>
        /// Defines whether to prescan every .form file for FormIds, this operation is expensive but allows for faster lookups.
        /// </summary>
        public bool PrescanFormIds
        {
            get;
            set;
        }

        /// <summary>
        /// Returns the forms that are located in the forms folder.
        /// </summary>
        public string[] FormFilenames
        {
            get
            {
                SearchOption searchOptions = this.GetSearchOptions();

                // Returns full paths, searched with the same subfolder setting as the id lookups.
                return Directory.GetFiles(_FormsFolder, FormFileSearchPattern, searchOptions);
            }
        }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Returns a Form by its formName.
        /// </summary>
        public IForm GetFormByFormname(string formName)
        {
            return this.GetFormByFormname(formName, false);
        }

        /// <summary>
        /// Returns a Form by its formName.
        /// </summary>
        public IForm GetFormByFormname(string formName, bool downloadIfNeeded)
        {
            // The name gets the folder and extension added, e.g. "Intake" becomes "Intake.form"
            // inside the forms folder.
            string fileName = Path.Combine(_FormsFolder, formName) + FormFileExtension;

            return this.GetFormByFilename(fileName, downloadIfNeeded);
        }

        /// <summary>
        /// Returns a Form by its filename.
        /// </summary>
        public IForm GetFormByFilename(string filename)
        {
            return this.GetFormByFilename(filename, false);
        }

        /// <summary>
        /// Returns a Form by its filename.
        /// </summary>
        public IForm GetFormByFilename(string filename, bool downloadIfNeeded)
        {
            Form form = null;

            if (File.Exists(filename))
            {
                form = new Form(filename);
            }

            if ((null == form) && (this.LookInSubFolders))
            {
                // Only the file name part is kept, so any folder in the given path is ignored when
                // searching subfolders.
                filename = (new FileInfo(filename)).Name;

                string[] formFiles = Directory.GetFiles(_FormsFolder, filename, SearchOption.AllDirectories);

                // Only a unique match is accepted; no match or the same name in several subfolders
                // both give null.
                if (1 == formFiles.Length)
                {
                    form = new Form(formFiles[0]);
                }
            }

            return form;
        }

        /// <summary>
        /// Returns a Form by its FormId.
        /// </summary>
        public IForm GetFormByFormId(string formId)
        {
            return this.GetFormByFormId(formId, false);
        }

        /// <summary>
        /// Returns a Form by its FormId.
        /// </summary>
        public IForm GetFormByFormId(string formId, bool downloadIfNeeded)
        {
            if (_formByIdDict.ContainsKey(formId))
            {
                // A new Form is built from the indexed path on every call; only the path is
                // cached.
                return new Form(_formByIdDict[formId]);
            }

            // With prescan on, the index is the only source: a miss returns null without touching
            // the disk, so files added after the scan are not found by id until FormsFolder is
            // assigned again.
            if (this.PrescanFormIds
                    && (!_formByIdDict.ContainsKey(formId)))
            {
                return null;       // no form with such Id.
            }

            SearchOption searchOptions = this.GetSearchOptions();
            string[] formFiles = Directory.GetFiles(_FormsFolder, FormFileSearchPattern, searchOptions);

            // Without prescan, each lookup opens every .form file until one matches, and a hit is
            // cached so the next lookup for that id goes through the index.
            foreach (string formFilePath in formFiles)
            {
                try
                {
                    // Files that fail to open are skipped and the search moves on to the next
                    // file.
                    IForm f = new Form(formFilePath);

                    if (String.Compare(f.FormId, formId, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        _formByIdDict[formId] = formFilePath;

                        return f;
                    }
                }
                catch (Exception)
                {
                    // Not an error, means looking at .form for another FormFileManager.
                }
            }

            return null;
        }

        /// <summary>
        /// Peeks a form by its name.
        /// </summary>
        public IFormPeekInfo PeekFormByFormname(string formname, bool loadTagPaths)
        {
            return this.PeekFormByFormname(formname, loadTagPaths, false);
        }

        /// <summary>
        /// Peeks a form by its name.
        /// </summary>
        public IFormPeekInfo PeekFormByFormname(string formname, bool loadTagPaths, bool loadRawFields)
        {
            string fileName = Path.Combine(_FormsFolder, formname) + FormFileExtension;

            return FormPeekInfoFactory.Load(fileName, loadTagPaths, loadRawFields);
        }

        /// <summary>
        /// Peek a form by its filename.
        /// </summary>
        public IFormPeekInfo PeekFormByFilename(string filename, bool loadTagPaths)
        {
            return this.PeekFormByFilename(filename, loadTagPaths, false);
        }

        /// <summary>
        /// Peek a form by its filename.
        /// </summary>
        public IFormPeekInfo PeekFormByFilename(string filename, bool loadTagPaths, bool loadRawFields)
        {
            return FormPeekInfoFactory.Load(filename, loadTagPaths, loadRawFields);
        }

        #endregion Public Methods

        #region Private Methods

        private SearchOption GetSearchOptions()
        {
            SearchOption ret = SearchOption.TopDirectoryOnly;

            if (this.LookInSubFolders)
            {
                ret = SearchOption.AllDirectories;
            }

            return ret;
        }

        private void PerformFormIdPrescan()
        {
            // Without prescan the index starts empty and is filled by GetFormByFormId as forms are
            // found.
            if (false == this.PrescanFormIds)
            {
                return;
            }

            SearchOption searchOptions = this.GetSearchOptions();
            string[] formFiles = Directory.GetFiles(_FormsFolder, FormFileSearchPattern, searchOptions);

            foreach (string filepath in formFiles)
            {
                // to take care of .form files that cannot be opened
                // because they belong to other users.
                try
                {
                    IFormPeekInfo formPeekInfo = this.PeekFormByFilename(filepath, false);

                    // If two files share a FormId, the one enumerated last wins.
                    _formByIdDict[formPeekInfo.FormId] = filepath;
                }
                catch (Exception)
                {
                    // Not an error, means looking at .form for another FormFileManager.
                }
            }
        }

        #endregion Private Methods

        #region Private Members

        private string _FormsFolder = FilePathDefaults.CommonAppDataGenericForms;
        /// <summary>
        /// Keys match regardless of case, so ids differing only in case share one entry.
        /// </summary>
        private IDictionary<string, string> _formByIdDict = new Dictionary<string, string>(StringComparer.CurrentCultureIgnoreCase);

        #endregion Private Members
    }
}
