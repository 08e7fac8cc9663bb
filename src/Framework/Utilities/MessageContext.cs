using System.Collections.Generic;

namespace NORLETEC.Framework.Utilities
{
    /// <summary>
    /// Message context.
    /// </summary>
    internal class MessageContext
    {
        /// <summary>
        /// Initializes a new instance of the MessageContext class.
        /// </summary>
        public MessageContext()
        {
            // Every string defaults to empty rather than null, so EmailService can test them with
            // IsNullOrEmpty without extra null checks.
            SmtpHost = string.Empty;
            SendFrom = string.Empty;
            SendTo = string.Empty;
            ReplyTo = string.Empty;
            SendCc = string.Empty;
            SendBcc = string.Empty;
            Subject = string.Empty;
            // An empty array means no attachments, and EmailService iterates it without a null
            // check.
            AttachmentFilenames = new string[0];
            Body = string.Empty;
            IsHtml = false;
            // An empty dictionary means no extra headers, and EmailService iterates it without a
            // null check.
            Headers = new Dictionary<string, string>();
            // Authentication and SSL are used only when both Username and Password are nonempty.
            Username = string.Empty;
            Password = string.Empty;
            AuthenticationType = string.Empty;
            // Port 0 means the port is not set, and EmailService then keeps SmtpClient's default.
            Port = 0;
        }

        /// <summary>
        /// Gets or sets the port that the SMTP client will use.
        /// </summary>
        public int Port { get; set; }

        /// <summary>
        /// Gets or sets the host of the SMTP server used to send the message.
        /// </summary>
        public string SmtpHost { get; set; }

        /// <summary>
        /// Gets or sets the username of the authenticating user.
        /// </summary>
        public string Username { get; set; }

        /// <summary>
        /// Gets or sets the password of the authenticating user.
        /// </summary>
        public string Password { get; set; }

        /// <summary>
        /// Gets or sets the type of authentication used
        /// to send the message.
        /// </summary>
        public string AuthenticationType { get; set; }

        /// <summary>
        /// Gets or sets the send from email address.
        /// </summary>
        public string SendFrom { get; set; }

        /// <summary>
        /// Gets or sets one or more email addresses the message will be sent to.
        /// </summary>
        public string SendTo { get; set; }

        /// <summary>
        /// Gets or sets the email address where replies should be sent to.
        /// </summary>
        public string ReplyTo { get; set; }

        /// <summary>
        /// Gets or sets one or more email addresses where carbon copies
        /// should be sent to.
        /// </summary>
        public string SendCc { get; set; }

        /// <summary>
        /// Gets or sets one or more email addresses where blind carbon copies
        /// should be sent to.
        /// </summary>
        public string SendBcc { get; set; }

        /// <summary>
        /// Gets or sets the email message's subject.
        /// </summary>
        public string Subject { get; set; }

        /// <summary>
        /// Gets or sets the email message's body.
        /// </summary>
        public string Body { get; set; }

        /// <summary>
        /// Gets or sets whether the message body is in html.
        /// </summary>
        public bool IsHtml { get; set; }

        /// <summary>
        /// Gets or sets the attachment filenames.
        /// </summary>
        public string[] AttachmentFilenames { get; set; }

        /// <summary>
        /// Gets or sets any email headers that should be added.
        /// </summary>
        public IDictionary<string, string> Headers { get; set; }
    }
}
