/*
 * Sends one message through the Amazon Simple Email Service SDK and reports the outcome as a
 * string instead of throwing. Enviar builds a SendEmailRequest from a fixed sender, the given
 * recipients and an optional reply-to list. It puts the same text into both the HTML and the
 * plain-text parts in UTF-8. The message goes out through a client for the US East 1 region, which
 * is disposed when the call ends.
 */
using Amazon;
using Amazon.Runtime;
using Amazon.SimpleEmail;
using Amazon.SimpleEmail.Model;
using System.Collections.Generic;
using System.Net.Mail;

namespace Principal
{
    class EnviadorAmazon
    {
        /// <summary>
        /// Enviar
        /// </summary>
        /// <param name="assunto">assunto</param>
        /// <param name="mensagem">Mensagem</param>
        /// <param name="destinatarios">destinatarios</param>
        /// <param name="responderPara">endereços de resposta (reply-to)</param>
        /// <returns>Retorna 'OK' caso seja enviado com sucesso, caso contrario retorno a exceção ocorrida.</returns>
        public string Enviar(string assunto, string mensagem, List<MailAddress> destinatarios, List<MailAddress> responderPara)
        {
            // Blind-copy list; nothing fills it, so the request always carries an empty Bcc list.
            List<MailAddress> cco = new List<MailAddress>();

            string remetente = "Monitor Alertas<alertas@mail.example>";
            // A non-null reply-to list gets a fixed extra address appended to the caller's own
            // list object; null leaves ReplyToAddresses null in the request.
            if (responderPara != null)
                responderPara.Add(new MailAddress("impressao@mail.example"));

            var credenciais = new BasicAWSCredentials("YOUR_AWS_ACCESS_KEY_ID", "YOUR_AWS_SECRET_ACCESS_KEY");
            using (var Cliente = new AmazonSimpleEmailServiceClient(credenciais, RegionEndpoint.USEast1))
            {
                var Request = new SendEmailRequest()
                {
                    Source = remetente,
                    ReplyToAddresses = responderPara != null ? responderPara.ConvertAll(obj => obj.Address) : null,
                    Destination = new Destination()
                    {
                        ToAddresses = destinatarios.ConvertAll(obj => obj.Address),
                        BccAddresses = cco.ConvertAll(obj => obj.Address)
                    },
                    Message = new Message()
                    {
                        Subject = new Content(assunto),
                        Body = new Body()
                        {
                            Html = new Content()
                            {
                                Charset = "UTF-8",
                                Data = mensagem
                            },
                            Text = new Content()
                            {
                                Charset = "UTF-8",
                                Data = mensagem
                            }
                        }
                    }
                };
                // Only the send is guarded here; an error while building the request, such as a
                // null destinatarios, reaches the caller as an exception.
                try
                {
                    Cliente.SendEmail(Request);
                    return "OK";
                }
                catch (System.Exception e)
                {
                    // Callers test for exactly "OK"; any failed send comes back as text prefixed
                    // with "ERRO:" followed by the exception message.
                    return "ERRO:" + e.Message;
                }
            }

        }
    }
}
