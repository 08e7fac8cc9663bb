using System;
using System.Windows;
using System.IO;
using System.ComponentModel;
using NORLETEC.Framework.WinAPI;
using System.Reflection;
using System.Runtime.InteropServices;

namespace NORLETEC.Framework {
	/// <summary>
	/// Temp class to install the NORLETEC specific fonts we need for the barcode fonts.
	/// </summary>
	internal class NorletecFontInstaller {

		/// <summary>
		/// Overloads the outcome to indicate if the specified font was already
		/// installed or had to be installed.
		/// </summary>
		public enum Result { AlreadyInstalled, SuccessfullyInstalled, ApiError }


		/// <summary>
		/// Resource names must match the embedded resource paths exactly; the prefix is stripped
		/// later to form the file name in the Fonts folder.
		/// </summary>
		readonly string[] ResourceNames = 
		{ "NORLETEC.Framework.Resources.NORLETECSans-Bold.ttf",
		  "NORLETEC.Framework.Resources.NORLETECSansNarrow-Regular.ttf" };
	
		/// <summary>
		/// Try to install the fonts.
		/// </summary>
		/// <exception cref="Win32Exception">
		/// Thrown if the native call fails. (Something we should report to NORLETEC in this case.)
		/// </exception>
		/// <returns>Outcome of installing the fonts.</returns>
		public Result VerifyNorletecFonts() {
			try {
				var result = Result.AlreadyInstalled;

				var asm = Assembly.GetAssembly(typeof(NorletecFontInstaller));
				foreach (var resource in ResourceNames) {

					
					using (var fontStream = 
						asm.GetManifestResourceStream(resource)) {
						var contents = new byte [fontStream.Length];
						fontStream.Read(contents, 0, contents.Length);

						// The Fonts folder is taken as the parent of the system folder plus
						// "Fonts".
						var fontsDir = Path.Combine(
							Directory.GetParent(Environment.GetFolderPath(
								Environment.SpecialFolder.System)).FullName,
								"Fonts");

						var destFile = Path.Combine(fontsDir, resource)
							.Replace("NORLETEC.Framework.Resources.", string.Empty);
						// Overwrites any existing file of the same name, so writing needs rights
						// to the Fonts folder. A font file the system holds open cannot be
						// overwritten; the file already there is added instead.
						try {
							File.WriteAllBytes(destFile, contents);
						} catch (IOException) when (File.Exists(destFile)) {
						}

		                var fontsAdded = Gdi32.AddFontResource(destFile);

						// The last error is read only when AddFontResource added no font, so a
						// stale error code after a success does not abort the loop.
						var lastError = Marshal.GetLastWin32Error();
						if (fontsAdded == 0 && lastError != 0) {
							//hopefully this never happens and we have to submit a bug report!
							throw new Win32Exception(lastError);
						}

						// Only the last font decides the result; an earlier font's outcome is
						// overwritten.
						result = (fontsAdded == 0) ? 
							Result.AlreadyInstalled : 
							Result.SuccessfullyInstalled;
					
					} //using parameter stream, disposes it.

				} //for each font, install into windows.

				return result;
			} catch (Exception) {
				// Rethrows unchanged, so callers see the original exception and stack.
				throw;
			}
		} //VerifyNorletecFonts
	} //class
}
