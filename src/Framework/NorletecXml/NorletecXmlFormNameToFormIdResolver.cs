/*
 * Resolves XML form names to form ids by matching them against the form definitions a factory
 * provides, and caches successful name lookups. GetFormId for an element tries the element's Id
 * first and falls back to its name. The name path throws
 * NorletecXmlFormNameToFormIdResolverException when no definition matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using NORLETEC.Framework.NorletecXml.Models;
using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.NorletecXml
{
    class NorletecXmlFormNameToFormIdResolver : INorletecXmlFormNameToFormIdResolver
    {
        #region PROPERTIES

        public IFormDefinitionFactory FormDefFactory { get; set; }

        #endregion

        #region MEMBER DATA DECLARATIONS

        /// <summary>
        /// Cache of resolved names. It ignores case, so photopage2 and PHOTOPAGE2 share one entry,
        /// and failed lookups are not stored.
        /// </summary>
        IDictionary<string, string> _norletecXmlFormNameToFormIdMap = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        private IEnumerable<FormDefinitionInfo> _formDefInfos;

        #endregion

        #region METHODS

        #region PUBLIC INTERFACE METHODS
        public NorletecXmlFormNameToFormIdResolver(IFormDefinitionFactory formDefFactory)
        {
            FormDefFactory = formDefFactory;
            // The definition list is read once here and used by every later match.
            _formDefInfos = FormDefFactory.AllFormDefInfos;
        }

        /// <summary>
        /// An Id that matches no definition is not an error, because only the name path can throw.
        /// Results found through the Id are not cached.
        /// </summary>
        public string GetFormId(NorletecXmlFormElement formElement)
        {
            if (!string.IsNullOrEmpty(formElement.Id))
            {
                string formIDFromMatchingFormDef = GetFormIdFromMatchingFormDef(formElement.Id);
                if (!string.IsNullOrEmpty(formIDFromMatchingFormDef))
                {
                    return formIDFromMatchingFormDef;
                }
            }

            return GetFormId(formElement.Name);
        }

        public string GetFormId(string xmlFormName)
        {
            // Check for existing form Id, indexed by form name
            if (_norletecXmlFormNameToFormIdMap.ContainsKey(xmlFormName))
            {
                return _norletecXmlFormNameToFormIdMap[xmlFormName];
            }

            // Otherwise, lookup form Id, add to dictionary, and return result
            string formIDFromMatchingFormDef = GetFormIdFromMatchingFormDef(xmlFormName);
            if (!string.IsNullOrEmpty(formIDFromMatchingFormDef))
            {
                return _norletecXmlFormNameToFormIdMap[xmlFormName] = formIDFromMatchingFormDef;
            }

            throw new NorletecXmlFormNameToFormIdResolverException(xmlFormName);
        }
        #endregion

        #region PRIVATE HELPER METHODS


        /// <summary>
        /// Returns the shortest FormId among matching definitions, or null when none match. OrderBy
        /// is stable, so ids of equal length keep their listed order.
        /// </summary>
        public string GetFormIdFromMatchingFormDef(string possibleFormName)
        {
            var matchingFormIds = (from info in _formDefInfos where Matches(possibleFormName, info) select info.FormId);
            var orderedFormIds = matchingFormIds.OrderBy(s => s.Length);
            return orderedFormIds.FirstOrDefault();
        }

        private bool Matches(string xmlFormName, FormDefinitionInfo info)
        {
            try
            {
                if (string.Compare(info.FormId, xmlFormName, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }

                if (info.ParsedCommandLine.Length > 1)
                {
                    // The second parsed command-line argument is used as a name prefix, so a
                    // design name such as photopage%NUM% matches photopage2. Upper-casing comes
                    // first, so a lower-case %num% is removed too.
                    string formDefName = info.ParsedCommandLine[1].ToUpper().Replace("%NUM%", string.Empty);
                    // An argument made only of %NUM% would otherwise become an empty prefix and
                    // match every name.
                    if (string.IsNullOrEmpty(formDefName)) { return false; }
                    return xmlFormName.StartsWith(formDefName, StringComparison.OrdinalIgnoreCase);
                }

                return false;
            }
            catch (Exception)
            {
                throw;
            }
        }
        #endregion

        #endregion
    }

    internal class NorletecXmlFormNameToFormIdResolverException : Exception
    {
        public string XmlFormName { get; set; }

        public NorletecXmlFormNameToFormIdResolverException(string xmlFormName)
            : base(string.Format("unable to resolve form id for NORLETEC Xml form name '{0}'", xmlFormName)) {
            XmlFormName = xmlFormName;
        }
    }

}
