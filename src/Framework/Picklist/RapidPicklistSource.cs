/*
 * Picklist source backed by an IReportFile opened on the given file. Global tags are the files in
 * \PICKLIST\GLOBALTAGS, forms are the folders in \PICKLIST, and a form's tags are every file
 * beneath its folder, subfolders included. Each listing method first sets the current directory
 * with ChDir, then enumerates with FindFirst and FindNext.
 */
using NORLETEC.Framework.FileSystem;
using System;
using System.Collections.Generic;
using System.IO;

namespace NORLETEC.Framework.Picklist
{
	internal class RapidPicklistSource : PicklistSource
	{
		private IReportFile _reportFile;

		public RapidPicklistSource(String filename)
		{
			_reportFile = new ReportFile(filename);
		}

		/// <summary>
		/// Closes the report file once; later calls find it null and do nothing.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (_reportFile != null)
			{
				_reportFile.Close();
				_reportFile = null;
			}
		}

		public override IEnumerable<String> GetGlobalTags()
		{
			IList<String> globalTags = new List<String>();
			_reportFile.ChDir(@"\PICKLIST\GLOBALTAGS");

			var tag = _reportFile.FindFirst("*", FindFirstFlags.File);
			// The walk ends at the first null or empty name returned.
			while (!String.IsNullOrEmpty(tag))
			{
				globalTags.Add(tag);
				tag = _reportFile.FindNext();
			}

			return globalTags;
		}

		public override Byte[] ReadGlobalTag(String globalTag)
		{
			// Uses an absolute path, so the result does not depend on the directory a previous
			// listing left current.
			return _reportFile.ReadAllBytes(@"\PICKLIST\GLOBALTAGS\" + globalTag);
		}

		public override IEnumerable<String> GetForms()
		{
			IList<String> forms = new List<String>();
			_reportFile.ChDir(@"\PICKLIST");

			var form = _reportFile.FindFirst("*", FindFirstFlags.Directory);
			while (!String.IsNullOrEmpty(form))
			{
				forms.Add(form);
				form = _reportFile.FindNext();
			}

			return forms;
		}

		public override IEnumerable<PicklistData> ReadFormTags(String formId)
		{
			IList<PicklistData> picklistData = new List<PicklistData>();
			_reportFile.ChDir(@"\PICKLIST\" + formId);

			var pickListFile = _reportFile.FindFirst("*", FindFirstFlags.File | FindFirstFlags.IncludeSubFolders);
			while (!String.IsNullOrEmpty(pickListFile))
			{
				PicklistData picklist = new PicklistData();
				// The tag name is derived from the found path, and the bytes are read through that
				// same path.
				picklist.TagName = pickListFile.GetTagName();
				picklist.Data = _reportFile.ReadAllBytes(pickListFile);
				picklistData.Add(picklist);

				pickListFile = _reportFile.FindNext();
			}

			return picklistData;
		}
	}
}
