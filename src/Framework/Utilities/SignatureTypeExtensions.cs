/*
 * Maps each signature type to its display text. ReportSigner upper-cases this text for storage
 * paths and writes it unchanged into signature fields.
 */
using System.ComponentModel;

namespace NORLETEC.Framework.Utilities
{
    static class SignatureTypeExtensions
    {
        public static string GetDescription(this SignatureType type)
        {
            switch (type)
            {
                case SignatureType.Appraiser:
                    return "Appraiser";
                case SignatureType.SupervisoryAppraiser:
                    return "Supervisory Appraiser";
                case SignatureType.ReviewAppraiser:
                    return "Review Appraiser";
                case SignatureType.ReviewAppraiser2:
                    return "Review Appraiser #2";
                case SignatureType.SupervisoryReviewAppraiser:
                    return "Supervisory Review Appraiser";
                case SignatureType.SupervisoryReviewer:
                    return "Supervisory Reviewer";
                default:
                    // Any value outside the six listed cases, including an undefined integer cast
                    // to the enum, throws InvalidEnumArgumentException carrying the parameter name
                    // and the value.
                    throw new InvalidEnumArgumentException("type", (int) type, typeof (SignatureType));
            }
        }
    }
}
