using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using NORLETEC.Framework.Forms.Collections;
using NORLETEC.Framework.Tags;
using NORLETEC.Framework.Utilities;

namespace NORLETEC.Framework.Forms
{
	/// <summary>
	/// This class represents a single ACR form.
	/// </summary>
	[ComVisible(false)]
	[DebuggerDisplay("{Description}: {Name}")]
	class Form : FormObject, IForm
	{
		/// <summary>
		/// Pages in file order; a field's PageIndex selects from this list.
		/// </summary>
		private PageCollection _pages = new PageCollection();
		private FieldCollection _Fields = new FieldCollection();
		private AdditionalFormInfoCollection _additionalFormInfoList = new AdditionalFormInfoCollection();
		private List<IFormGroupInfo> _formGroupInfos = new List<IFormGroupInfo>();
		/// <summary>
		/// Data path prefixes read by LoadFields; a field stores an index into this list instead of
		/// its full path.
		/// </summary>
		private List<string> _tagDataPaths = new List<string>();

		/// <summary>
		/// Default Constructor
		/// </summary>
		public Form()
			: base(-1, string.Empty)
		{
			InstanceIndex = -1;
			CommandLine = new CommandLine();
			ActualCommandLine = string.Empty;
			CommonRoot = string.Empty;
			Keywords = string.Empty;
			CmdLine = string.Empty;
			Description = string.Empty;
			Header = new FormHeader();
		}

		/// <summary>
		/// Constructor with "Name" and "ID" attributes
		/// </summary>
		/// <param name="nId">Form's ID</param>
		/// <param name="sName">Form's Name</param>
		public Form(int nId, string sName)
			: base(nId, sName)
		{
			InstanceIndex = -1;
			CommandLine = new CommandLine();
			ActualCommandLine = string.Empty;
			CommonRoot = string.Empty;
			Keywords = string.Empty;
			CmdLine = string.Empty;
			Description = string.Empty;
			Header = new FormHeader();
		}

		/// <summary>
		/// Constructor from a Form
		/// </summary>
		/// <param name="formPath">Form's to open</param>
		public Form(string formPath)
			: base(0, string.Empty)
		{
			InstanceIndex = -1;
			CommandLine = new CommandLine();
			ActualCommandLine = string.Empty;
			CommonRoot = string.Empty;
			Keywords = string.Empty;
			CmdLine = string.Empty;
			Description = string.Empty;
			Header = new FormHeader();
			Load(formPath, string.Empty);
		}

		/// <summary>
		/// Form's Header (Read-Only)
		/// </summary>
		[Category("Form")]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public IFormHeader Header { get; private set; }

		/// <summary>
		/// Form's Description
		/// </summary>
		[Category("Form")]
		public string Description { get; set; }

		/// <summary>
		/// Form's Command Line
		/// </summary>
		[Category("Form")]
		public string CmdLine { get; set; }

		/// <summary>
		/// Form's Keywords
		/// </summary>
		[Category("Form")]
		public string Keywords { get; set; }

		/// <summary>
		/// Form's Common Root
		/// </summary>
		[Category("Form")]
		public string CommonRoot { get; set; }

		/// <summary>
		/// Form's Actual Command Line
		/// </summary>
		[Category("Form")]
		public string ActualCommandLine { get; set; }

		/// <summary>
		/// Form's Command Line Object
		/// </summary>
		[Category("Form")]
		public ICommandLine CommandLine { get; private set; }

		/// <summary>
		/// Used during loading/parsing to track when a form has a self referential
		/// indexed section to it.
		/// </summary>
		[Category("Form")]
		public int InstanceIndex { get; internal set; }

		/// <summary>
		/// Developer Identifier of the form.
		/// </summary>
		[Category("Form")]
		public string FormId
		{
			// Text before the first comma of CmdLine, e.g. "F1,ABC" gives "F1". With no comma the
			// whole CmdLine is returned.
			get
			{
				if (CmdLine.Length == 0)
				{
					return string.Empty;
				}

				int nComma = CmdLine.IndexOf(',');
				if (-1 == nComma)
				{
					return CmdLine;
				}

				return CmdLine.Substring(0, nComma);
			}
		}

