namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// The signer a signature belongs to.
    /// </summary>
    enum SignatureType
    {
        Appraiser,
        SupervisoryAppraiser,
        ReviewAppraiser,
        ReviewAppraiser2,
        SupervisoryReviewAppraiser,
        SupervisoryReviewer
    }
}
