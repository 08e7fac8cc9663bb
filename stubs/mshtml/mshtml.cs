// Stand-in for the mshtml interop assembly (Microsoft.mshtml): the interface declarations of the
// browser's document object model that DomEventProcessor uses, and only the members it calls.
// Mono's WebBrowser has no engine, so nothing here is ever implemented by a live document.
namespace mshtml
{
    public interface IHTMLDocument2
    {
        IHTMLWindow2 parentWindow { get; }
    }

    public interface IHTMLWindow2
    {
        IHTMLEventObj @event { get; }
    }

    public interface HTMLWindow2 : IHTMLWindow2
    {
    }

    public interface IHTMLEventObj
    {
        string type { get; }
        IHTMLElement srcElement { get; }
    }

    public interface IHTMLElement
    {
        string id { get; }
    }
}
