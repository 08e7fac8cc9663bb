/*
 * Holds a fixed-layout security record: a file id, a version byte, a company id, a name and five
 * 32-byte password slots. Save writes these fields in that order as 4, 1, 7, 32 and 5×32 bytes,
 * passing the name through SignatureEncrypter, and Load reads the same layout back. A password
 * check decrypts a slot and compares it with the given text, and a change replaces the slot only
 * after the old password matches.
 */
using System;

namespace NORLETEC.Framework.Utilities
{
    class SecurityRecord
    {
        public String FileId { get; private set; }
        public Byte Version { get; private set; }
        public String CompanyId { get; private set; }
        public String Name { get; private set; }

        /// <summary>
        /// All pak entry files for security are exactly the same size; 56 bytes.
        /// </summary>
        public Byte[] RawBytes
        {
            get
            {
                using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream())
                {
                    Save(memoryStream);
                    memoryStream.Position = 0;
                    Byte[] buffer = new Byte[memoryStream.Length];
                    memoryStream.Read(buffer, 0, buffer.Length);
                    return buffer;
                }
            }
        }

        /// <summary>
        /// Index 0 is the primary slot. On a record made by the parameterless constructor and not
        /// yet loaded, the list is empty and this throws.
        /// </summary>
        public Byte[] PrimaryPassword { get { return _rawPasswords[0]; } }
        private System.Collections.Generic.List<Byte[]> _rawPasswords = new System.Collections.Generic.List<Byte[]>();

        public SecurityRecord()
        {
        }

        public SecurityRecord(string fileId, Byte version, String companyId, String name, String password)
            : this(fileId, version, companyId, name, SignatureEncrypter.Encrypt(password, 32))
        {
        }

        public SecurityRecord(string fileId, Byte version, String companyId, String name, Byte[] password)
        {
            ParseStrings(fileId, version, companyId, name);
            // Slot 0 holds the given password and slots 1 to 4 start zero-filled, so a record
            // built here holds exactly five slots for Save.
            _rawPasswords.Add(password);
            _rawPasswords.Add(new Byte[32]);
            _rawPasswords.Add(new Byte[32]);
            _rawPasswords.Add(new Byte[32]);
            _rawPasswords.Add(new Byte[32]);
        }

        public void ParseStrings(string fileId, Byte version, String companyId, String name)
        {
            // Limits are measured in encoded bytes: at most 4 for the file id, 7 for the company
            // id and 32 for the name, matching the field sizes Save writes.
            if (System.Text.Encoding.Default.GetBytes(fileId).Length > 4 || System.Text.Encoding.Default.GetBytes(companyId).Length > 7 || System.Text.Encoding.Default.GetBytes(name).Length > 32)
            {
                throw new ArgumentException();
            }

            Version = version;

            Byte[] bytes = new Byte[4];
            Int32 index = 0;

            foreach (var character in fileId)
            {
                // Each char becomes one byte, and Convert.ToByte throws OverflowException above
                // 255. Shorter text leaves zero bytes, so "AB" is stored as A, B and two '\0'
                // characters, which keeps the field 4 bytes long when Save encodes it.
                bytes[index] = System.Convert.ToByte(character);
                ++index;
            }
            FileId = System.Text.Encoding.Default.GetString(bytes);

            bytes = new Byte[7];
            index = 0;

            foreach (var character in companyId)
            {
                bytes[index] = System.Convert.ToByte(character);
                ++index;
            }
            CompanyId = System.Text.Encoding.Default.GetString(bytes);

            bytes = new Byte[32];
            index = 0;

            foreach (var character in name)
            {
                bytes[index] = System.Convert.ToByte(character);
                ++index;
            }
            Name = System.Text.Encoding.Default.GetString(bytes);
        }

        public void Load(byte[] bytes)
        {
            using (System.IO.MemoryStream memoryStream = new System.IO.MemoryStream(bytes))
            {
                Load(memoryStream);
            }
        }

        /// <summary>
        /// Expects the stream to be positioned at the start of a record in the Save layout. One
        /// 32-byte buffer is reused for every field.
        /// </summary>
        public void Load(System.IO.Stream stream)
        {
            Byte[] buffer = new Byte[32];
            stream.Read(buffer, 0, 4);
            FileId = System.Text.Encoding.Default.GetString(buffer);

            Version = (Byte)stream.ReadByte();

            stream.Read(buffer, 0, 7);
            CompanyId = System.Text.Encoding.Default.GetString(buffer);

            stream.Read(buffer, 0, 32);
            // Unlike the two ids, the name is stored encrypted, so it is decrypted here.
            Name = SignatureEncrypter.Decrypt(buffer, 32);

            // ReadPassword appends, so five slots result only when the list starts empty, as it
            // does after the parameterless constructor.
            ReadPassword(stream, buffer);
            ReadPassword(stream, buffer);
            ReadPassword(stream, buffer);
            ReadPassword(stream, buffer);
            ReadPassword(stream, buffer);
        }

        public void Save(System.IO.Stream stream)
        {
            // The ids must encode to at least 4 and 7 bytes. The zero padding added by
            // ParseStrings provides this.
            Byte[] bytes = System.Text.Encoding.Default.GetBytes(FileId);
            stream.Write(bytes, 0, 4);

            stream.WriteByte(Version);

            bytes = System.Text.Encoding.Default.GetBytes(CompanyId);
            stream.Write(bytes, 0, 7);

            bytes = SignatureEncrypter.Encrypt(Name, 32);
            stream.Write(bytes, 0, 32);

            foreach (Byte[] rawPassword in _rawPasswords)
            {
                // Exactly the first 32 bytes of each slot are written.
                stream.Write(rawPassword, 0, 32);
            }
        }

        public Boolean ChallengePassword(String password)
        {
            return ChallengePassword(0, password);
        }

        public Boolean ChallengePassword(Int32 index, String password)
        {
            // The whole slot is decrypted and cut at its first zero character. String.Compare then
            // compares culture-sensitively and case-sensitively.
            String decodedPassword = SignatureEncrypter.Decrypt(_rawPasswords[index], _rawPasswords[index].Length);

            return (0 == String.Compare(password, decodedPassword));
        }

        public Boolean ChallengePasswordIgnoreCase(Int32 index, String password)
        {
            String decodedPassword = SignatureEncrypter.Decrypt(_rawPasswords[index], _rawPasswords[index].Length);

            // Both sides are upper-cased invariantly and then compared ordinally, so "abc" matches
            // a stored "ABC".
            return (0 == String.CompareOrdinal(password.ToUpperInvariant(), decodedPassword.ToUpperInvariant()));
        }

        public bool ChangePassword(String oldPassword, String newPassword)
        {
            return ChangePassword(0, oldPassword, newPassword);
        }

        public bool ChangePassword(Int32 index, String oldPassword, String newPassword)
        {
            if (!ChallengePassword(index, oldPassword))
            {
                return false;
            }

            // The slot changes only after the old password passes. Otherwise the record is left as
            // it was and false is returned.
            _rawPasswords[index] = SignatureEncrypter.Encrypt(newPassword, 32);
            return true;
        }

        private void ReadPassword(System.IO.Stream stream, Byte[] buffer)
        {
            stream.Read(buffer, 0, 32);
            Byte[] password = new Byte[32];
            Buffer.BlockCopy(buffer, 0, password, 0, 32);
            _rawPasswords.Add(password);
        }
    }
}
