/*
 * Extension methods that read or write an attribute of an element in a WebBrowser's loaded
 * document, found by id. The value helpers go through the attribute helpers with the attribute
 * name "value". A missing element raises InvalidOperationException instead of returning null or
 * being skipped.
 */
using System;
using System.Windows.Forms;

namespace NORLETEC.CommServices.Controls
{
	internal static class WebBrowserExtensions
	{
        public static string GetElementValue(this WebBrowser browser, string elementId)
        {
            return GetAttribute(browser, elementId, "value");
        }

        public static string GetAttribute(this WebBrowser browser, string elementId, string attribute)
        {
            // If the browser has no document yet, Document is null and this line fails before the
            // id check runs.
            var element = browser.Document.GetElementById(elementId);

            if (null == element)
                throw new InvalidOperationException(string.Format("Unable to find element in document with id of '{0}'.", elementId));

            return element.GetAttribute(attribute);
        }


        public static void SetElementValue(this WebBrowser browser, string elementId, string value)
        {
            SetAttribute(browser, elementId, "value", value);
        }

        public static void SetAttribute(this WebBrowser browser, string elementId, string attribute, string value)
        {
            var element = browser.Document.GetElementById(elementId);

            if (null == element)
                throw new InvalidOperationException(string.Format("Unable to find element in document with id of '{0}'.", elementId));

            element.SetAttribute(attribute, value);
        }
	}
}
