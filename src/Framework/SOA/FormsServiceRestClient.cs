/*
 * Fetches form definitions and the form list from a REST forms service, sending the API key and
 * JSON headers on each request. GetFormDefinition checks a per-id cache first, drops an entry once
 * it is older than CacheTimeout, and downloads only on a miss; a 404 yields null. Download and
 * parse failures surface as FormsServiceException, and HTTP status failures are carried inside it
 * as a RestException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using NORLETEC.Framework.Extensions;
using NORLETEC.Framework.Forms.Sky;

namespace NORLETEC.Framework.SOA
{
    internal class FormsServiceRestClient : IFormsServiceRestClient
    {
        public TimeSpan CacheTimeout { get; set; }

        public string FormsServiceUrl { get; set; }

        public string AuthApiKey { get; set; }

        /// <summary>
        /// Defaults to a one-day cache lifetime.
        /// </summary>
        public FormsServiceRestClient(string formsServiceUrl, string authApiKey)
            : this(formsServiceUrl, authApiKey, TimeSpan.FromDays(1))
        {
        }

        /// <summary>
        /// Keyed case-insensitively, so ids that differ only in case share one entry.
        /// </summary>
        private IDictionary<string, FormDefRecord> _cache = new Dictionary<string, FormDefRecord>(StringComparer.OrdinalIgnoreCase);

        public FormsServiceRestClient(string formsServiceUrl, string authApiKey, TimeSpan cacheTimeout)
        {
            FormsServiceUrl = formsServiceUrl;
            AuthApiKey = authApiKey;
            CacheTimeout = cacheTimeout;
        }

        public FormDefinition GetFormDefinition(string formId)
        {
            try
            {
                // Must run before the ContainsKey test, so that an expired entry counts as a miss
                // and is downloaded again.
                CheckCacheTimeout(formId);
                if (!_cache.ContainsKey(formId))
                {
                    var def = DownloadFormDef(formId);
                    if (def == null) return null;
                    // Replicated forms are returned without being cached, so each request for them
                    // downloads again.
                    if (def.Info.IsReplicated) return def;
                    _cache[formId] = new FormDefRecord(def);
                }
                return _cache[formId].FormDef;
            }
            catch (RestException)
            {
                //Just rethrow any RestExceptions, code above the DownloadFormDef method is of no risk.
                //we simply want the form def that has been downloaded for procesing
                throw;
            }
            catch (FormsServiceException)
            {
                //Just rethrow any FormsServiceExceptions, code above the DownloadFormDef method is of no risk.
                //we simply want the form def that has been downloaded for procesing
                throw;
            }
            catch (Exception e)
            {
                // Any other exception, such as one from the cache lookup, is wrapped with the form
                // id in the message; the two exception types above pass through unchanged.
                var errorMessage = string.Format("An exception occurred getting form definition {0}", formId);
                throw new FormsServiceException(errorMessage, e);
            }
        }

        public IEnumerable<FormInfoDto> GetAllFormInfoDtos()
        {
            try
            {
                var webClient = new WebClient();
                webClient.Headers["x-api-key"] = AuthApiKey;
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                webClient.Headers[HttpRequestHeader.Accept] = "application/json";
                var raw = string.Empty;
                try
                {
                    // Trims any trailing slashes and adds exactly one, so the base works with or
                    // without a trailing slash.
                    var url = FormsServiceUrl.TrimEnd('/') + "/";
                    raw = webClient.DownloadString(url + "forms");
                }
                catch (WebException e)
                {
                    // A 404 from the list endpoint returns null instead of an empty list; other
                    // web errors end up wrapped in FormsServiceException below.
                    if (((HttpWebResponse)e.Response).StatusCode == HttpStatusCode.NotFound)
                    {
                        return null;
                    }
                    throw;
                }
                return raw.DeserialFromJSON<IList<FormInfoDto>>();
            }
            catch (Exception e)
            {
                const string errorMessage = "An exception occurred downloading all form info DTOs";
                throw new FormsServiceException(errorMessage, e);
            }
        }

        public void ClearCache()
        {
            // Forces the next lookup of every id to download again.
            _cache.Clear();
        }

        private void CheckCacheTimeout(string formId)
        {
            if (!_cache.ContainsKey(formId)) return;
            var retrievedOn = _cache[formId].RetrievedOn;
            // Local time is used both when a record is stamped and here; with the default one-day
            // timeout, a record stamped at 09:00 is dropped on the first lookup at or after 09:00
            // the next day.
            var cacheExpiration = retrievedOn + CacheTimeout;
            if (DateTime.Now >= cacheExpiration)
            {
                _cache.Remove(formId);
            }
        }

        private FormDefinition DownloadFormDef(string formId)
        {
            try
            {
                var webClient = new WebClient();
                webClient.Headers["x-api-key"] = AuthApiKey;
                webClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                webClient.Headers[HttpRequestHeader.Accept] = "application/json";

                var raw = string.Empty;
                try
                {
                    var url = FormsServiceUrl.TrimEnd('/') + "/";
                    raw = webClient.DownloadString(url + "formdefinition/" + formId);
                }
                catch (WebException e)
                {
                    // A 404 yields null, which GetFormDefinition returns without caching.
                    if (((HttpWebResponse)e.Response).StatusCode == HttpStatusCode.NotFound)
                    {
                        return null;
                    }
                    if (e.Status != WebExceptionStatus.Success)
                    {
                        var response = e.Response as HttpWebResponse;
                        // A status that HandleRestError rejects throws a RestException, which the
                        // outer catch wraps in FormsServiceException; for example, a 500 produces
                        // a FormsServiceException whose inner RestException names the form and the
                        // status.
                        HandleRestError(response.StatusCode, formId);
                    }
                }
                return FormDefinition.Deserialize(raw);
            }
            catch (Exception e)
            {
                var errorMessage = string.Format("An exception occurred downloading the form {0}", formId);
                throw new FormsServiceException(errorMessage, e);
            }
        }

        private void HandleRestError(HttpStatusCode statusCode, string formName)
        {
            if (statusCode == HttpStatusCode.NotFound)
            {
                throw new RestException(string.Format("The form {0} could not be found", formName));
            }
            if (statusCode != HttpStatusCode.OK)
            {
                throw new RestException(string.Format("A communication error occurred while trying to retrieve the form {0}, status code: {1}", formName, statusCode));
            }
        }

        internal class FormDefRecord
        {
            /// <summary>
            /// Stamps the record with the current local time, which CheckCacheTimeout compares
            /// against.
            /// </summary>
            public FormDefRecord(FormDefinition formDef)
                : this(formDef, DateTime.Now)
            {
            }

            public FormDefRecord(FormDefinition formDef, DateTime retrievedOn)
            {
                FormDef = formDef;
                RetrievedOn = retrievedOn;
            }

            /// <summary> Gets the retrieved FormDef.</summary>
            public FormDefinition FormDef { get; private set; }

            /// <summary> Gets the date/time the FormDef was retrieved.</summary>
            public DateTime RetrievedOn { get; private set; }
        }
    }
}
