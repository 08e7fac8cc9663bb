/*
 * Base for vendor-specific settings stored as values under one registry key, whose path comes from
 * BaseRegistryKeyTempl and VendorName, in either HKCU or HKLM. Values can optionally pass through
 * RegistryEncryption. Read, write and delete all catch every exception, record it in
 * ExceptionMessage, log it as Fatal and return an empty string or false instead of throwing. The
 * class also derives installation and eServices folder paths.
 */
using System;
using System.IO;
using NORLETEC.Framework.External;
using Microsoft.Win32;

namespace NORLETEC.CommServices
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal abstract class RegistryOptions : IRegistryOptions
	{
		public abstract string VendorName { get; }

		public abstract void OnRegister();
		public abstract void OnUnRegister();

		/// <summary>
		/// Subclasses may override the template, but it must keep {0}. Example: VendorName
		/// "Vendor1" gives SOFTWARE\NORLETEC\Common\eServices\Vendor1.
		/// </summary>
		public virtual string BaseRegistryKeyTempl
		{
			get { return @"SOFTWARE\NORLETEC\Common\eServices\{0}"; }
		}
		public string BaseRegistryKey
		{
			get { return string.Format(BaseRegistryKeyTempl, VendorName); }
		}

		public RegistryEncryption Encryption { get; set; }
		public ILogger Logger { get; set; }
		/// <summary>
		/// Holds the text of the latest failure. It is never cleared on success.
		/// </summary>
		public string ExceptionMessage { get; set; }

		/// <summary>
		/// Logger must not be null, since every catch block below calls it.
		/// </summary>
		public RegistryOptions(ILogger logger)
		{
			Logger = logger;
			Encryption = new RegistryEncryption();
		}

		public string BaseFolder
		{
			get
			{
				// Registry.GetValue returns null when the key or value is absent, and
				// Convert.ToString turns that into an empty string, which triggers the default
				// path. The value is read again on every access.
				string folder = Convert.ToString(Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\NORLETEC\NORLETEC Collection For Windows 32", "System", null));
				if (string.IsNullOrEmpty(folder))
				{
					return Path.Combine(FilePathDefaults.ProgramFilesX86, "NORLETEC32");
				}
				return folder;
			}
		}
		public string RulesFolder
		{
			get
			{
				return Path.Combine(BaseFolder, @"Rules");
			}
		}

		public string BaseeServicesPath
		{
			get
			{
				return FilePathDefaults.CommonACIeServices;
			}
		}

		public string TranslatorsPath
		{
			get
			{
				return Path.Combine(BaseeServicesPath, @"Translators");
			}
		}

		/// <summary>
		/// Reads a value from the registry
		/// </summary>
		/// <param name="keyName">Name of the value to retrieve</param>
		/// <returns>Value of the registry key</returns>
		protected string ReadCurrentUser(string keyName, bool decrypt)
		{
			return Read(Registry.CurrentUser, keyName, decrypt);
		}

		protected string ReadLocalMachine(string keyName, bool decrypt)
		{
			return Read(Registry.LocalMachine, keyName, decrypt);
		}

		private string Read(RegistryKey baseRegistryKey, string keyName)
		{
			return Read(baseRegistryKey, keyName, false);
		}

		/// <summary>
		/// Returns empty when the key is absent or any step fails, including decryption of a value
		/// that is not valid Base64. A missing value becomes an empty string through
		/// Convert.ToString.
		/// </summary>
		private string Read(RegistryKey baseRegistryKey, string keyName, bool decrypt)
		{
			string value = string.Empty;

			try
			{
				using (RegistryKey rk = baseRegistryKey.OpenSubKey(BaseRegistryKey))
				{
					if (rk != null)
					{
						value = Convert.ToString(rk.GetValue(keyName));
						if (decrypt)
						{
							value = Encryption.Decrypt(value);
						}
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionMessage = string.Format("An unknown exception occurred: {0}", ex);
				Logger.Fatal("An exception occurred while reading from the registry", ex);
				value = string.Empty;
			}
			return value;
		}

		protected bool WriteCurrentUser(string keyName, object value, bool encrypt)
		{
			return Write(Registry.CurrentUser, keyName, value, encrypt);
		}

		protected bool WriteLocalMachine(string keyName, object value, bool encrypt)
		{
			return Write(Registry.LocalMachine, keyName, value, encrypt);
		}

		private bool Write(RegistryKey baseRegistryKey, string keyName, object value)
		{
			return Write(baseRegistryKey, keyName, value, false);
		}

		private bool Write(RegistryKey baseRegistryKey, string keyName, object value, bool encrypt)
		{
			bool result = false;

			try
			{
				// CreateSubKey creates the key path if it does not exist, so writes never fail for
				// a missing key.
				using (RegistryKey rk = baseRegistryKey.CreateSubKey(BaseRegistryKey))
				{
					if (rk != null)
					{
						if (encrypt)
						{
							// Encryption forces the value to a string, so an encrypted value is
							// always stored as Base64 text whatever its original type.
							value = Encryption.Encrypt(Convert.ToString(value));
						}
						rk.SetValue(keyName, value);
						result = true;
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionMessage = ex.ToString();
				Logger.Fatal("An exception occurred while writing to the registry", ex);

				result = false;
			}
			return result;
		}

		/// <summary>
		/// Removes a registry value
		/// </summary>
		/// <param name="keyName">Name of the value to remove</param>
		protected bool DeleteCurrentUser(string keyName)
		{
			return DeleteKey(Registry.CurrentUser, keyName);
		}

		protected bool DeleteLocalMachine(string keyName)
		{
			return DeleteKey(Registry.LocalMachine, keyName);
		}

		/// <summary>
		/// Starts as success, so a null key handle still reports true. Deleting a value that does
		/// not exist throws and is reported as false.
		/// </summary>
		private bool DeleteKey(RegistryKey baseRegistryKey, string keyName)
		{
			bool wasSuccessful = true;

			try
			{
				using (RegistryKey rk = baseRegistryKey.CreateSubKey(BaseRegistryKey))
				{
					if (rk != null)
					{
						rk.DeleteValue(keyName);
					}
				}
			}
			catch (Exception ex)
			{
				ExceptionMessage = ex.ToString();
				Logger.Fatal("An exception occurred while deleting a key from the registry", ex);

				wasSuccessful = false;
			}
			return wasSuccessful;
		}
	}
}
