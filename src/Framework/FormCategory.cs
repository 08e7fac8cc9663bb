/*
 * Supplies a category string and helpers for the FormGroup enumeration. FormCategory only builds
 * the TagInfo string through its private constructor and exposes it as a static field.
 * FormGroupExtensions sorts groups into comparable and subject families and turns each group into
 * a label for display.
 */
namespace NORLETEC.Framework
{
	internal class FormCategory
	{
		/// <summary>
		/// Built once during type initialization; the FormCategory instance is dropped and only its
		/// string is kept.
		/// </summary>
		public static string TagInfo = new FormCategory("Tag-Info").Category;

		private string Category
		{
			get;
			set;
		}

		private FormCategory(string formCategory)
		{
			Category = formCategory;
		}
	}

	static class FormGroupExtensions
	{
		public static bool IsAnyComparable(this FormGroup group)
		{
			return FormGroup.ComparableSales == group ||
				FormGroup.ComparableRental == group ||
				FormGroup.ComparableLand == group ||
				FormGroup.ComparableListing == group;
		}

		public static bool IsAnySubject(this FormGroup group)
		{
			return FormGroup.Subject == group ||
				FormGroup.SubjectReplicated == group;
		}

		public static string DisplayName(this FormGroup group)
		{
			switch (group)
			{
				case FormGroup.Invalid: return "Invalid";
				case FormGroup.Subject: return "Subject";
				case FormGroup.ComparableSales: return "Comparable Sales";
				case FormGroup.ComparableRental: return "Comparable Rental";
				case FormGroup.ComparableLand: return "Comparable Land";
				case FormGroup.ComparableListing: return "Comparable Listing";
				case FormGroup.Options: return "Options";
				case FormGroup.Addendum: return "Addendum";
				case FormGroup.Order: return "Order";
				case FormGroup.Room: return "Room";
				case FormGroup.Other: return "Other";
				case FormGroup.SubjectReplicated: return "Replicated Subject";
				case FormGroup.ImageReplicated: return "Image Replicated";
				case FormGroup.CompanyInfo: return "Company Info";
				case FormGroup.None: return "None";
				// Unrecognized and any value not listed here share one label, so the label alone
				// cannot tell them apart.
				case FormGroup.Unrecognized: return "Unknown form location";
				default: return "Unknown form location";
			}
		}
	}
}
