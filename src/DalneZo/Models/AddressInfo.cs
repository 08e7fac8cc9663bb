namespace DalneZo.Models
{
    /// <summary>
    /// Holds one address read from a report; the subject and each comparable get their own
    /// instance, told apart by Name.
    /// </summary>
    public class AddressInfo
    {
        /// <summary>
        /// name/title of the address that will be displayed on the comp
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// overload to return string version of object
        /// </summary>
        /// <returns>string version of object</returns>
        public override string ToString()
        {
            // Null parts format as empty text, and an empty Unit still leaves a space before the
            // first comma.
            return $"{Street} {Unit}, {City}, {State} {ZipCode}";
        }

        /// <summary>
        /// street address
        /// </summary>
        public string Street { get; set; }
        /// <summary>
        /// apt or unit number
        /// </summary>
        public string Unit { get; set; }
        /// <summary>
        /// physical city
        /// </summary>
        public string City { get; set; }
        /// <summary>
        /// two letter state abbreviation
        /// </summary>
        public string State { get; set; }
        /// <summary>
        /// five or nine digit zip code
        /// </summary>
        public string ZipCode { get; set; }
        /// <summary>
        /// name of the report section this data was pulled from
        /// </summary>
        public string Section { get; set; }
    }
}
