using System;
using System.Linq;
using System.Xml.Linq;
using NORLETEC.Framework.Forms;
using NORLETEC.Framework.Models;

namespace NORLETEC.Framework.Utilities
{
    class NorletecFormsPoolConverter
    {
        /// <summary>
        /// A missing element or attribute in the pak section throws out of the whole load. In the
        /// forms section, a bad form is only dropped.
        /// </summary>
        public NorletecFormsPool Convert(string norletecFormsPoolXmlFilename)
        {
            var norletecFormsPool = new NorletecFormsPool();

            // Whitespace is preserved, so element Values keep any surrounding whitespace from the
            // file.
            var doc = XDocument.Load(SecurityUtilities.SanitizeFileOrDirectoryName(norletecFormsPoolXmlFilename), LoadOptions.PreserveWhitespace);
            //Paks
            var pakPool = doc.Root.Element("paksPool");

            var paks = pakPool.Elements("pak");
            foreach (var pak in paks)
            {
                var norletecPak = new Pak();
                norletecPak.Description = pak.Element("description").Value;
                norletecPak.PrimaryForm = pak.Element("primaryForm").Value;
                var pakForms = pak.Element("pakForms").Elements("pakForm");
                foreach (var pakForm in pakForms)
                {
                    var norletecPakForm = new PakForm();
                    norletecPakForm.Name = pakForm.Attribute("name").Value;
                    norletecPakForm.Classification = pakForm.Attribute("type").Value; //BAD, but we'll leave it for now. The defined enumeration classifications are: Main, Supplemental, Replicated, None. It could be we want to enumerate other ones, but I suspect we really just want to classifiy the various forms into either primary, duplicate, replicated, or none.
                    // int.Parse throws on a missing or non-numeric order or replicatedCount. The
                    // pak loop has no catch, so Convert fails as a whole.
                    norletecPakForm.Order = int.Parse(pakForm.Attribute("order").Value);
                    norletecPakForm.ReplicatedCount = int.Parse(pakForm.Attribute("replicatedCount").Value);
                    norletecPak.PakForms.Add(norletecPakForm);
                }
                norletecFormsPool.PaksPool.Add(norletecPak);
            }

            //Forms
            var formsPool = doc.Root.Element("formsPool"); //LoudBam! Should probably pull from Pak instead of pool.

            var forms = formsPool.Elements("form");
            foreach (var form in forms)
            {
                // A form missing any required element or attribute is dropped silently, and the
                // remaining forms still load.
                try
                {
                    var norletecForm = new Models.Form();
                    norletecForm.Id = form.Attribute("name").Value; //hmm leave this as is, returning a string right now?
                    norletecForm.Classification = MapGlennsClassificationToFormClassificationEnum(form.Attribute("type").Value);
                    norletecForm.ShortName = form.Element("shortName").Value;
                    norletecForm.LongName = form.Element("longName").Value;
                    norletecForm.Description = form.Element("description").Value;
                    norletecForm.Icon = MapGlennsIconToTheStockEnum(form.Element("icon").Value);//LoudBam! In theory we could also list any other icons defined in the metadata, but I think this is not going to happen, at least currently.
                    norletecForm.DataFolder = form.Element("dataFolder").Value; //Doesn't get used I don't think.
                    norletecForm.CommandLine = form.Element("commandLine").Value;
                    
                    // The search block is optional. Without it, Element returns null, the
                    // exception is caught here, and the form is kept with no search terms.
                    try
                    {
                        var searchTermsElement = form.Element("search");
                        foreach (var searchTerm in searchTermsElement.Elements("term"))
                        {
                            norletecForm.SearchTerms.Add(searchTerm.Value);
                        }
                    }
                    catch (Exception)
                    {}
                    // The form is added only after every required field has been read.
                    norletecFormsPool.FormsPool.Add(norletecForm);
                }
                catch (Exception)
                {
                }
            }

            return norletecFormsPool;
        }

        /// <summary>
        /// Matching is exact and case-sensitive. Any other value, null included, gives None.
        /// </summary>
        private FormClassifications MapGlennsClassificationToFormClassificationEnum(string value)
        {
            //Main|Supplemental|Replicated
            switch (value)
            {
                case "Main":
                    return FormClassifications.Main;
                case "Supplemental":
                    return FormClassifications.Supplemental;
                case "Replicated":
                    return FormClassifications.Replicated;
            }
            return FormClassifications.None;
        }

        /// <summary>
        /// Matching is case-sensitive. Plural "Letters" maps to Letter, "Map" maps to MapPage, and
        /// anything unrecognised falls back to Generic.
        /// </summary>
        private static StockFormIcon MapGlennsIconToTheStockEnum(string icon)
        {
            //The icons that I've come across: Invoice, Letters, Photo, Plat, Sketch, Map, Title, Order, Flood, Image.
            //StockFormIcon
            //Flood|Generic|Image|Invoice|Letter|Map|Order|Photo|Plat|Sketch|Title|
            //The following icons don't map to icons we actually have (which is a shame because I thought we had a good bundle). There are also other icons that we have for which the metadata doesn't define anything. We should get those resolved.
            switch (icon)
            {
                case "Invoice":
                    return StockFormIcon.Invoice;
                case "Letters":
                    return StockFormIcon.Letter;
                case "Flood":
                    return StockFormIcon.Flood;
                case "Image":
                    return StockFormIcon.Image;
                case "Map":
                    return StockFormIcon.MapPage;
                case "Order":
                    return StockFormIcon.Order;
                case "Photo":
                    return StockFormIcon.Photo;
                case "Plat":
                    return StockFormIcon.Plat;
                case "Sketch":
                    return StockFormIcon.Sketch;
                case "Title":
                    return StockFormIcon.Title;
                default:
                    return StockFormIcon.Generic;
            }
        }

    }
}
