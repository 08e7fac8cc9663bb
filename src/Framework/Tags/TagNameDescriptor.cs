using System;
using System.Text.RegularExpressions;

namespace NORLETEC.Framework.Tags
{
	/// <summary>
	/// Splits a tag path as callers give it (\DATA\FORM\GROUP\TAG.n, FORM\GROUP\TAG.n,
	/// \FORM\GROUP\TAG.n, FORM\TAG.n, FORM\UAD\GROUP\TAG.n, \ORDER\GROUP\TAG.n) into its parts and
	/// builds the paths the report file stores it under. Any other path (a bare name, or one under
	/// a root storage that holds no form data, such as \ANALYSIS) is non-conforming and is used as
	/// it is.
	/// </summary>
	public class TagNameDescriptor : ITagNameDescriptor
	{
		private const string DataRoot = "DATA";
		private const string OrderForm = "ORDER";
		private const string UadFolder = "UAD";
		private const string AddendumRoot = "ADDENDUM";

		/// <summary>
		/// The root storages that hold no form data; an absolute path under one of them is used as
		/// it is. Any other absolute path starts with its form: \FORM\GROUP\TAG.n.
		/// </summary>
		private static readonly string[] _otherRoots =
		{
			"ANALYSIS", "CHECKLIST", "RESPONSE", "CONFIGURATION", "IMAGES", "DRAWINGS", "SECURITY",
			"ATTACHMENTS", "PICKLIST", "TRACKING", AddendumRoot, "Root Entry"
		};

		/// <summary>
		/// The group of a path segment and its number, -1 when it has none.
		/// </summary>
		public class GroupIdentifyContext
		{
			public FormGroup Group { get; set; }
			public int GroupIteration { get; set; }
		}

		/// <summary>
		/// Group names tried in order; the "num" capture is the group's iteration.
		/// </summary>
		private static readonly Tuple<Regex, FormGroup>[] _groupPatterns = new[]
		{
			Tuple.Create(new Regex(@"^SUBJECT$", RegexOptions.IgnoreCase), FormGroup.Subject),
			Tuple.Create(new Regex(@"^SUBJECT_(?<num>\d+)$", RegexOptions.IgnoreCase), FormGroup.SubjectReplicated),
			Tuple.Create(new Regex(@"^(COMP_SALES|SALES_COMP)_(?<num>\d+)$", RegexOptions.IgnoreCase), FormGroup.ComparableSales),
			Tuple.Create(new Regex(@"^COMP_RENT(AL)?_(?<num>\d+)$", RegexOptions.IgnoreCase), FormGroup.ComparableRental),
			Tuple.Create(new Regex(@"^COMP_LAND_(?<num>\d+)$", RegexOptions.IgnoreCase), FormGroup.ComparableLand),
			Tuple.Create(new Regex(@"^COMP_LIST(ING)?_(?<num>\d+)$", RegexOptions.IgnoreCase), FormGroup.ComparableListing),
			Tuple.Create(new Regex(@"^OPTIONS$", RegexOptions.IgnoreCase), FormGroup.Options),
			Tuple.Create(new Regex(@"^ADDENDUM$", RegexOptions.IgnoreCase), FormGroup.Addendum),
			Tuple.Create(new Regex(@"^ORDER$", RegexOptions.IgnoreCase), FormGroup.Order),
			Tuple.Create(new Regex(@"^ROOM(_(?<num>\d+))?$", RegexOptions.IgnoreCase), FormGroup.Room),
			Tuple.Create(new Regex(@"^PAGE_(?<num>\d+)$", RegexOptions.IgnoreCase), FormGroup.PageReplicated),
			Tuple.Create(new Regex(@"^COMPANYINFO$", RegexOptions.IgnoreCase), FormGroup.CompanyInfo),
			Tuple.Create(new Regex(@"%"), FormGroup.CommandLineReplaceable),
		};

		private string _groupName = string.Empty;

		/// <summary>
		/// The path as given when it names no form tag; null otherwise.
		/// </summary>
		private string _nonConformingPath;

		public TagNameDescriptor()
		{
			FormName = string.Empty;
			TagName = string.Empty;
			GroupType = FormGroup.None;
			GroupIteration = -1;
		}

