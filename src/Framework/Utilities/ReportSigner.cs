/*
 * Records an electronic signature inside a report. A security record and a JPEG of the signature
 * image are stored as two named entries, and then every form the report lists has its matching
 * signature and date-signed fields filled. The signature type picks, through a static table, which
 * tag names to look for, and only types in that table are accepted. Form layouts come from the
 * injected form definition factory, and all writes go to the injected report file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Imaging;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.Utilities
{
    class ReportSigner
    {
        private IFormDefinitionFactory FormDefFactory { get; set; }

        private IReportFile Report { get; set; }

        public ReportSigner(IFormDefinitionFactory formDefFactory, IReportFile report)
        {
            this.FormDefFactory = formDefFactory;
            this.Report = report;
        }

        /// <summary>
        /// Convenience overload that passes on the record and image carried by a signature file.
        /// </summary>
        public void Sign(SignatureType signatureType, SignatureFile signatureFile)
        {
            Sign(signatureType, signatureFile.Record, signatureFile.Image);
        }

        public void Sign(SignatureType signatureType, SecurityRecord securityRecord, Image image)
        {
            // Only Appraiser and SupervisoryAppraiser have entries in the table, so every other
            // signature type throws here before anything is written to the report.
            if(!_signatureTagInfos.ContainsKey(signatureType))
            {
                throw new InvalidEnumArgumentException("Unsupported signature type.");
            }

            // Write security data pak entry.
            String securityDataPakEntryName = String.Format(@"\SECURITY\SIGNATURES\{0}\SECURITY.DATA", signatureType.GetDescription()).ToUpper();
            // The entry path uses the description upper-cased, so SupervisoryAppraiser gives
            // \SECURITY\SIGNATURES\SUPERVISORY APPRAISER\SECURITY.DATA.
            ICompoundStream securityDataPakEntry = new NORLETECCompoundStream(securityDataPakEntryName, securityRecord.RawBytes);
            Report.WriteStream(securityDataPakEntry);

            // Write signature pak entry.
            String signaturePakEntryName = String.Format(@"\SECURITY\SIGNATURES\{0}\SIGNATURE", signatureType.GetDescription()).ToUpper();
            Byte[] signatureData;
            using (MemoryStream imageStream = new MemoryStream())
            {
                // The image is re-encoded as JPEG whatever its source format, then read back from
                // the start of the memory stream into an array sized to the encoded length.
                image.Save(imageStream, ImageFormat.Jpeg);
                imageStream.Position = 0;
                signatureData = new Byte[imageStream.Length];
                imageStream.Read(signatureData, 0, signatureData.Length);
            }
            ICompoundStream signaturePakEntry = new NORLETECCompoundStream(signaturePakEntryName, signatureData);
            Report.WriteStream(signaturePakEntry);

            // Set the date signed values.
            SignatureTagInfo signatureTagInfo = _signatureTagInfos[signatureType];
            // The time is taken once, so every form gets the same date, and ToShortDateString
            // formats it with the current culture.
            DateTime signedDateTime = DateTime.Now;
            String signedDate = signedDateTime.ToShortDateString();
            foreach (String formId in Report.DefaultConfigIniFile.PakEntryList.FormIds)
            {
                try
                {
                    FormDefinition formDefinition = FormDefFactory.GetFormDefinition(formId, 0);
                    // A form id with no definition is skipped, and signing goes on with the next
                    // form.
                    if (null == formDefinition)
                    {
                        continue;
                    }

                    // Set the signature tags.
                    foreach (String redirectorTag in signatureTagInfo.RedirectorTags)
                    {
                        // Matching is a case-insensitive substring test, so a tag such as
                        // \APPR_ELECTRONIC_SIG.1 also matches any longer field name that contains
                        // it.
                        foreach (FieldEle fieldEle in formDefinition.AllFields.Where(f => -1 != f.TagName.IndexOf(redirectorTag, StringComparison.OrdinalIgnoreCase)))
                        {
                            // Signature fields receive the description text in its original case,
                            // and each field keeps its own flags and format.
                            Report.WriteTagData(fieldEle.TagName, signatureType.GetDescription(), fieldEle.Flags, fieldEle.Format);
                        }
                    }

                    // Set the date signed.
                    foreach (String dateSignedTag in signatureTagInfo.DateSignedTags)
                    {
                        foreach (FieldEle fieldEle in formDefinition.AllFields.Where(f => -1 != f.TagName.IndexOf(dateSignedTag, StringComparison.OrdinalIgnoreCase)))
                        {
                            Report.WriteTagData(fieldEle.TagName, signedDate, fieldEle.Flags, fieldEle.Format);
                        }
                    }
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Static table shared by all instances. A signature type that Sign should accept needs an
        /// entry here.
        /// </summary>
        private static readonly Dictionary<SignatureType, SignatureTagInfo> _signatureTagInfos =
            new Dictionary<SignatureType, SignatureTagInfo>
            {
                {SignatureType.Appraiser, new AppraiserSignatureTagInfo()},
                {SignatureType.SupervisoryAppraiser, new SupervisorAppraiserSignatureTagInfo()}
            };

        /// <summary>
        /// Each subclass supplies the tag names searched for in form fields: one list for fields
        /// that receive the signature description and one for fields that receive the signed date.
        /// </summary>
        public abstract class SignatureTagInfo
        {
            /// <summary>
            /// Set the signature data (based on filename matching)
            /// </summary>
            public abstract IEnumerable<String> RedirectorTags { get; }

            /// <summary>
            /// Set the signature date (based on filename matching)
            /// </summary>
            public abstract IEnumerable<String> DateSignedTags { get; }
        }

        public class AppraiserSignatureTagInfo : SignatureTagInfo
        {
            public override IEnumerable<String> RedirectorTags
            {
                get
                {
                    // A new array is built on every read, and Sign only enumerates it.
                    return new []
                               {
                                   @"\APPR_ELECTRONIC_SIG.1",   // Set common form signature tags
                                   @"\LOT_APPR_ELECT_SIG.1"
                               };
                }
            }

            public override IEnumerable<String> DateSignedTags
            {
                get
                {
                    return new[]
                               {
                                   @"\APPR_DATE_SIGNED.1",      // Set common form date signed tags
                                   @"\ORDER\SIGNEDDATE"
                               };
                }
            }
        }

        public class SupervisorAppraiserSignatureTagInfo : SignatureTagInfo
        {
            public override IEnumerable<String> RedirectorTags
            {
                get
                {
                    return new[]
                               {
                                   @"\SUP_APPR_ELECTRONIC_SIG.1",   // Set common form signature tags
                                   @"\LOT_SUP_APPR_ELECT_SIG.1"
                               };
                }
            }

            public override IEnumerable<String> DateSignedTags
            {
                get
                {
                    // Supervisory appraisers have one date tag, while the appraiser has two.
                    return new[]
                               {
                                   @"\SUP_APPR_DATE_SIGNED.1"       // Set common form date signed tags
                               };
                }
            }
        }
    }
}
