namespace DalneZo.Models
{
    // Standard Library
    using System;
    using System.Reflection;
    using System.Collections.Generic;
    using System.Text.RegularExpressions;
    // Framework
    using NORLETEC.Framework.FileSystem;
    // Dalnezo
    using DalneZo.Services;



    /// <summary>
    /// main object for working with report information for grabbing the correct address information
    /// </summary>
    public class AddressProvider
    {
        /// <summary>holding the primary forms name that is used throughout the report file</summary>
        private string _primaryForm = string.Empty;

        /// <summary>RegEx to strip unit information from address</summary>
        private const string Unit = "^[^,]*";
        /// <summary>RegEx to strip City information from address</summary>
        private const string City = "^[^,]*";
        /// <summary>RegEx to strip State information from address</summary>
        private const string State = "[^, ]*\\b\\w{2}\\b";
        /// <summary>RegEx to strip ZipCode information from address</summary>
        private const string ZipCode = "\\b\\d{5}$";
        /// <summary>RegEx to strip 9 digit ZipCode information from address</summary>
        private const string ZipCodePlus4 = "\\b\\d{5}-\\d{4}$";
        /// <summary>
        /// Main driver
        /// </summary>
        /// <param name="reportFile">report file object to pull data from</param>
        /// <returns>List of any addresses that were found in the xml</returns>
        public List<AddressInfo> GetAddressCollection(ReportFile reportFile)
        {
            // A zero FileHandle returns null rather than an empty list, so callers must check
            // before enumerating.
            if (0 == reportFile.FileHandle)
            {
                return null;
            }
            // get subject address info first
            List<AddressInfo> addressInfoCollection = new List<AddressInfo> { GetSubjectAddressInfo(ref reportFile, "Subject") };
            // continue with comps
            addressInfoCollection.AddRange(GetComparableAddressInfo(ref reportFile, AddressType.Sales, "Sales Comparable"));
            // continue with rent comps
            addressInfoCollection.AddRange(GetComparableAddressInfo(ref reportFile, AddressType.Rental, "Rental Comparable"));
            // continue with listing comps
            addressInfoCollection.AddRange(GetComparableAddressInfo(ref reportFile, AddressType.SFRListing, "Listing Comparable"));
            // Both listing passes walk the same COMP_LIST_n sections, so one listing can be added
            // by each pass under the same name.
            addressInfoCollection.AddRange(GetComparableAddressInfo(ref reportFile, AddressType.CONDOListing, "Listing Comparable"));

            return addressInfoCollection;
        }

        /// <summary>
        /// private method to get subject type address
        /// </summary>
        /// <param name="reportFile">report object to pull from</param>
        /// <param name="name">name of the address to display</param>
        /// <returns>address information</returns>
        private AddressInfo GetSubjectAddressInfo(ref ReportFile reportFile, string name)
        {
            DalneZoService.ServiceLogger.Info($"Method {MethodBase.GetCurrentMethod()}");

            // DalneZoService finds the subject by this exact name, so the two must stay in step.
            AddressInfo address = new AddressInfo { Name = name };
            // Index 0 is never used for the subject because its section is always "SUBJECT".
            GetAddressInfo(ref address, ref reportFile, AddressType.Subject, 0);
            return address;
        }

        /// <summary>
        /// private method to get comp type address
        /// </summary>
        /// <param name="reportFile">report object to pull from</param>
        /// <param name="type">type of address to pull</param>
        /// <param name="name">name of the address to display</param>
        /// <returns>address information collection</returns>
        private IEnumerable<AddressInfo> GetComparableAddressInfo(ref ReportFile reportFile, AddressType type, string name)
        {
            DalneZoService.ServiceLogger.Info($"Method {MethodBase.GetCurrentMethod()}");

            // Comparables are numbered from 1 and the loop stops at the first index with an empty
            // street, so if comp 2 is missing, comps 3 and up are never read.
            int index = 1;
            List<AddressInfo> addresses = new List<AddressInfo>();
            AddressInfo address = new AddressInfo { Name = string.Format("{0} {1}", name, index) };
            GetAddressInfo(ref address, ref reportFile, type, index);
            while (!string.IsNullOrEmpty(address.Street))
            {
                addresses.Add(address);
                index++;
                address = new AddressInfo { Name = string.Format("{0} {1}", name, index) };
                GetAddressInfo(ref address, ref reportFile, type, index);
            }
            return addresses;
        }

