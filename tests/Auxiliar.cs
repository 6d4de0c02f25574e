using System;
using System.Diagnostics;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Principal;
using Xunit;

// Os campos de Servidor são estáticos e a pasta de e-mails é uma variável de ambiente.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testes
{
    static class Auxiliar
    {
        /// <summary>
        /// The trailing '/' is removed so the path joins cleanly in argument strings and matches
        /// paths built with Path.Combine.
        /// </summary>
        public static readonly string PastaDosBinarios = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');

        public static string PastaTemporaria()
        {
            // The "N" format gives 32 hex digits without hyphens, so each call gets its own
            // folder; nothing here deletes it.
            string pasta = Path.Combine(Path.GetTempPath(), "raltenex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        /// <summary>Mensagens gravadas pelo EventLog local do Mono (MONO_EVENTLOG_TYPE=local:pasta).</summary>
        public static string Log(string pasta)
        {
            // All .log files anywhere under the folder, joined; with none, the result is an empty
            // string.
            return string.Join("\n", Directory.GetFiles(pasta, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        public static void Espera(Func<bool> condicao, int segundos)
        {
            Stopwatch relogio = Stopwatch.StartNew();
            // Polls every 200 ms until the condition holds or the time is up; any exception thrown
            // by the condition propagates.
            while (!condicao() && relogio.Elapsed.TotalSeconds < segundos)
                Thread.Sleep(200);
            // The condition is checked once more here, so one that turns true right at the limit
            // still passes, and a timeout fails as an xUnit assertion.
            Assert.True(condicao(), "Condição não atingida em " + segundos + " s.");
        }

        /// <summary>Campos de Servidor como o INI os dá, num INI e numa pasta de e-mails temporários.</summary>
        public static string PreparaEnvio(string emails, string impressoras)
        {
            string pasta = PastaTemporaria();
            Servidor.emails = emails;
            Servidor.impressoras = impressoras;
            Servidor.nomeCliente = "Cliente Teste";
            // An empty mesRef means no month has been sent yet.
            Servidor.mesRef = string.Empty;
            Servidor.horaEnvio = 11;
            Servidor.RalteNexIni = Path.Combine(pasta, "RalteNex.ini");
            // The INI starts with an empty Mes, so tests can check whether a send wrote the month.
            File.WriteAllText(Servidor.RalteNexIni, "[DIV]\nMes=\n");
            // The stub SendEmail reads this variable on every call, so it applies to the whole
            // test process.
            Environment.SetEnvironmentVariable("SES_PICKUP_DIRECTORY", pasta);
            return pasta;
        }

        /// <summary>Roda um envio como o timer o dispara e espera o fim da thread.</summary>
        public static void RodaEnvioLog()
        {
            // The flag is set before the thread is created, so the wait below only ends once it
            // turns false again.
            Servidor.executandoEnvioLog = true;
            new ThreadEnvioLog();
            Espera(() => !Servidor.executandoEnvioLog, 60);
        }

        /// <summary>O único .eml da pasta, com o quoted-printable decodificado.</summary>
        public static string Email(string pasta)
        {
            // Single throws unless there is exactly one .eml. Soft line breaks ("=" at a line end)
            // are joined before decoding.
            string eml = File.ReadAllText(Directory.GetFiles(pasta, "*.eml").Single()).Replace("=\r\n", "").Replace("=\n", "");
            List<byte> bytes = new List<byte>();
            for (int i = 0; i < eml.Length; i++)
            {
                // "=" followed by two hex digits becomes one byte: "=C3=A7" gives 0xC3 0xA7, which
                // UTF-8 turns into "ç". Any other character is cast straight to a byte, which is
                // only right for ASCII.
                if (eml[i] == '=' && i + 2 < eml.Length && Uri.IsHexDigit(eml[i + 1]) && Uri.IsHexDigit(eml[i + 2]))
                {
                    bytes.Add(Convert.ToByte(eml.Substring(i + 1, 2), 16));
                    i += 2;
                }
                else
                    bytes.Add((byte)eml[i]);
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        /// <summary>Inicia o substituto da impressora (serve.py da pasta) numa porta livre.</summary>
        public static Process IniciaImpressora(string pasta, out int porta)
        {
            // Port 0 makes the OS pick a free port; the listener is stopped so serve.py can bind
            // that port.
            TcpListener livre = new TcpListener(IPAddress.Loopback, 0);
            livre.Start();
            int numero = porta = ((IPEndPoint)livre.LocalEndpoint).Port;
            livre.Stop();
            Process impressora = Process.Start(new ProcessStartInfo("python3", Path.Combine(pasta, "serve.py") + " " + numero) { UseShellExecute = false });
            Espera(() =>
            {
                // Each attempt opens and closes a TCP connection; a refused connection counts as
                // not ready yet.
                try { new TcpClient("127.0.0.1", numero).Close(); return true; }
                catch (SocketException) { return false; }
            }, 30);
            return impressora;
        }

        public static Process Inicia(string programa, string argumentos, string pastaLog, string pastaEmails)
        {
            ProcessStartInfo inicio = new ProcessStartInfo(programa, argumentos) { UseShellExecute = false };
            // These variables are set only for the child process, so each run gets its own log and
            // pickup folder.
            inicio.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + pastaLog;
            inicio.EnvironmentVariables["SES_PICKUP_DIRECTORY"] = pastaEmails;
            return Process.Start(inicio);
        }
    }
}
