namespace DalneZo.Models
{
    /// <summary>
    /// kind of address read from the report: the subject or a comparable
    /// </summary>
    public enum AddressType
    {
        Subject,
        Sales,
        Rental,
        SFRListing,
        CONDOListing
    }
}
