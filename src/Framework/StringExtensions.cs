using System;

namespace NORLETEC.Framework
{
	internal static class StringExtensions
	{
		/// <summary>
		/// The last part of a tag path without its .n: \DATA\FORM\SUBJECT\CITY.1 gives CITY.
		/// </summary>
		public static string GetTagName(this string tagPath)
		{
			string name = tagPath.Substring(tagPath.LastIndexOf('\\') + 1);
			int dot = name.LastIndexOf('.');
			return -1 == dot ? name : name.Substring(0, dot);
		}

		/// <summary>
		/// Ordinal comparison that ignores case.
		/// </summary>
		public static bool IsEqualTo(this string value, string other)
		{
			return string.Equals(value, other, StringComparison.OrdinalIgnoreCase);
		}
	}
}
