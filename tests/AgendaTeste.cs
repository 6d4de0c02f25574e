using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using CamadaMetadados;
using Xunit;

namespace Testes
{
    public class AgendaTeste
    {
        [Fact]
        public void ConsoleEnviaORelatorioNoHorarioEUmaVezSoNoMes()
        {
            string pasta = Auxiliar.PastaTemporaria();
            // Copies the program and its libraries into a fresh folder, where the test then writes
            // its own RalteNex.ini.
            foreach (string arquivo in new[] { "Principal.exe", "CamadaMetadados.dll", "CamadaMetadados.dll.config", "libkernel32.so",
                "HtmlAgilityPack.dll", "AWSSDK.Core.dll", "AWSSDK.SimpleEmail.dll" })
                File.Copy(Path.Combine(Auxiliar.PastaDosBinarios, arquivo), Path.Combine(pasta, arquivo));
            int porta;
            Process impressora = Auxiliar.IniciaImpressora(Path.Combine(Auxiliar.PastaDosBinarios, "impressora"), out porta);
            // Mes is empty, so no month counts as sent yet, and both DiaEnvio=1 and HoraEnvio=0
            // are earlier than the faked day and hour.
            File.WriteAllText(Path.Combine(pasta, "RalteNex.ini"), "[DIV]\nEmails=impressao@mail.example\nImpressoras=HP-M602,127.0.0.1:" + porta +
                "\nCliente=Agenda\nMes=\nDiaEnvio=1\nHoraEnvio=0\n");
            string pastaLog = Auxiliar.PastaTemporaria();
            string pastaEmails = Auxiliar.PastaTemporaria();
            Stopwatch relogio = Stopwatch.StartNew();
            // Meio-dia de uma segunda-feira de dezembro; o faketime roda o mono como processo filho.
            Process faketime = Auxiliar.Inicia("faketime", "-f \"@2026-12-14 12:00:00\" mono " + Path.Combine(pasta, "Principal.exe"), pastaLog, pastaEmails);
            // Linux lists the child PIDs of faketime's main thread in this file; the mono process
            // found there is the one killed at the end.
            string filhos = "/proc/" + faketime.Id + "/task/" + faketime.Id + "/children";
            Auxiliar.Espera(() => File.ReadAllText(filhos).Trim().Length > 0, 30);
            // The parse expects exactly one child PID in the file.
            Process mono = Process.GetProcessById(int.Parse(File.ReadAllText(filhos).Trim()));
            try
            {
                Auxiliar.Espera(() => Directory.GetFiles(pastaEmails, "*.eml").Length > 0, 90);
                // The month and year in the subject come from the faked clock, not the real one.
                Assert.Contains("Subject: Envio de contadores | Agenda | dezembro/2026", Auxiliar.Email(pastaEmails));
                Auxiliar.Espera(() => new INIFile(Path.Combine(pasta, "RalteNex.ini")).Read("DIV", "Mes", string.Empty) == "dezembro", 30);

                // O próximo minuto do timer encontra o mês já enviado e não dispara outro envio.
                Thread.Sleep(System.Math.Max(0, 130000 - (int)relogio.ElapsedMilliseconds));
                Assert.Single(Directory.GetFiles(pastaEmails, "*.eml"));
                Assert.Single(Regex.Matches(Auxiliar.Log(pastaLog), "Disparado e-mail").Cast<Match>());
            }
            finally
            {
                // mono is killed first; faketime then ends on its own and is awaited.
                mono.Kill();
                faketime.WaitForExit();
                impressora.Kill();
            }
        }
    }
}
