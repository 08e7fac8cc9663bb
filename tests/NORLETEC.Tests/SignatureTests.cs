/*
 * Signs a report for one role and reads the result back through a document built from the same
 * CodeFormFactory. Each test registers its forms and fields on _forms and adds matching PakEntry
 * items so the report lists those forms. It then runs ReportSigner or SignatureWriter, opens the
 * document, and checks which signature fields now hold image bytes and what the text fields read.
 */
using System;
using System.Drawing;
using System.IO;
using NORLETEC.Framework;
using NORLETEC.Framework.FileSystem;
using NORLETEC.Framework.ReportUtils;
using NORLETEC.Framework.Utilities;
using Xunit;

namespace NORLETEC.Tests
{
    /// <summary>
    /// Signing a report (ReportSigner) and writing signature slots (SignatureWriter), read back
    /// through the document model.
    /// </summary>
    public class SignatureTests : ReportFileFixture
    {
        /// <summary>
        /// xUnit builds a new instance per test, so each test starts with an empty form set.
        /// </summary>
        private readonly CodeFormFactory _forms = new CodeFormFactory();

        /// <summary>
        /// Decodes stored signature bytes and returns the width, which is enough to tell which
        /// bitmap was stored.
        /// </summary>
        private static int Width(byte[] jpeg)
        {
            using (var image = new Bitmap(new MemoryStream(jpeg)))
            {
                return image.Width;
            }
        }

        [Fact]
        public void SignedReportHoldsImageAndNameWhereTheDocumentFindsThem()
        {
            var sig = CodeFormFactory.Field(@"URAR\APPR_ELECTRONIC_SIG.1", FieldFlags.Signature);
            var date = CodeFormFactory.Field(@"URAR\APPR_DATE_SIGNED.1", FieldFlags.Text);
            var supervisor = CodeFormFactory.Field(@"URAR\SUP_APPR_ELECTRONIC_SIG.1", FieldFlags.Signature);
            _forms.Add("URAR", "URAR,URAR", false, sig, date, supervisor);
            var record = new SecurityRecord("F1", 1, "CO", "Jane Appraiser", "secret");
            using (var report = Create())
            {
                report.DefaultConfigIniFile.PakEntryList.Add(new PakEntry("URAR", "URAR"));
                // Signing as Appraiser is expected to fill the appraiser field and the signed-date
                // field and leave the supervisor field empty.
                new ReportSigner(_forms, report).Sign(SignatureType.Appraiser, record, new Bitmap(12, 5));
                using (var doc = new NorletecDocumentFactory(_forms).Create(report))
                {
                    Assert.Equal(12, Width(doc.GetSignatureBytes(sig)));
                    Assert.Null(doc.GetSignatureBytes(supervisor));
                    // The date field holds the day of signing in the current culture's short date
                    // format.
                    Assert.Equal(DateTime.Now.ToShortDateString(), doc.GetTextData(date));
                    var tag = doc.GetTagInfo(sig);
                    Assert.True(tag.IsSignature);
                    var stored = new SecurityRecord();
                    // The signature field's tag data names the folder under SECURITY\SIGNATURES
                    // that holds the signer's record.
                    stored.Load(report.ReadAllBytes(string.Format(@"\SECURITY\SIGNATURES\{0}\SECURITY.DATA", tag.DataStream.TagData)));
                    // The stored name is padded with NUL characters, hence the trim.
                    Assert.Equal("Jane Appraiser", stored.Name.TrimEnd('\0'));
                }
            }
        }

        [Fact]
        public void SignatureWriterFillsTheMatchingSignatureFieldOfEachForm()
        {
            var appraiser = CodeFormFactory.Field(@"URAR\SIG_A.1", FieldFlags.Signature, "Appraiser");
            var supervisor = CodeFormFactory.Field(@"URAR\SIG_S.1", FieldFlags.Signature, "Supervisor");
            var addendum = CodeFormFactory.Field(@"ADDM\SIG.1", FieldFlags.Signature, "appraiser");
            // Supervisor is registered first, so filling by position instead of by the field's
            // label would fail the checks below.
            _forms.Add("URAR", "URAR,URAR", false, supervisor, appraiser);
            _forms.Add("ADDM", "ADDM,ADDM", false, addendum);
            using (var report = Create())
            {
                report.DefaultConfigIniFile.PakEntryList.Add(new PakEntry("URAR", "URAR"));
                report.DefaultConfigIniFile.PakEntryList.Add(new PakEntry("ADDM", "ADDM"));
                new SignatureWriter(_forms, report).Write("Appraiser", new SecurityRecord("F1", 1, "CO", "Jane", "pw"), new Bitmap(7, 3));
                using (var doc = new NorletecDocumentFactory(_forms).Create(report))
                {
                    Assert.Equal(7, Width(doc.GetSignatureBytes(appraiser)));
                    Assert.Equal(7, Width(doc.GetSignatureBytes(addendum)));
                    Assert.Null(doc.GetSignatureBytes(supervisor));
                    // Labels match without regard to case, so the lower-case addendum label still
                    // gets the image, and its tag data reads as the role name.
                    Assert.Equal("Appraiser", doc.GetTextData(addendum));
                }
            }
        }
    }
}
