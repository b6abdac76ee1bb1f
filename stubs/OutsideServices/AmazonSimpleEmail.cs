// Stand-in for the AWS SDK's Amazon Simple Email Service client (the subset the connector calls):
// sent mail lands as .eml files in %TEMP%/stub-ses-outbox, verified addresses in %TEMP%/stub-ses-verified.txt.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;

namespace Amazon.Runtime
{
    /// <summary>
    /// Unlike the real AWS SDK, SendEmail here writes the message to a local .eml file and does not
    /// require Source to be a verified sender identity, so any non-empty sender is accepted.
    /// </summary>
    public class AmazonServiceException : Exception
    {
        public AmazonServiceException(string message) : base(message) { }
        public AmazonServiceException(string message, Exception inner) : base(message, inner) { }
    }
}

namespace Amazon
{
    public static class AWSClientFactory
    {
        public static AmazonSimpleEmailServiceClient CreateAmazonSimpleEmailServiceClient(string accessKeyId, string secretKey)
        {
            return new AmazonSimpleEmailServiceClient(accessKeyId, secretKey);
        }
    }
}

namespace Amazon.SimpleEmail
{
    public class AmazonSimpleEmailServiceException : Runtime.AmazonServiceException
    {
        public AmazonSimpleEmailServiceException(string message) : base(message) { }
        public AmazonSimpleEmailServiceException(string message, Exception inner) : base(message, inner) { }
    }

    public class AmazonSimpleEmailServiceConfig
    {
        public string ServiceURL { get; set; }
    }

    public class AmazonSimpleEmailServiceClient : IDisposable
    {
        static readonly string Outbox = Path.Combine(Path.GetTempPath(), "stub-ses-outbox");
        static readonly string VerifiedFile = Path.Combine(Path.GetTempPath(), "stub-ses-verified.txt");

        // Credentials and endpoint are kept but not checked: there is no service to sign in to.
        public AmazonSimpleEmailServiceClient(string accessKeyId, string secretKey, AmazonSimpleEmailServiceConfig config)
        {
            AccessKeyId = accessKeyId;
            Config = config ?? new AmazonSimpleEmailServiceConfig();
        }

        public AmazonSimpleEmailServiceClient(string accessKeyId, string secretKey) : this(accessKeyId, secretKey, null) { }

        public string AccessKeyId { get; private set; }
        public AmazonSimpleEmailServiceConfig Config { get; private set; }

        // Holds no connection, so there is nothing to release.
        public void Dispose() { }

        public SendEmailResponse SendEmail(SendEmailRequest request)
        {
            if (request == null || string.IsNullOrWhiteSpace(request.Source))
                throw new AmazonSimpleEmailServiceException("Missing required parameter: Source.");
            List<string> to = request.Destination == null || request.Destination.ToAddresses == null ? new List<string>()
                : request.Destination.ToAddresses.Where(a => !string.IsNullOrWhiteSpace(a)).ToList();
            if (to.Count == 0)
                throw new AmazonSimpleEmailServiceException("Missing required parameter: Destination.ToAddresses.");
            Message msg = request.Message ?? new Message();
            var text = new StringBuilder();
            text.Append("From: ").Append(request.Source).Append("\r\n");
            text.Append("To: ").Append(string.Join(", ", to)).Append("\r\n");
            text.Append("Subject: ").Append(msg.Subject == null ? "" : msg.Subject.Data).Append("\r\n\r\n");
            text.Append(msg.Body == null || msg.Body.Text == null ? "" : msg.Body.Text.Data);
            string id = Guid.NewGuid().ToString("N");
            Directory.CreateDirectory(Outbox);
            File.WriteAllText(Path.Combine(Outbox, id + ".eml"), text.ToString());
            return new SendEmailResponse { MessageId = id };
        }

        public VerifyEmailAddressResponse VerifyEmailAddress(VerifyEmailAddressRequest request)
        {
            string address = request == null ? null : request.EmailAddress;
            if (string.IsNullOrWhiteSpace(address))
                throw new AmazonSimpleEmailServiceException("Missing required parameter: EmailAddress.");
            // The address counts as verified at once, while the real service first mails a
            // confirmation link and lists the address only after that link is followed.
            File.AppendAllText(VerifiedFile, address.Trim() + Environment.NewLine);
            return new VerifyEmailAddressResponse();
        }

        public ListVerifiedEmailAddressesResponse ListVerifiedEmailAddresses(ListVerifiedEmailAddressesRequest request)
        {
            var list = !File.Exists(VerifiedFile) ? new List<string>()
                : File.ReadAllLines(VerifiedFile).Select(l => l.Trim()).Where(l => l.Length > 0).Distinct(StringComparer.OrdinalIgnoreCase).ToList();
            return new ListVerifiedEmailAddressesResponse { VerifiedEmailAddresses = list };
        }
    }
}

namespace Amazon.SimpleEmail.Model
{
    public class Destination { public List<string> ToAddresses { get; set; } = new List<string>(); }

    public class Content
    {
        public Content() { }
        public Content(string data) { Data = data; }
        public string Data { get; set; }
    }

    public class Body { public Content Text { get; set; } }

    public class Message
    {
        public Message() { }
        public Message(Content subject, Body body) { Subject = subject; Body = body; }
        public Content Subject { get; set; }
        public Body Body { get; set; }
    }

    public class SendEmailRequest
    {
        public SendEmailRequest() { }
        public SendEmailRequest(string source, Destination destination, Message message)
        {
            Source = source; Destination = destination; Message = message;
        }
        public string Source { get; set; }
        public Destination Destination { get; set; }
        public Message Message { get; set; }
    }

    public class SendEmailResponse { public string MessageId { get; set; } }
    public class VerifyEmailAddressRequest { public string EmailAddress { get; set; } }
    public class VerifyEmailAddressResponse { }
    public class ListVerifiedEmailAddressesRequest { }
    public class ListVerifiedEmailAddressesResponse { public List<string> VerifiedEmailAddresses { get; set; } = new List<string>(); }
}
