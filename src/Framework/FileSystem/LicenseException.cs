/*
 * Exception whose message names the executing assembly as unlicensed and whose HResult carries the
 * library-not-licensed code.
 */
using System.Reflection;

namespace NORLETEC.Framework.FileSystem
{
	/// <summary>
	/// Summary description for LicenseException.
	/// </summary>
	internal class LicenseException : NORLETECFrameworkException
	{
		public LicenseException()
			: base("\"{0}\" is not licensed!", Assembly.GetExecutingAssembly().FullName)
		{
			this.HResult = (int)HResults.E_LibraryNotLicensed;
		}
	}
}