        /// <summary>
        /// primary method to get address information
        /// </summary>
        /// <param name="address">address to load with data</param>
        /// <param name="reportFile">report to pull information from</param>
        /// <param name="type">type of address to load</param>
        /// <param name="index">index of the address</param>
        public void GetAddressInfo(ref AddressInfo address, ref ReportFile reportFile, AddressType type, int index)
        {
            DalneZoService.ServiceLogger.Info($"Method {MethodBase.GetCurrentMethod()}");
            // Any exception is logged and swallowed, leaving the address with whatever fields were
            // set before it.
            try
            {
                // get primary form used in the report
                if (string.IsNullOrEmpty(_primaryForm))
                {
                    // The primary form is read once and cached for the life of this provider, so
                    // later calls reuse the first report's form even with another file.
                    _primaryForm = new ConfigIniFile(reportFile).Primary;
                }
                string section = GetSectionFromType(type, index);
                // Example: Sales index 2 gives \DATA\<form>\COMP_SALES_2\GS_ADDRESS.1.
                string path = $@"\DATA\{_primaryForm}\{section}\{GetAddress1TagFromType(type)}";
                // keep the section we found
                address.Section = section;
                // For the subject this line is the street alone and the other parts come from
                // their own tags; comparables instead parse city, state and zip from a second tag.
                string data = reportFile.ReadTagData(path);
                // set street
                address.Street = data;
                // check type
                if (AddressType.Subject == type)
                {
                    // single line, standard address
                    address.City = reportFile.ReadTagData($@"\DATA\{_primaryForm}\SUBJECT\CITY.1");
                    address.State = reportFile.ReadTagData($@"\DATA\{_primaryForm}\SUBJECT\STATE.1");
                    address.ZipCode = reportFile.ReadTagData($@"\DATA\{_primaryForm}\SUBJECT\ZIP_CODE.1");
                    address.Unit = reportFile.ReadTagData($@"\DATA\{_primaryForm}\SUBJECT\UNIT_NUMBER.1");
                    // nothing else to do return data
                    return;
                }
                // try tag two
                path = $@"\DATA\{_primaryForm}\{section}\{GetAddress2TagFromType(type)}";
                // For condo listings the second read is the unit number tag, which the unit regex
                // below splits.
                data = reportFile.ReadTagData(path);
                // check for comps list type 
                // if there is no second tag empty the first phrase and jump out.
                if (AddressType.SFRListing == type && string.IsNullOrEmpty(data))
                {
                    // Clearing Street is what ends the SFR listing loop in
                    // GetComparableAddressInfo.
                    address.Street = string.Empty;
                    return;
                }
                // if still no data return 
                if (string.IsNullOrEmpty(data))
                {
                    // Other types keep the street without city, state or zip and still count as a
                    // found comparable.
                    return;
                }
                // regular expressions to go after the data we want in specific order
                Regex reUnit = new Regex(Unit, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                Regex reCity = new Regex(City, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                Regex reState = new Regex(State, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                Regex reZipCode = new Regex(ZipCode, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                Regex reZipCodePlus4 = new Regex(ZipCodePlus4, RegexOptions.IgnoreCase | RegexOptions.CultureInvariant);
                string stripped;
                // The unit pattern also matches empty text, so for condo listings this branch
                // always runs. Text before the first comma becomes the unit and is removed, e.g.
                // "4B, Town, ST 12345" leaves "Town, ST 12345".
                if (AddressType.CONDOListing == type && 0 < reUnit.Matches(data).Count)
                {
                    stripped = reUnit.Matches(data)[0].ToString();
                    // found unit, so clean1 up
                    address.Unit = stripped;
                    // remove unit from address info
                    data = data.Replace(stripped, String.Empty).TrimStart(' ', ',');
                }
                // City is everything before the first comma; with no comma the whole text becomes
                // the city.
                MatchCollection matches = reCity.Matches(data);
                if (0 < matches.Count)
                {
                    address.City = matches[0].ToString();
                }
                // State is the first standalone two-letter word searched from the start, e.g.
                // "Town, ST 12345" gives "ST".
                matches = reState.Matches(data);
                if (0 < matches.Count)
                {
                    address.State = matches[0].ToString();
                }
                // Both zip patterns must end the text. "12345-6789" fails the five-digit one
                // because only four digits end it, so plus 4 is tried next.
                matches = reZipCode.Matches(data);
                if (0 == matches.Count)
                {
                    // try plus 4 if we didnt find it at first
                    matches = reZipCodePlus4.Matches(data);
                }
                if (0 < matches.Count)
                {
                    address.ZipCode = matches[0].ToString();
                }
            }
            catch (Exception ex)
            {
                // Not rethrown; the caller receives the partly filled address.
                DalneZoService.ServiceLogger.Fatal($@"Failed in GetAddressInfo()", ex);
            }
        }

        /// <summary>
        /// method to build the section in the report from the type of address to load
        /// </summary>
        /// <param name="type">AddressType</param>
        /// <param name="index">index of the address to grab</param>
        /// <returns>name of section in the report where the addresses are located</returns>
        public string GetSectionFromType(AddressType type, int index)
        {
            // Both listing types map to the same COMP_LIST_n section; an unknown type gives an
            // empty section and so an empty path segment.
            DalneZoService.ServiceLogger.Info($"Method {MethodBase.GetCurrentMethod()}");

            string section = string.Empty;
            switch (type)
            {
                case AddressType.Subject:
                    section = "SUBJECT";
                    break;
                case AddressType.Sales:
                    section = $"COMP_SALES_{index}";
                    break;
                case AddressType.Rental:
                    section = $"COMP_RENT_{index}";
                    break;
                case AddressType.SFRListing:
                    section = $"COMP_LIST_{index}";
                    break;
                case AddressType.CONDOListing:
                    section = $"COMP_LIST_{index}";
                    break;
                default:
                    break;
            }
            return section;
        }

        /// <summary>
        /// method to build the tag in the report from the type of address to load
        /// </summary>
        /// <param name="type">AddressType</param>
        /// <returns>section from the type of address</returns>
        public string GetAddress1TagFromType(AddressType type)
        {
            // Both listing types share the first address line tag; they differ only in the second
            // tag.
            DalneZoService.ServiceLogger.Info($"Method {MethodBase.GetCurrentMethod()}");

            string tag = string.Empty;
            switch (type)
            {
                case AddressType.Subject:
                    tag = "SUBJ_PROPERTY_ADDRESS.1";
                    break;
                case AddressType.Sales:
                    tag = "GS_ADDRESS.1";
                    break;
                case AddressType.Rental:
                    tag = "GR_ADDRESS.1";
                    break;
                case AddressType.SFRListing:
                    tag = "GL_ADDRESS.1";
                    break;
                case AddressType.CONDOListing:
                    tag = "GL_ADDRESS.1";
                    break;
                default:
                    break;
            }
            return tag;
        }

        /// <summary>
        /// method to build the tag in the report from the type of address to load
        /// </summary>
        /// <param name="type">AddressType</param>
        /// <returns>section from the type of address</returns>
        public string GetAddress2TagFromType(AddressType type)
        {
            // Subject has no second tag and gets an empty string, which is never read because
            // subjects return before the second read.
            DalneZoService.ServiceLogger.Info($"Method {MethodBase.GetCurrentMethod()}");

            string tag = string.Empty;
            switch (type)
            {
                case AddressType.Sales:
                    tag = "GS_ADDRESS.2";
                    break;
                case AddressType.Rental:
                    tag = "GR_ADDRESS.2";
                    break;
                case AddressType.SFRListing:
                    tag = "GL_ADDRESS.2";
                    break;
                case AddressType.CONDOListing:
                    tag = "GL_UNIT_NUMBER.1";
                    break;
                default:
                    break;
            }
            return tag;
        }
    }
}
