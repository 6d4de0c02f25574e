using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

// Os campos de Servidor são estáticos e a pasta de e-mails é uma variável de ambiente.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Testes
{
    static class Auxiliar
    {
        public static readonly string PastaDosBinarios = AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/');

        public static string PastaTemporaria()
        {
            string pasta = Path.Combine(Path.GetTempPath(), "raltenex-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(pasta);
            return pasta;
        }

        /// <summary>Mensagens gravadas pelo EventLog local do Mono (MONO_EVENTLOG_TYPE=local:pasta).</summary>
        public static string Log(string pasta)
        {
            return string.Join("\n", Directory.GetFiles(pasta, "*.log", SearchOption.AllDirectories).Select(File.ReadAllText));
        }

        public static void Espera(Func<bool> condicao, int segundos)
        {
            Stopwatch relogio = Stopwatch.StartNew();
            while (!condicao() && relogio.Elapsed.TotalSeconds < segundos)
                Thread.Sleep(200);
            Assert.True(condicao(), "Condição não atingida em " + segundos + " s.");
        }

        public static Process Inicia(string programa, string argumentos, string pastaLog, string pastaEmails)
        {
            ProcessStartInfo inicio = new ProcessStartInfo(programa, argumentos) { UseShellExecute = false };
            inicio.EnvironmentVariables["MONO_EVENTLOG_TYPE"] = "local:" + pastaLog;
            inicio.EnvironmentVariables["SES_PICKUP_DIRECTORY"] = pastaEmails;
            return Process.Start(inicio);
        }
    }
}
