/*
 * Picklist source that reads a COM compound file. The constructor opens the root storage with
 * exclusive sharing. Global tags are the streams under PICKLIST\GLOBALTAGS. That storage is opened
 * on first use and cached until Dispose, which releases it before the root.
 */
using NORLETEC.Framework.PInvoke;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework.Picklist
{
	internal class MsCompoundPicklistSource : PicklistSource
	{
		private IStorage _root;

		private IStorage _globalTags;


		/// <summary>
		/// Opens PICKLIST and then GLOBALTAGS beneath it. If either is missing, the OpenStorage
		/// extension throws and the cache stays null, so the next access tries again.
		/// </summary>
		private IStorage GlobalTags
		{
			get
			{
				if (this._globalTags == null)
				{
					IStorage storage = this._root.OpenStorage("PICKLIST");
					this._globalTags = storage.OpenStorage("GLOBALTAGS");
					// Only the GLOBALTAGS child is kept, so the intermediate PICKLIST storage is
					// released at once.
					if (Marshal.IsComObject(storage)) Marshal.FinalReleaseComObject(storage);
				}
				return this._globalTags;
			}
		}

		public MsCompoundPicklistSource(string filename)
		{
			this._root = StructuredStorage.OpenStorage(filename);
		}

		/// <summary>
		/// Releases the cached GLOBALTAGS storage, then the root.
		/// </summary>
		public override void Dispose(bool disposing)
		{
			if (this._globalTags != null)
			{
				if (Marshal.IsComObject(this._globalTags)) Marshal.FinalReleaseComObject(this._globalTags);
				this._globalTags = null;
			}
			if (this._root != null)
			{
				if (Marshal.IsComObject(this._root)) Marshal.FinalReleaseComObject(this._root); else (this._root as IDisposable)?.Dispose(); // the ole32 stand-in's storage is no COM object
				this._root = null;
			}
		}

		public override IEnumerable<String> GetForms()
		{
			throw new NotImplementedException();
		}

		public override IEnumerable<PicklistData> ReadFormTags(String formId)
		{
			throw new InvalidOperationException();
		}

		public override IEnumerable<String> GetGlobalTags()
		{
			// Stream names only; child storages under GLOBALTAGS are not listed as tags.
			return IStorageExtensions.GetChildStreams(this.GlobalTags);
		}

		public override Byte[] ReadGlobalTag(String globalTag)
		{
			// The stream is opened with exclusive sharing and held only in this call. ReadAllBytes
			// throws if the full size cannot be read.
			var istream = this.GlobalTags.OpenStream(globalTag);
			return IStreamExtensions.ReadAllBytes(istream);
		}
	}
}