		/// <summary>
		/// This check the Icon, then returns the associated "glyph"
		/// </summary>
		[Category("Form")]
		public Image Glyph
		{
			get { return StockFormIconImageList.Instance[Header.Icon]; }
		}

		/// <summary>
		/// Numbers of page in this form.
		/// </summary>
		[Category("Form")]
		public int PageCount
		{
			get { return _pages.Count; }
		}

		/// <summary>
		/// Returns true if any field on the form has a description
		/// </summary>
		[Category("Form")]
		public bool HasFieldDescriptions
		{
			get
			{
				foreach (IField f in _Fields)
				{
					if (!string.IsNullOrEmpty(f.Description))
						return true;
				}
				return false;
			}
		}

		/// <summary>
		/// PagesCollection for this form.
		/// </summary>
		[Category("Collections")]
		public PageCollection Pages
		{
			get { return _pages; }
		}

		/// <summary>
		/// Field Collection
		/// </summary>
		[Category("Collections")]
		public FieldCollection Fields
		{
			get { return _Fields; }
		}

		/// <summary>
		/// AdditionalFormInfo Collection
		/// </summary>
		[Category("Collections")]
		public AdditionalFormInfoCollection AdditionalFormInfoList
		{
			get { return _additionalFormInfoList; }
		}

		/// <summary>
		/// All the tag paths used by the form.
		/// </summary>
		public IEnumerable<string> TagDataPaths
		{
			get { return _tagDataPaths; }
		}

		/// <summary>
		/// Form Group Information
		/// </summary>
		[Category("Collections")]
		public IEnumerable<IFormGroupInfo> FormGroupInfos
		{
			get
			{
				// Built on the first read that finds the list empty, then reused. Fields added
				// later are not reflected unless the list is still empty.
				if (_formGroupInfos.Count == 0)
				{
					foreach (Field field in _Fields)
					{
						TagNameDescriptor tagInfo = new TagNameDescriptor(field.TagName);
						IFormGroupInfo fgi = _formGroupInfos.FirstOrDefault(x => x.FormGroup == tagInfo.GroupType);
						if (fgi == null)
						{
							fgi = new FormGroupInfo { FormGroup = tagInfo.GroupType };
							_formGroupInfos.Add(fgi);
						}

						// An iteration of -1 means the tag has no iteration, so such fields leave
						// the group's range at -1.
						if (-1 != tagInfo.GroupIteration)
						{
							// -1 is the unset value from FormGroupInfo, so the first iteration
							// seen sets both bounds.
							if (-1 == fgi.MinimumIteration)
							{
								fgi.MinimumIteration = tagInfo.GroupIteration;
							}

							if (-1 == fgi.MaximumIteration)
							{
								fgi.MaximumIteration = tagInfo.GroupIteration;
							}

							if (fgi.MinimumIteration > tagInfo.GroupIteration)
							{
								fgi.MinimumIteration = tagInfo.GroupIteration;
							}

							if (fgi.MaximumIteration < tagInfo.GroupIteration)
							{
								fgi.MaximumIteration = tagInfo.GroupIteration;
							}
						}
					}
				}

				return _formGroupInfos;
			}
		}

		/// <summary>
		/// Accesses the pages in the form.  Giving it the index of the page you'd like to access
		/// </summary>
		[Category("Form")]
		public IPage this[int page]
		{
			get
			{
				// Out-of-range indexes raise FormException rather than the collection's own
				// exception, which LoadFields relies on for a bad page index.
				if (page < 0 || page >= _pages.Count)
				{
					throw new FormException("Invalid Page Index.");
				}
				return _pages[page];
			}
		}

		/// <summary>
		/// Returns a string representation of the form being the form's 
		/// Description and Name.
		/// </summary>
		/// <returns>A string with the form's Description and Name</returns>
		public override string ToString()
		{
			return string.Format("{0}: {1}", Description, Name);
		}

