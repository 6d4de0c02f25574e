using System.IO;
using System.Linq;
using Xunit;

namespace Testes
{
    public class ImpressoraTeste
    {
        private static string Le(string pastaImpressora, string modelos)
        {
            int porta;
            System.Diagnostics.Process impressora = Auxiliar.IniciaImpressora(pastaImpressora, out porta);
            try
            {
                string pasta = Auxiliar.PreparaEnvio("impressao@mail.example",
                    string.Join(",", modelos.Split(',').Select(modelo => modelo + ",127.0.0.1:" + porta)));
                Auxiliar.RodaEnvioLog();
                return Auxiliar.Email(pasta);
            }
            finally
            {
                impressora.Kill();
            }
        }

        [Fact]
        public void RelatorioTrazOsContadoresEPecasDasPaginasDasImpressoras()
        {
            string email = Le(Path.Combine(Auxiliar.PastaDosBinarios, "impressora"), "MFC-8512DN,HP-M602");

            Assert.Contains("<h1>Impressora: MFC-8512DN</h1>Serial nº: E71830K2N415627<br>Contador P&B: 48213<br><b>Contador Total: 48213</b>", email);
            Assert.Contains("Cilindro: 62%<br>Fusor: 76%<br>Kit de Alimentação de Papel MP: 97%<br>Kit de Alimentação de Papel 1: 90%", email);
            Assert.Contains("<h1>Impressora: HP-M602</h1>Serial nº: CNDCJ8T0Q4<br>Contador P&B: 215904<br><b>Contador Total: 215904</b>", email);
            // No line of the report may carry the "ATENÇÃO" warning.
            Assert.DoesNotContain("ATENÇÃO", email);
        }

        [Fact]
        public void RicohSubtraiAsCopiasESomaAsDigitalizacoes()
        {
            // Copies serve.py into a fresh folder and writes the two Ricoh status pages under it.
            string pasta = Auxiliar.PastaTemporaria();
            File.Copy(Path.Combine(Auxiliar.PastaDosBinarios, "impressora", "serve.py"), Path.Combine(pasta, "serve.py"));
            string status = Directory.CreateDirectory(Path.Combine(pasta, "web/guest/br/websys/status")).FullName;
            // Every cell is "-" except the ones the assertions use: total 50000, copies 12000,
            // scanned P&B 3400, scanned color 560, A3 700 and duplex 9100.
            string[] contador = Enumerable.Repeat("-", 162).ToArray();
            contador[31] = "50000";
            contador[43] = "12000";
            contador[108] = "3400";
            contador[113] = "560";
            contador[156] = "700";
            contador[161] = "9100";
            string[] configuracao = Enumerable.Repeat("-", 76).ToArray();
            // The serial number is the 76th cell of the configuration page.
            configuracao[75] = "W913P200417";
            File.WriteAllText(Path.Combine(status, "getUnificationCounter.cgi"), "<table><tr><td>" + string.Join("</td><td>", contador) + "</td></tr></table>");
            File.WriteAllText(Path.Combine(status, "configuration.cgi"), "<table><tr><td>" + string.Join("</td><td>", configuracao) + "</td></tr></table>");

            string email = Le(pasta, "RICOH-MP2501");

            // P&B is the total minus the copies: 50000 - 12000 = 38000.
            Assert.Contains("Serial nº: W913P200417<br>Contador P&B: 38000<br>Contador Cópias P&B: 12000<br>", email);
            Assert.Contains("<b>Contador A3: 700</b><br><b>Contador Duplex: 9100</b><br><b>Contador Total: 50000</b>", email);
            // The scan total is the sum of P&B and color: 3400 + 560 = 3960.
            Assert.Contains("<b>P&B: 3400</b><br><b>Cor: 560</b><br><b>Total: 3960</b>", email);
        }
    }
}
