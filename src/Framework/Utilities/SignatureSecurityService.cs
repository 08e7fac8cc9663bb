using System;
using System.Security.Cryptography;
using System.Text;

using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Hashes and verifies signature passwords as SHA-256 over the UTF-8 bytes of the text with the
    /// salt appended, written as Base64.
    /// </summary>
    internal class SignatureSecurityService
    {
        /// <summary>
        /// Must stay the same as the template SignatureWriter uses to write the record, or the
        /// record is not found here.
        /// </summary>
        private const string SecurityDataPathTempl = @"\SECURITY\SIGNATURES\{0}\SECURITY.DATA";




        /// <summary>
        /// Creates a SHA256 hashed string of the signature's password using the given salt
        /// </summary>
        /// <param name="report">Report file that has a sponsor signature</param>
        /// <param name="signatureTagname">Name of the signature to read</param>
        /// <param name="salt">Salt to use in SHA256 computation</param>
        public static string CreateHash(IReportFile report, string signatureTagname, string salt)
        {
            return CreateHash(GetSecurityRecord(report, signatureTagname), salt);
        }

        /// <summary>
        /// Builds the hash the same way VerifyHash does, so the result verifies when the same
        /// password and salt are supplied there.
        /// </summary>
        public static string CreateHash(SecurityRecord record, string salt)
        {
            string plainText = SignatureEncrypter.Decrypt(record.PrimaryPassword, record.PrimaryPassword.Length);
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText + salt);

            HashAlgorithm sha = new SHA256Managed();
            byte[] hashedBytes = sha.ComputeHash(plainBytes);

            // SHA-256 gives 32 bytes, which Base64 writes as 44 characters ending in one '='.
            return Convert.ToBase64String(hashedBytes);
        }

        /// <summary>
        /// A null stored hash is compared as empty, so it fails the length check and returns false
        /// instead of throwing.
        /// </summary>
        public static bool VerifyHash(string mongoHash, string salt, string plainTextPassword)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainTextPassword + salt);

            HashAlgorithm sha = new SHA256Managed();
            byte[] hashedBytes = sha.ComputeHash(plainBytes);

            string hash = Convert.ToBase64String(hashedBytes);

            // Compared in constant time, so the time taken does not tell how much of the hash matched.
            return CompareByteArrays(Encoding.UTF8.GetBytes(mongoHash ?? string.Empty), Encoding.UTF8.GetBytes(hash));
        }

        /// <summary>
        /// Reads a signature's display name from the report
        /// </summary>
        /// <param name="report">Report where the signature is contained</param>
        /// <param name="signatureTagname">Tagname of the signature</param>
        public static string GetDisplayName(IReportFile report, string signatureTagname)
        {
            return GetSecurityRecord(report, signatureTagname).Name;
        }

        public void ComputeSaltedHash(string plainPassword, string salt)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainPassword + salt);

            HashAlgorithm sha = new SHA256Managed();
            byte[] hashedBytes = sha.ComputeHash(plainBytes);
        }

        private static SecurityRecord GetSecurityRecord(IReportFile report, string signatureTagname)
        {
            string base64UUIDPassword = report.ReadTagData(signatureTagname);
            // The tag data names the folder: a tag value of "abc" gives
            // \SECURITY\SIGNATURES\abc\SECURITY.DATA.
            string securityDataStreamPath = string.Format(SecurityDataPathTempl, base64UUIDPassword);

            var record = new SecurityRecord();
            record.Load(report.ReadAllBytes(securityDataStreamPath));
            return record;
        }

        public static byte[] GenerateSaltedHash(byte[] plainText, byte[] salt)
        {
            HashAlgorithm algorithm = new SHA256Managed();

            // The salt follows the plain text: 3 text bytes and 4 salt bytes make a 7-byte input,
            // with the salt at indices 3 to 6.
            byte[] saltedPlainText = new byte[plainText.Length + salt.Length];

            for (int i = 0; i < plainText.Length; i++)
            {
                saltedPlainText[i] = plainText[i];
            }

            for (int i = 0; i < salt.Length; i++)
            {
                saltedPlainText[plainText.Length + i] = salt[i];
            }

            return algorithm.ComputeHash(saltedPlainText);
        }

        public static bool CompareByteArrays(byte[] array1, byte[] array2)
        {
            // Both arrays must be non-null. Arrays of different length return at once; only equal
            // lengths run the full loop.
            if (array1.Length != array2.Length)
            {
                return false;
            }

            // Every byte is compared, so the time taken does not tell where the arrays differ.
            int difference = 0;
            for (int index = 0; index < array1.Length; index++)
            {
                // XOR is zero only where the bytes match, and OR keeps any set bit, so difference
                // stays 0 only if every byte agrees.
                difference |= array1[index] ^ array2[index];
            }

            return 0 == difference;

        }

        /// <summary>
        /// Returns a new 4-byte array from the cryptographic random generator on every call.
        /// </summary>
        public static byte[] GenerateSalt()
        {
            byte[] salt = new byte[4];

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                rng.GetBytes(salt);
            }

            return salt;
        }
    }
}