		/// <summary>
		/// Save file.
		/// </summary>
		/// <param name="filename">File name to save to.</param>
		public void Save(string filename)
		{
			// A failure is traced and rethrown, so the caller knows the file was not written.
			try
			{
				using (FileStream stream = new FileStream(filename, FileMode.Create, FileAccess.ReadWrite, FileShare.None))
				{
					using (BinaryWriter writer = new BinaryWriter(stream))
					{
						Save(writer);
					}
				}
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(Switches.TraceExceptions.Enabled, e);
				throw;
			}
		}

		/// <summary>
		/// Saves a form.
		/// </summary>
		/// <param name="writer"></param>
		public void Save(BinaryWriter writer)
		{
			try
			{
				// Order must match Load: header, page count, one reserved DWORD per page, pages,
				// fields, then extra sections.
				SaveFormHeader(writer);

				// Number of Pages in this form
				writer.Write(_pages.Count);

				// Reserved page info section, written as zero's here.
				for (int i = 0; i < _pages.Count; i++)
				{
					// Loop once for each page in the form
					writer.Write(m_nEmptyInt);
				}

				// The next section contains Page # (0) to Page # (n-1) data.
				for (int x = 0; x < _pages.Count; x++)
				{
					// Loop once for each page in the form
					_pages[x].Save(writer, x);
				}

				SaveFields(writer);

				SaveAdditionalFormInfo(writer);
			}
			catch (Exception e)
			{
				Trace.WriteLineIf(Switches.TraceExceptions.Enabled, e);
				throw new FormException(e, "Error saving");
			}
		}

		/// <summary>
		/// Saves the additional form information
		/// </summary>
		/// <param name="writer">Binary writer to use to write the info.</param>
		private void SaveAdditionalFormInfo(BinaryWriter writer)
		{
			// Field descriptions are written as one extra section built from the current fields,
			// after the kept sections; it is not kept, so each save writes it once.
			AdditionalFormInfo info = new FieldInfoAdditionalFormInfo().SaveDescriptions(_Fields);

			foreach (AdditionalFormInfo afi in _additionalFormInfoList)
			{
				WriteAdditionalFormInfo(writer, afi);
			}

			if (null != info)
			{
				WriteAdditionalFormInfo(writer, info);
			}

			// Add a closing Null object
			{
				// An empty Null section marks the end of the extra sections.
				AdditionalFormInfo null_afi = new AdditionalFormInfo(AdditionalFormInfoType.Null, new byte[0]);
				WriteAdditionalFormInfo(writer, null_afi);
			}
		}

		/// <summary>
		/// Helper function to write additional form info to a stream (file).
		/// </summary>
		/// <param name="writer">Binary writer</param>
		/// <param name="info">The date to write out.</param>
		private void WriteAdditionalFormInfo(BinaryWriter writer, AdditionalFormInfo info)
		{
			// The section header is 32 bytes: type, size and six reserved values.
			int reserved = 0;
			// Type and size take 8 bytes and the six reserved ints 24, giving the 32-byte header
			// that LoadAdditionalFormInfo reads.
			writer.Write((UInt32)info.Type);
			writer.Write(info.Size);
			writer.Write(reserved);
			writer.Write(reserved);
			writer.Write(reserved);
			writer.Write(reserved);
			writer.Write(reserved);
			writer.Write(reserved);
			writer.Write(info.Data);
		}

