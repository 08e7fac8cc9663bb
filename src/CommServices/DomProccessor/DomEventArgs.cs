/*
 * Gives event handlers the id of the element that raised a DOM event and the browser's own event
 * object.
 */
using System;

using mshtml;

namespace NORLETEC.CommServices.DomProccessor
{
    internal class DomEventArgs : EventArgs
    {
        public DomEventArgs(string elementId, IHTMLEventObj eventObj)
        {
            ElementId = elementId;
            EventObj  = eventObj;
        }

        public string ElementId { get; private set; }
        public IHTMLEventObj EventObj { get; private set; }
    }
}
