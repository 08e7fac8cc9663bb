/*
 * Reads every form file once at construction and keeps a map from form id to FormInfo for lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.ReportUtils.Models;

namespace NORLETEC.Framework.ReportUtils
{
	[Obsolete("This is being replaced by IFormsManifest")]
	internal class PersistedFormInfoRepository : IFormInfoRepository
	{
		public PersistedFormInfoRepository(IFormFileManager formFileManager)
		{
			Infos = new Dictionary<string, FormInfo>();

			foreach (string filePath in formFileManager.FormFilenames)
			{
				var peek = formFileManager.PeekFormByFilename(filePath, false);

				// When two files share a form id, the first in file order is kept.
				if (!Infos.ContainsKey(peek.FormId))
					Infos.Add(peek.FormId, new FormInfo { FormId = peek.FormId, CommandLine = peek.CommandLine, IsReplicable = peek.FormHeader.IsReplicated });
			}
		}

		public IDictionary<string, FormInfo> Infos { get; set; }

		public FormInfo this[string formId]
		{
			get
			{
				// The lookup ignores case using ordinal rules and scans all keys; an unknown id
				// yields null.
				return Infos.FirstOrDefault(p => 0 == String.Compare(formId, p.Key, StringComparison.OrdinalIgnoreCase)).Value;
			}
		}
	}
}
