using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Testes
{
    public class ServicoTeste
    {
        /// <summary>Argumentos do mono-service para StartService.exe, com a trava na pasta.</summary>
        static string Argumentos(string pasta)
        {
            return "-l:" + Path.Combine(pasta, "trava") + " -d:" + Auxiliar.PastaDosBinarios + " " +
                Path.Combine(Auxiliar.PastaDosBinarios, "StartService.exe");
        }

        [Fact]
        public void ServicoIniciaEFinalizaSobMonoService()
        {
            string pastaLog = Auxiliar.PastaTemporaria();
            string trava = Path.Combine(pastaLog, "trava");
            Auxiliar.Inicia("mono-service", Argumentos(pastaLog), pastaLog, pastaLog).WaitForExit();
            Auxiliar.Espera(() => File.Exists(trava), 30);
            int pid = int.Parse(File.ReadAllText(trava).Trim());
            try
            {
                Auxiliar.Espera(() => Auxiliar.Log(pastaLog).Contains("Arquivo RalteNex.ini processado com sucesso."), 30);
                Assert.Contains("Serviço RalteNex Vs. 1.0.0.0 iniciado.", Auxiliar.Log(pastaLog));
                Assert.Contains("Path encontrado: " + Path.Combine(Auxiliar.PastaDosBinarios, "RalteNex.ini") + "\0", Auxiliar.Log(pastaLog));
                Process.Start("kill", "-TERM " + pid).WaitForExit();
                Auxiliar.Espera(() => Auxiliar.Log(pastaLog).Contains("Serviço RalteNex finalizado."), 30);
            }
            finally
            {
                Process.GetProcessById(pid).Kill();
            }
        }

        [Fact]
        public void ServicoContinuaSemPoderCriarAOrigemDoLog()
        {
            // Sem direito de criar a origem "RalteNex": aqui, a pasta do log fica sob um arquivo.
            // O log também não grava, OnStart falha e o mono-service apaga a trava; por isso o
            // serviço roda em primeiro plano (--debug), e o processo iniciado é o próprio serviço.
            string pasta = Auxiliar.PastaTemporaria();
            File.WriteAllText(Path.Combine(pasta, "arquivo"), "");
            Process servico = Auxiliar.Inicia("mono-service", "--debug " + Argumentos(pasta), Path.Combine(pasta, "arquivo", "log"), pasta);
            try
            {
                Thread.Sleep(5000);
                Assert.False(servico.HasExited);
            }
            finally
            {
                if (!servico.HasExited)
                    servico.Kill();
            }
        }
    }
}
