/*
 * Turns strings into Base64 Rijndael ciphertext for storage in the registry and back again, going
 * through UTF-8 bytes. Each instance builds its encryptor and decryptor once and reuses them for
 * every call.
 */
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace NORLETEC.CommServices
{
	[System.Runtime.InteropServices.ComVisible(false)]
	internal class RegistryEncryption
	{
		private static byte[] _key = new byte[32];
		private static byte[] _vector = new byte[16];

		private ICryptoTransform _encryptor;
		private ICryptoTransform _decryptor;
		private UTF8Encoding _encoder;

		public RegistryEncryption()
		{
			RijndaelManaged rm = new RijndaelManaged();
			_encryptor = rm.CreateEncryptor(_key, _vector);
			_decryptor = rm.CreateDecryptor(_key, _vector);
			_encoder = new UTF8Encoding();
		}

		public string Encrypt(string unencrypted)
		{
			return System.Convert.ToBase64String(Encrypt(_encoder.GetBytes(unencrypted)));
		}

		public string Decrypt(string encrypted)
		{
			// Expects text produced by Encrypt. Input that is not valid Base64 throws a
			// FormatException before any decryption happens.
			return _encoder.GetString(Decrypt(System.Convert.FromBase64String(encrypted)));
		}

		/// <summary>
		/// The final padded block is written only when the CryptoStream is disposed, so ToArray has
		/// to run after the using block.
		/// </summary>
		public byte[] Encrypt(byte[] buffer)
		{
			MemoryStream msEncrypt = new MemoryStream();
			using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, _encryptor, CryptoStreamMode.Write))
			{
				csEncrypt.Write(buffer, 0, buffer.Length);
			}
			return msEncrypt.ToArray();
		}

		public byte[] Decrypt(byte[] buffer)
		{
			MemoryStream msDecrypt = new MemoryStream();
			using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, _decryptor, CryptoStreamMode.Write))
			{
				csDecrypt.Write(buffer, 0, buffer.Length);
			}
			return msDecrypt.ToArray();
		}
	}
}