		public TagNameDescriptor(string tagPath)
			: this()
		{
			if (string.IsNullOrEmpty(tagPath))
			{
				throw new TagNameDescriptorException("Invalid tag path '{0}'.", tagPath);
			}

			bool absolute = tagPath.StartsWith("\\");
			string[] parts = tagPath.Split(new[] { '\\' }, StringSplitOptions.RemoveEmptyEntries);
			int start = 0;

			if (parts.Length > 0 && 0 == string.Compare(parts[0], DataRoot, StringComparison.OrdinalIgnoreCase))
			{
				start = 1;
			}
			else if (absolute && (0 == parts.Length || Array.Exists(_otherRoots, r => 0 == string.Compare(r, parts[0], StringComparison.OrdinalIgnoreCase))))
			{
				start = -1;
			}

			if (start < 0 || parts.Length - start < 2)
			{
				_nonConformingPath = tagPath;
				TagName = parts.Length > 0 ? parts[parts.Length - 1] : string.Empty;
				return;
			}

			FormName = parts[start];
			TagName = parts[parts.Length - 1];

			int groupStart = start + 1;
			if (groupStart < parts.Length - 1 && 0 == string.Compare(parts[groupStart], UadFolder, StringComparison.OrdinalIgnoreCase))
			{
				IsUAD = true;
				groupStart++;
			}

			GroupName = string.Join("\\", parts, groupStart, parts.Length - 1 - groupStart);

			if (IsOrderForm)
			{
				GroupType = FormGroup.Order;
			}
		}

		public string FormName { get; set; }

		public int FormIteration { get; set; }

		/// <summary>
		/// Setting the name sets the group type and iteration that the name gives.
		/// </summary>
		public string GroupName
		{
			get { return _groupName; }
			set
			{
				_groupName = value ?? string.Empty;
				GroupIdentifyContext ctx = IdentifyGroup(_groupName);
				GroupType = ctx.Group;
				// A group name that carries no number gives the tag no iteration.
				GroupIteration = FormGroup.Subject == ctx.Group ? -1 : ctx.GroupIteration;
			}
		}

		public FormGroup GroupType { get; set; }

		public int GroupIteration { get; set; }

		public string TagName { get; set; }

		public bool IsUAD { get; set; }

		public bool IsNonConformingTag
		{
			get { return null != _nonConformingPath; }
		}

		public string TagDataPath
		{
			get { return IsNonConformingTag ? _nonConformingPath : BuildRelativePath(); }
		}

		public string FullTagDataPath
		{
			get
			{
				if (IsNonConformingTag)
				{
					return _nonConformingPath;
				}

				// The order form has its own root storage.
				return IsOrderForm ? "\\" + BuildRelativePath() : "\\" + DataRoot + "\\" + BuildRelativePath();
			}
		}

		public string FullTagAddenumPath
		{
			get { return IsNonConformingTag ? string.Empty : "\\" + AddendumRoot + "\\" + BuildRelativePath(); }
		}

		/// <summary>
		/// True for a full path under \DATA.
		/// </summary>
		public static bool IsDataTag(string tagPath)
		{
			return null != tagPath && tagPath.StartsWith("\\" + DataRoot + "\\", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True for a full path under \ORDER.
		/// </summary>
		public static bool IsOrderTag(string tagPath)
		{
			return null != tagPath && tagPath.StartsWith("\\" + OrderForm + "\\", StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// True for the groups whose names carry a number (COMP_SALES_3, PAGE_2...).
		/// </summary>
		public static bool FormGroupTypeSupportsIteration(FormGroup group)
		{
			switch (group)
			{
				case FormGroup.SubjectReplicated:
				case FormGroup.ComparableSales:
				case FormGroup.ComparableRental:
				case FormGroup.ComparableLand:
				case FormGroup.ComparableListing:
				case FormGroup.Room:
				case FormGroup.PageReplicated:
				case FormGroup.ImageReplicated:
				case FormGroup.ComparableListingPath:
				case FormGroup.ComparableSalesPath:
				case FormGroup.ComparableSalesSF:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Identifies a group segment: COMP_SALES_3 gives ComparableSales and 3, SUBJECT gives
		/// Subject and 1 (the plain subject is the first), OPTIONS gives Options and -1, an empty
		/// name None, any other name Other.
		/// </summary>
		public static GroupIdentifyContext IdentifyGroup(string groupSegment)
		{
			GroupIdentifyContext ctx = new GroupIdentifyContext { Group = FormGroup.None, GroupIteration = -1 };

			if (string.IsNullOrEmpty(groupSegment))
			{
				return ctx;
			}

			ctx.Group = FormGroup.Other;
			foreach (Tuple<Regex, FormGroup> pattern in _groupPatterns)
			{
				Match m = pattern.Item1.Match(groupSegment);
				if (m.Success)
				{
					ctx.Group = pattern.Item2;
					int iteration;
					if (m.Groups["num"].Success && int.TryParse(m.Groups["num"].Value, out iteration))
					{
						ctx.GroupIteration = iteration;
					}
					else if (FormGroup.Subject == ctx.Group)
					{
						ctx.GroupIteration = 1;
					}
					break;
				}
			}

			return ctx;
		}

		private bool IsOrderForm
		{
			get { return 0 == string.Compare(FormName, OrderForm, StringComparison.OrdinalIgnoreCase); }
		}

		private string BuildRelativePath()
		{
			string path = FormName;
			if (IsUAD)
			{
				path += "\\" + UadFolder;
			}
			if (!string.IsNullOrEmpty(GroupName))
			{
				path += "\\" + GroupName;
			}
			return path + "\\" + TagName;
		}
	}
}
