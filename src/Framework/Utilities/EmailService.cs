using System.Collections.Generic;
using System.Net;
using System.Net.Mail;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Email service.
    /// </summary>
    internal class EmailService : IEmailService
    {
        /// <summary>
        /// Sends an email message.
        /// </summary>
        /// <param name="smtpHost">The SMTP host.</param>
        /// <param name="sendFrom">The send from email address.</param>
        /// <param name="sendTo">The send to email address.</param>
        /// <param name="sendCc">The carbon copy email addresses.</param>
        /// <param name="sendBcc">The blind carbon copy email addresses.</param>
        /// <param name="subject">The email subject.</param>
        /// <param name="body">The email body.</param>
        /// <param name="isHtml">If true, the body is in html.</param>
        public void Send(string smtpHost, string sendFrom, string sendTo, string sendCc, string sendBcc, string subject, string body, bool isHtml)
        {
            // This overload leaves Port, credentials, ReplyTo, attachments and headers at their
            // MessageContext defaults, so the message is sent without authentication on
            // SmtpClient's default port.
            var messageContext = new MessageContext()
            {
                SmtpHost = smtpHost,
                SendFrom = sendFrom,
                SendTo = sendTo,
                SendCc = sendCc,
                SendBcc = sendBcc,
                Subject = subject,
                Body = body,
                IsHtml = isHtml
            };

            Send(messageContext);
        }

        /// <summary>
        /// Sends an email message but allows the use of
        /// variable tokens in the subject and body.
        /// </summary>
        /// <param name="smtpHost">The SMTP host.</param>
        /// <param name="sendFrom">The send from email address.</param>
        /// <param name="sendTo">The send to email address.</param>
        /// <param name="sendCc">The carbon copy email addresses.</param>
        /// <param name="sendBcc">The blind carbon copy email addresses.</param>
        /// <param name="subject">The email subject.</param>
        /// <param name="body">The email body.</param>
        /// <param name="isHtml">If true, the body is in html.</param>
        /// <param name="tokens">The subject and body tokens.</param>
        public void Send(string smtpHost, string sendFrom, string sendTo, string sendCc, string sendBcc, string subject, string body, bool isHtml, IDictionary<string, string> tokens)
        {
            // Update the subject and body tokens.
            foreach (var token in tokens.Keys)
            {
                // Tokens are written as %name% and matched case-sensitively. For example, token
                // "user" with value "Ann" turns "Hi %user%" into "Hi Ann". A null subject or body
                // throws here.
                subject = subject.Replace(string.Format(System.Globalization.CultureInfo.CurrentCulture, "%{0}%", token), tokens[token]);
                body = body.Replace(string.Format(System.Globalization.CultureInfo.CurrentCulture, "%{0}%", token), tokens[token]);
            }

            // Change the '%br%' tokens to actual break codes.
            if (isHtml)
            {
                // This runs after the token loop, so a token value that contains %br% also becomes
                // a line break.
                body = body.Replace("%br%", "<br>");
            }
            else
            {
                body = body.Replace("%br%", System.Environment.NewLine);
            }

            var messageContext = new MessageContext()
            {
                SmtpHost = smtpHost,
                SendFrom = sendFrom,
                SendTo = sendTo,
                SendCc = sendCc,
                SendBcc = sendBcc,
                Subject = subject,
                Body = body,
                IsHtml = isHtml
            };

            Send(messageContext);
        }

        /// <summary>
        /// Breaks up a line of email addresses if needed.
        /// </summary>
        /// <param name="addressLine">The line of email addresses.</param>
        /// <param name="addressCollection">The email address collection -- either Cc or Bcc.</param>
        private void AddAddresses(string addressLine, ICollection<MailAddress> addressCollection)
        {
            // Simply return if the address doesn't exist.
            if (string.IsNullOrEmpty(addressLine))
            {
                return;
            }

            // Check if there is more than one email and split.
            if (addressLine.Contains(";"))
            {
                if (addressLine.Trim().Length > 0)
                {
                    // An empty entry (a list ending in ';' or holding ";;") names no address and is skipped.
                    foreach (var address in addressLine.Split(';'))
                    {
                        // Each non-blank entry is parsed by MailAddress, and an invalid one throws
                        // FormatException, which aborts the whole send. Only ';' separates
                        // entries.
                        if (address.Trim().Length > 0) addressCollection.Add(new MailAddress(address));
                    }
                }
            }
            else if (!string.IsNullOrEmpty(addressLine))
            {
                addressCollection.Add(new MailAddress(addressLine));
            }
        }

        /// <summary>
        /// Sends the mail message.
        /// </summary>
        /// <param name="messageContext">The message context.</param>
        public void Send(MessageContext messageContext)
        {
            // Only the host is checked up front; an empty SendFrom fails later, when MailAddress
            // is built.
            if (string.IsNullOrEmpty(messageContext.SmtpHost))
            {
                throw new System.ArgumentException("SmtpHost is required");
            }

            using (var message = new MailMessage())
            {
                var smtpClient = new SmtpClient();
                smtpClient.Host = messageContext.SmtpHost;
                // A port of 0 is the MessageContext default and keeps SmtpClient's own port.
                if (messageContext.Port != 0) smtpClient.Port = messageContext.Port;

                // Do they want to use authentication?
                if (!string.IsNullOrEmpty(messageContext.Username) && !string.IsNullOrEmpty(messageContext.Password))
                {
                    // Credentials are used only when both Username and Password are set, and SSL
                    // is switched on only in that case as well.
                    smtpClient.UseDefaultCredentials = false;
                    smtpClient.Credentials = new NetworkCredential(messageContext.Username, messageContext.Password);
                    smtpClient.EnableSsl = true;
                }

                message.From = new MailAddress(messageContext.SendFrom);
                AddAddresses(messageContext.SendTo, message.To);
                AddAddresses(messageContext.SendCc, message.CC);
                AddAddresses(messageContext.SendBcc, message.Bcc);

                // Add the file attachments.
                foreach (var file in messageContext.AttachmentFilenames)
                {
                    // Each Attachment opens its file, and disposing the message at the end of the
                    // using block releases those files.
                    message.Attachments.Add(new Attachment(file));
                }

                // Add message headers.
                AddHeaders(message, messageContext.Headers);

                message.Subject = messageContext.Subject;
                message.Body = messageContext.Body;
                message.IsBodyHtml = messageContext.IsHtml;

                if (!string.IsNullOrEmpty(messageContext.ReplyTo))
                {
                    message.ReplyTo = new MailAddress(messageContext.ReplyTo);
                }

                // A lease timeout of 0 makes the ServicePoint drop its connection after use rather
                // than reuse it.
                try { smtpClient.ServicePoint.ConnectionLeaseTimeout = 0; } catch (System.NotImplementedException) { } // Mono has no SmtpClient.ServicePoint
                smtpClient.Send(message);
            }
        }

        /// <summary>
        /// Add headers to the MailMessage
        /// </summary>
        /// <param name="message">MailMessage</param>
        /// <param name="headers">IDictionary<string,string> of headers to add</param>
        private void AddHeaders(MailMessage message, IDictionary<string, string> headers)
        {
            // Headers and AttachmentFilenames must not be null. The MessageContext constructor
            // supplies an empty dictionary and an empty array.
            foreach (var currentHeader in headers)
            {
                message.Headers.Add(currentHeader.Key, currentHeader.Value);
            }
        }
    }
}
