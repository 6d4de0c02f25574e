// Substituto (stand-in) do Amazon SES: o pacote AWSSDK.SimpleEmail não é servido aqui.
// Só o que EnviadorAmazon usa. SendEmail entrega a mensagem de verdade, com System.Net.Mail,
// como um arquivo .eml na pasta indicada pela variável de ambiente SES_PICKUP_DIRECTORY.
// Credenciais e região são recebidas e não são verificadas.
using System;
using System.Collections.Generic;
using System.Net.Mail;
using System.Text;
using Amazon.Runtime;
using Amazon.SimpleEmail.Model;

namespace Amazon.SimpleEmail
{
    public class AmazonSimpleEmailServiceClient : IDisposable
    {
        public AmazonSimpleEmailServiceClient(AWSCredentials credentials, RegionEndpoint region)
        {
        }

        /// <summary>
        /// Grava a mensagem na pasta de SES_PICKUP_DIRECTORY; qualquer falha lança uma exceção.
        /// </summary>
        public SendEmailResponse SendEmail(SendEmailRequest request)
        {
            string pasta = Environment.GetEnvironmentVariable("SES_PICKUP_DIRECTORY");
            if (string.IsNullOrEmpty(pasta))
                throw new InvalidOperationException("SES_PICKUP_DIRECTORY não definida.");

            using (MailMessage mensagem = new MailMessage())
            {
                mensagem.From = new MailAddress(request.Source);
                foreach (string endereco in request.Destination.ToAddresses)
                    mensagem.To.Add(endereco);
                foreach (string endereco in request.Destination.BccAddresses)
                    mensagem.Bcc.Add(endereco);
                foreach (string endereco in request.ReplyToAddresses ?? new List<string>())
                    mensagem.ReplyToList.Add(endereco);

                Content assunto = request.Message.Subject;
                mensagem.Subject = assunto.Data;
                mensagem.SubjectEncoding = Codificacao(assunto);

                Body corpo = request.Message.Body;
                mensagem.IsBodyHtml = true;
                mensagem.Body = corpo.Html.Data;
                mensagem.BodyEncoding = Codificacao(corpo.Html);
                mensagem.AlternateViews.Add(AlternateView.CreateAlternateViewFromString(
                    corpo.Text.Data, Codificacao(corpo.Text), "text/plain"));

                using (SmtpClient smtp = new SmtpClient())
                {
                    smtp.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
                    smtp.PickupDirectoryLocation = pasta;
                    smtp.Send(mensagem);
                }
            }
            return new SendEmailResponse();
        }

        private static Encoding Codificacao(Content conteudo)
        {
            return string.IsNullOrEmpty(conteudo.Charset) ? Encoding.UTF8 : Encoding.GetEncoding(conteudo.Charset);
        }

        public void Dispose()
        {
        }
    }
}
