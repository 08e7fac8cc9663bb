/*
 * Routes mshtml DOM events from a WinForms WebBrowser to registered .NET handlers. Initialize must
 * be called first to attach the browser. RegisterEvent stores handlers in a map keyed by event
 * type and element id, then assigns this object to the document's matching on-event property. When
 * the event fires, the browser calls DispatchDefault, which reads the window's current event,
 * rebuilds the key and invokes the stored handlers.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using mshtml;

namespace NORLETEC.CommServices.DomProccessor
{
    internal class DomEventProcessor
    {
        private readonly IDictionary<DomEventKey, DomEventHandlerFx> _eventsMap =
            new Dictionary<DomEventKey, DomEventHandlerFx>(DomEventKey.Empty);

        private WebBrowser _webBrowser;

        protected IHTMLDocument2 Document
        {
            get { return _webBrowser.Document.DomDocument as IHTMLDocument2; }
        }

        #region Programmatikcally called

        public void Initialize(WebBrowser webBrowser)
        {
            _webBrowser = webBrowser;
        }

        public void RegisterEvent(DomEvent eventType, string elementId, DomEventHandlerFx handler)
        {
            var key = new DomEventKey {Type = eventType, ElementId = elementId};

            if (_eventsMap.ContainsKey(key))
            {
                // A second registration for the same type and id chains the handlers into one
                // multicast delegate, and they run in the order they were added.
                _eventsMap[key] = (DomEventHandlerFx) Delegate.Combine(_eventsMap[key], handler);
            }
            else
            {
                _eventsMap.Add(key, handler);
            }

            SetEventValue(eventType);
        }

        public void ClearEvents()
        {
            _eventsMap.Clear();
        }

        private void SetEventValue(DomEvent eventType)
        {
            // The property name is built from the enum name, so a member named click would look up
            // onclick. If the document type has no such property, nothing is hooked and no error
            // is raised.
            PropertyInfo pi = Document.GetType().GetProperty("on" + Enum.GetName(typeof (DomEvent), eventType));

            if (null != pi)
                pi.SetValue(Document, this, null);
        }

        #endregion

        #region Invoked by browser as events are fired

        [DispId(0)]
        public void DispatchDefault()
        {
            var window = Document.parentWindow as HTMLWindow2;

            string eventType = window.@event.type;
            string elementId = window.@event.srcElement.id;

            DomEvent type;
            try
            {
                // Enum.Parse is case-sensitive here, so the browser's event type string must match
                // a DomEvent member name exactly.
                type = (DomEvent) Enum.Parse(typeof (DomEvent), eventType);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Unknown event type.", ex);
            }

            var key = new DomEventKey {Type = type, ElementId = elementId};

            // Events on elements that have no registration for this type are ignored.
            if (_eventsMap.ContainsKey(key))
                _eventsMap[key](this, new DomEventArgs(elementId, window.@event));
        }

        #endregion
    }
}
