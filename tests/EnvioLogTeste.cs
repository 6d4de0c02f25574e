/*
 * Runs one send inside the test process and reads the e-mail it leaves in the pickup folder. One
 * test checks the recipients, a subject with the current pt-BR month, the lines for an unsupported
 * model and an unreachable printer, and that the month is saved in the INI and in mesRef. The
 * other makes delivery fail and checks that the month stays unsaved and horaEnvio becomes the next
 * hour.
 */
using System;
using System.Globalization;
using System.IO;
using CamadaMetadados;
using Principal;
using Xunit;

namespace Testes
{
    public class EnvioLogTeste
    {
        /// <summary>
        /// The lowercase pt-BR month name, such as "dezembro", computed once when the class loads.
        /// </summary>
        private static readonly string Mes = new CultureInfo("pt-BR").DateTimeFormat.GetMonthName(DateTime.Now.Month);

        [Fact]
        public void RelatorioVaiParaTodosOsEnderecosEGravaOMes()
        {
            // Nothing listens on port 1 of loopback, so the MFC is reported as off or out of the
            // network.
            string pasta = Auxiliar.PreparaEnvio("a@mail.example,b@mail.example,c@mail.example", "EPSON-L3150,127.0.0.1:1,MFC-8512DN,127.0.0.1:1");

            Auxiliar.RodaEnvioLog();

            string email = Auxiliar.Email(pasta);
            Assert.Contains("To: a@mail.example, b@mail.example, c@mail.example\r\n", email);
            Assert.Contains("Subject: Envio de contadores | Cliente Teste | " + Mes + "/" + DateTime.Now.Year, email);
            Assert.Contains("A impressora de modelo EPSON-L3150 (127.0.0.1:1) não é suportada", email);
            Assert.Contains("MFC-8512DN (127.0.0.1:1). Impressora desligada ou fora de rede.", email);
            Assert.Equal(Mes, new INIFile(Servidor.RalteNexIni).Read("DIV", "Mes", string.Empty));
            Assert.Equal(Mes, Servidor.mesRef);
        }

        [Fact]
        public void FalhaNaEntregaNaoGravaOMesEAdiaAHora()
        {
            string pasta = Auxiliar.PreparaEnvio("a@mail.example", "EPSON-L3150,127.0.0.1:1");
            // The pickup folder does not exist, so the stub's SmtpClient send throws.
            Environment.SetEnvironmentVariable("SES_PICKUP_DIRECTORY", Path.Combine(pasta, "inexistente"));

            Auxiliar.RodaEnvioLog();

            Assert.Equal("padrão", new INIFile(Servidor.RalteNexIni).Read("DIV", "Mes", "padrão"));
            Assert.Equal(string.Empty, Servidor.mesRef);
            // For example, a run at 14:30 must leave horaEnvio at 15.
            Assert.Equal(DateTime.Now.AddHours(1).Hour, Servidor.horaEnvio);
        }
    }
}
