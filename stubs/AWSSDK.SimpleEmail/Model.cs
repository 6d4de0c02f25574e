// Substituto (stand-in) do Amazon SES: os tipos de pedido e resposta que EnviadorAmazon usa.
using System.Collections.Generic;

namespace Amazon.SimpleEmail.Model
{
    public class SendEmailRequest
    {
        public string Source { get; set; }
        public List<string> ReplyToAddresses { get; set; }
        public Destination Destination { get; set; }
        public Message Message { get; set; }
    }

    /// <summary>
    /// No CcAddresses here, unlike the SDK's Destination.
    /// </summary>
    public class Destination
    {
        public List<string> ToAddresses { get; set; }
        public List<string> BccAddresses { get; set; }
    }

    public class Message
    {
        public Content Subject { get; set; }
        public Body Body { get; set; }
    }

    public class Body
    {
        public Content Html { get; set; }
        public Content Text { get; set; }
    }

    public class Content
    {
        public Content()
        {
        }

        public Content(string data)
        {
            Data = data;
        }

        public string Charset { get; set; }
        public string Data { get; set; }
    }

    /// <summary>
    /// Empty here, unlike the SDK response, which carries a MessageId.
    /// </summary>
    public class SendEmailResponse
    {
    }
}
