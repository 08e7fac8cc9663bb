/*
 * Declares sending one email either from separate host, sender, recipient, subject and body
 * values, optionally with a dictionary of string tokens, or from a single MessageContext.
 */
using System.Collections.Generic;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Email service.
    /// </summary>
    internal interface IEmailService
    {
        void Send(string smtpHost, string sendFrom, string sendTo, string sendCc, string sendBcc, string subject, string body, bool isHtml);

        void Send(string smtpHost, string sendFrom, string sendTo, string sendCc, string sendBcc, string subject, string body, bool isHtml, IDictionary<string, string> tokens);

        void Send(MessageContext messageContext);
    }
}
