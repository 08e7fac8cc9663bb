/*
 * Stores a signature in a report file. The security record's raw bytes and the image go into two
 * compound streams whose paths are built from the signature type, and the image is re-encoded as
 * JPEG first. Then, across the forms listed in the report's default config, the first signature
 * field in each form whose description matches that type gets tag data whose value is the
 * signature type. The caller supplies the form definition factory and the report at construction,
 * and Write does everything in one pass.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

using NORLETEC.Framework.Forms.Sky;
using NORLETEC.Framework.FileSystem;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Responsible for creating all the associated streams
    /// & tag data for a signature
    /// </summary>
    class SignatureWriter
    {
        /// <summary>
        /// Looks up each form id's definition when searching the forms for signature fields.
        /// </summary>
        private IFormDefinitionFactory FormDefFactory { get; set; }
        private IReportFile Report { get; set; }

        /// <summary>
        /// {0} is filled with the signature type, and the SECURITY.DATA path below uses the same
        /// folder.
        /// </summary>
        const string SignaturePathTempl = @"\SECURITY\SIGNATURES\{0}\SIGNATURE";
        const string SecurityDataPathTempl = @"\SECURITY\SIGNATURES\{0}\SECURITY.DATA";

        public SignatureWriter(IFormDefinitionFactory formDefFactory, IReportFile report)
        {
            FormDefFactory = formDefFactory;
            Report = report;
        }


        /// <summary>
        /// Unpacks a SignatureFile into its record and image and hands them to the overload below.
        /// </summary>
        public void Write(string signatureType, SignatureFile signatureFile)
        {
            Write(signatureType, signatureFile.Record, signatureFile.Image);
        }

        public void Write(string signatureType, SecurityRecord securityRecord, Image image)
        {
            // The whole path, signature type included, is upper-cased, so types that differ only
            // in case map to the same stream.
            string secPath = string.Format(SecurityDataPathTempl, signatureType).ToUpper();

            ICompoundStream secStream = new NORLETEC.Framework.FileSystem.NORLETECCompoundStream(secPath, securityRecord.RawBytes);
            Report.WriteStream(secStream);


            string imagePath = string.Format(SignaturePathTempl, signatureType).ToUpper();

            byte[] imageBytes;
            using (var memStream = new MemoryStream())
            {
                image.Save(memStream, ImageFormat.Jpeg);
                // Image.Save leaves the position at the end of the stream; without rewinding, Read
                // would copy nothing and the array would stay zero-filled.
                memStream.Position = 0;   // Reset the memory pointer...

                imageBytes = new byte[memStream.Length];
                memStream.Read(imageBytes, 0, imageBytes.Length);

            }

            ICompoundStream imgStream = new NORLETEC.Framework.FileSystem.NORLETECCompoundStream(imagePath, imageBytes);
            Report.WriteStream(imgStream);

            //Get all possible occurrences of signature fields
            foreach (string frmid in Report.DefaultConfigIniFile.PakEntryList.FormIds)
            {
                try
                {
                    FormDefinition frmdef = FormDefFactory.GetFormDefinition(frmid);
                    if (null == frmdef)
                    {
                        continue;
                    }

                    // GetSignatureSlots scans every listed form itself, so this same set of tag
                    // writes runs once for each form here that has a definition.
                    IEnumerable<FieldEle> sigSlots = GetSignatureSlots(signatureType);
                    foreach (FieldEle field in sigSlots)
                    {
                        // The stored value is the signature type, which is also the folder name
                        // the two stream paths above are built from.
                        Report.WriteTagData(field.TagName, signatureType, field.Flags, field.Format);
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }
        #region Private Members

        private IEnumerable<FieldEle> GetSignatureSlots(string signatureType)
        {
            IList<FieldEle> sigFields = new List<FieldEle>();

            foreach (string frmid in Report.DefaultConfigIniFile.PakEntryList.FormIds)
            {
                FormDefinition frmdef = FormDefFactory.GetFormDefinition(frmid);
                if (null != frmdef)
                {
                    // Only the first matching signature field per form is taken, and the
                    // description is compared to the type ignoring case.
                    var field = frmdef.AllFields.FirstOrDefault(f => f.Flags.IsSignature()
                                                                && 0 == string.Compare(signatureType, f.Description, StringComparison.OrdinalIgnoreCase));
                    if (null != field)
                    {
                        sigFields.Add(field);
                    }
                }

            }

            return sigFields;
        }

        #endregion
    }
}
