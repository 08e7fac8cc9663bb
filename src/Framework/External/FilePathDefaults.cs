using System;
using System.IO;

namespace NORLETEC.Framework.External
{
	/// <summary>
	/// The default folders of the installation.
	/// </summary>
	internal static class FilePathDefaults
	{
		/// <summary>
		/// The local forms folder, under the common application data folder.
		/// </summary>
		public static string CommonAppDataGenericForms
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"NORLETEC\Generic Forms"); }
		}

		/// <summary>
		/// The 32-bit program files folder.
		/// </summary>
		public static string ProgramFilesX86
		{
			get { return Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86); }
		}

		/// <summary>
		/// The common eServices folder, under the common application data folder.
		/// </summary>
		public static string CommonACIeServices
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"NORLETEC\eServices"); }
		}
	}
}