		/// <summary>
		/// Load a form from given file with source path.
		/// </summary>
		/// <param name="filename">filename of source.</param>
		/// <param name="commandLine">command line specified by user at the start of the form.</param>
		public void Load(string filename, string commandLine)
		{
			try
			{
                using (FileStream stream = new FileStream(SecurityUtilities.SanitizeFileOrDirectoryName(filename), FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					Load(stream, commandLine);
				}
			}
			catch (FormException)
			{
				// Rethrown as is so an inner FormException is not wrapped a second time.
				throw;
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(Switches.TraceExceptions.Enabled, ex);
				throw new FormException(ex, string.Format("Error loading form with command line: '{0}'", commandLine));
			}
		}

		/// <summary>
		/// Load a form from a given stream.
		/// </summary>
		/// <param name="stream">Stream</param>
		/// <param name="commandLine">Command Line Text</param>
		public void Load(FileStream stream, string commandLine)
		{
			try
			{
				LoadFormHeader(stream);
				// The command line parsed here is the one stored in the file, not the commandLine
				// argument.
				if (!string.IsNullOrEmpty(ActualCommandLine))
				{
					CommandLine.Parse(ActualCommandLine);
				}

				int pageInfoCount = 0;
				stream.Read(m_DWordBuffer, 0, 4);
				pageInfoCount = BitConverter.ToInt32(m_DWordBuffer, 0);
				// Each page has a 4-byte reserved slot, so a count of 10 needs at least 40 bytes
				// left. This rejects negative or oversized counts before anything is allocated.
				if (pageInfoCount < 0 || (long)pageInfoCount * 4 > stream.Length - stream.Position)
				{
					throw new FormException("Invalid page count.");
				}

				// The reserved page info values are read only to skip them.
				for (int r = 0; r < pageInfoCount; r++)
				{
					stream.Read(m_DWordBuffer, 0, 4);
				}

				// Read in the pages
				_pages.Clear();
				// Pages must exist before LoadFields, which attaches each field to its page,
				// section and subsection.
				for (int k = 0; k < pageInfoCount; k++)
				{
					Page page = new Page(this, k, "NewPage");
					_pages.Add(page);
					page.Load(stream);
				}

				LoadFields(stream, commandLine);

				LoadAdditionalFormInfo(stream);
			}
			catch (FormException)
			{
				throw;
			}
			catch (Exception ex)
			{
				Trace.WriteLineIf(Switches.TraceExceptions.Enabled, ex);
				throw new FormException(ex, string.Format("Error loading form with command line: '{0}'", commandLine));
			}
		}

		/// <summary>
		/// Loads the additional form information
		/// </summary>
		/// <param name="stream">Memory stream with data to read.</param>
		private void LoadAdditionalFormInfo(Stream stream)
		{
			// Sections are read until the end of the stream; a Null section is skipped rather than
			// ending the loop.
			while (stream.Position < stream.Length)
			{
				byte[] data = new byte[32];
				stream.Read(data, 0, data.Length);

				AdditionalFormInfoType type = (AdditionalFormInfoType)BitConverter.ToUInt32(data, 0);
				// The size sits at offset 4 of the 32-byte section header, after the 4-byte type.
				UInt64 section_size = BitConverter.ToUInt32(data, 4);

				byte[] raw_data = null;
				// A size larger than the bytes left is rejected before the buffer is allocated.
				if (section_size > (UInt64)Math.Max(0L, stream.Length - stream.Position))
				{
					throw new FormException("Invalid additional form info section size.");
				}

				// With a size of zero, raw_data stays null and is stored that way.
				if (section_size > 0)
				{
					raw_data = new byte[section_size];
					stream.Read(raw_data, 0, raw_data.Length);
				}

				if (AdditionalFormInfoType.Null != type)
				{
					if (AdditionalFormInfoType.FieldInfoList == type)
					{
						// Descriptions go back onto the fields and are not kept in the list, so
						// they are not written twice on save.
						new FieldInfoAdditionalFormInfo().LoadDescriptions(_Fields, raw_data);
					}
					else
					{
						_additionalFormInfoList.Add(new AdditionalFormInfo(type, raw_data));
					}
				}
			}
		}

		/// <summary>
		/// Adds a pre-loaded page to the form.
		/// </summary>
		/// <param name="page">Added page.</param>
		public void AddPage(Page page)
		{
			_pages.Add(page);
		}

		/// <summary>
		/// Given a mouse click on a visible form and the page number, get the associated object.
		/// </summary>
		/// <param name="nPage">The page</param>
		/// <param name="ptLocation">The location to start looking.</param>
		/// <returns>A visual object if found, null if not.</returns>
		[Obsolete("Evaluate before removing attribute", true)]
		public FormVisualObject GetContainerByPoint(int nPage, Point ptLocation)
		{
			if (nPage < 0 || nPage >= _pages.Count)
			{
				// Should not happen
				return null;
			}

			if (_pages[nPage] == null)
			{
				return null;
			}

			return ((Page)_pages[nPage]).GetContainerByPoint(ptLocation);
		}

		/// <summary>
		/// Get all fields being used on a given page.
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		public IField[] GetFieldsForPage(int page)
		{
			ArrayList alFields = new ArrayList();

			foreach (Field field in _Fields)
			{
				if (page == field.PageIndex)
				{
					alFields.Add(field);
				}
			}

			Field[] pRet = new Field[alFields.Count];
			alFields.CopyTo(pRet);
			return pRet;
		}

		public string[] GetFieldNamesForPage(int page)
		{
			ArrayList fieldNames = new ArrayList();

			foreach (Field f in _Fields)
			{
				if (page == f.PageIndex)
				{
					fieldNames.Add(f.TagName);
				}
			}

			string[] fieldNamesArray = new string[fieldNames.Count];
			fieldNames.CopyTo(fieldNamesArray);
			return fieldNamesArray;
		}

		public IEnumerable<IField> GetFieldsForFormGroup(FormGroup group)
		{
			return GetFieldsForFormGroup(group, -1);
		}

		/// <summary>
		/// Iteration -1 selects only fields whose tags carry no iteration.
		/// </summary>
		public IEnumerable<IField> GetFieldsForFormGroup(FormGroup group, int iteration)
		{
			return
				_Fields
					.Where(f => new TagNameDescriptor(f.TagName).GroupType == group)
					.Where(f => new TagNameDescriptor(f.TagName).GroupIteration == iteration)
					.ToArray();
		}

		/// <summary>
		/// Loads the formheader and sets stuff.
		/// </summary>
		/// <param name="stream"></param>
		private void LoadFormHeader(Stream stream)
		{
			// We don't care about the return code here because we have to load the
			// header anyway.
			IFormPeekInfo peekInfo = FormPeekInfoFactory.Load(stream, false);
			// The peek info reads the fixed header and the five strings that SaveFormHeader
			// writes.
			Header = (FormHeader)peekInfo.FormHeader;
			_name = peekInfo.Name;
			Description = peekInfo.Description;
			CmdLine = peekInfo.CommandLine;
			Keywords = peekInfo.Keywords;
			CommonRoot = peekInfo.CommonRoot;
			ActualCommandLine = peekInfo.ActualCommandLine;
		}

		/// <summary>
		/// This saves the form header to the type of IO object given.
		/// </summary>
		/// <param name="writer">The stream writer used to save out form to a disk file</param>
		private void SaveFormHeader(BinaryWriter writer)
		{
			// The header text is written, then its first byte is written again as 0x1A to mark the
			// end of the text.
			byte[] tempText = new byte[FormHeader.FormHeaderText.Length];
			m_Encoding.GetBytes(FormHeader.FormHeaderText, 0, FormHeader.FormHeaderText.Length, tempText, 0);

			// This is the header (ASCII) text describing the file
			writer.Write(tempText);

			// End of Form File Marker
			tempText[0] = 0x1A;
			writer.Write(tempText, 0, 1);

			// Write the Header
			Header.Save(writer);

			// String order must match what the peek reader expects: name, description, command
			// line, keywords, common root.
			WriteString(_name, writer);
			WriteString(Description, writer);
			WriteString(CmdLine, writer);
			WriteString(Keywords, writer);
			WriteString(CommonRoot, writer);
		}

		/// <summary>
		/// This loads in the Fields and sets them up.
		/// </summary>
		/// <param name="stream">Stream containing the file.</param>
		/// <param name="sCmdLine">Command Line Text</param>
		private void LoadFields(FileStream stream, string sCmdLine)
		{
			int pathCount = 0;
			int fieldCount = 0;

			_tagDataPaths.Clear();
			_Fields.Clear();

			// The path count is a single unsigned byte, so at most 255 paths can be stored;
			// SaveFields writes it as a byte too.
			pathCount = (byte)ReadByte(stream);
			for (int i = 0; i < pathCount; i++)
			{
				string str = ReadString(stream);
				_tagDataPaths.Add(str);
			}

			fieldCount = ReadInt32(stream);
			for (int i = 0; i < fieldCount; i++)
			{
				int nIndex = 0;
				Field field = new Field();
				field.Read(stream, out nIndex);
				// An index of -1 means the stored name is already the full tag; otherwise the path
				// and name are joined with a backslash.
				if (-1 != nIndex)
				{
					if (nIndex < 0 || nIndex >= _tagDataPaths.Count)
					{
						throw new FormException("Invalid data path index.");
					}
					field.TagName = ProcessReplaceable(_tagDataPaths[nIndex] + "\\" + field.TagName, sCmdLine);
				}

				field.ParentForm = this;

				_Fields.Add(field);
				// The indexer throws FormException for a page index outside the loaded pages.
				this[field.PageIndex][field.SectionIndex][field.SubSectionIndex].Fields.Add(field);
			}
		}

		/// <summary>
		/// Saves the fields out.
		/// </summary>
		/// <param name="writer">Stream writer to write to.</param>
		private void SaveFields(BinaryWriter writer)
		{
			ArrayList alFieldPointers = new ArrayList();
			ArrayList alTagPaths = new ArrayList();

			// Collect all field pointers from all pages/entities.
			foreach (Page pPage in _pages)
			{
				// Fields are written in page order as collected here, not in the order of _Fields.
				pPage.BuildFieldsArray(ref alFieldPointers);
			}

			// Build List of Data Paths for these Fields.
			int indexOfOccuranceBackslash = -1;
			string tempPath = string.Empty;
			string tempTagPath = string.Empty;
			for (int f = 0; f < alFieldPointers.Count; f++)
			{
				tempTagPath = ((Field)alFieldPointers[f]).TagName;
				// The path is everything before the last backslash, e.g. "A\B\C" gives "A\B".
				// Paths are kept in order of first appearance.
				indexOfOccuranceBackslash = tempTagPath.LastIndexOf("\\");

				if (-1 != indexOfOccuranceBackslash)
				{
					tempPath = tempTagPath.Substring(0, indexOfOccuranceBackslash);

					if (!alTagPaths.Contains(tempPath))
					{
						alTagPaths.Add(tempPath);
					}
				}
			}

			// Write the Data Paths
			if (alTagPaths.Count > Byte.MaxValue)
			{
				throw new FormException("Too many data paths.");
			}
			writer.Write((byte)alTagPaths.Count);
			for (int t = 0; t < alTagPaths.Count; t++)
			{
				WriteString((string)alTagPaths[t], writer);
			}

			// Write a DWORD representing the numbers of fields to write out from a page
			writer.Write(alFieldPointers.Count);

			// Write out the Fields
			for (int i = 0; i < alFieldPointers.Count; i++)
			{
				Field field = (Field)alFieldPointers[i];
				string tagName = field.TagName;
				int pathIndex = GetPathIndex(alTagPaths, tagName, ref tagName);
				field.Write(writer, tagName, pathIndex);
			}
		}

		/// <summary>
		/// Gets the index from the paths list object.
		/// </summary>
		/// <param name="tagPath">Path to get the index from.</param>
		/// <param name="tagNameOut">Name from the given path string.</param>
		/// <param name="paths">The list of Paths that we are using.</param>
		/// <returns>The index in the path list of the given path, or -1 if not found.</returns>
		private int GetPathIndex(ArrayList paths, string tagPath, ref string tagNameOut)
		{
			// With no backslash, -1 is returned and tagNameOut is left as passed in. Otherwise,
			// e.g. "A\B\C" sets tagNameOut to "C" and looks up "A\B".
			int lastSlash = tagPath.LastIndexOf("\\");
			if (-1 == lastSlash)
			{
				return -1;
			}

			string sPath = tagPath.Substring(0, lastSlash);
			tagNameOut = tagPath.Substring(lastSlash + 1);
			return paths.IndexOf(sPath);
		}

		/// <summary>
		/// A private method used to replace special replaceable parameters in the form
		/// tag names.
		/// </summary>
		/// <param name="sTagName">Tag name for the field.</param>
		/// <param name="sCmdLine">Command Line Text</param>
		/// <returns>sTagName with all replaceables replaced with correct values.</returns>
		private string ProcessReplaceable(string sTagName, string sCmdLine)
		{
			if (-1 == sTagName.IndexOf('@'))
			{
				return sTagName;
			}

			return sTagName;
		}
	}
}
