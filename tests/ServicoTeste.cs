using System.Diagnostics;
using System.IO;
using System.Threading;
using Xunit;

namespace Testes
{
    public class ServicoTeste
    {
        /// <summary>Inicia StartService.exe pelo mono-service, com a trava na pasta, e devolve o pid gravado nela.</summary>
        static int IniciaServico(string pastaLog, string pasta)
        {
            string trava = Path.Combine(pasta, "trava");
            Auxiliar.Inicia("mono-service", "-l:" + trava + " -d:" + Auxiliar.PastaDosBinarios + " " +
                Path.Combine(Auxiliar.PastaDosBinarios, "StartService.exe"), pastaLog, pasta).WaitForExit();
            Auxiliar.Espera(() => File.Exists(trava), 30);
            return int.Parse(File.ReadAllText(trava).Trim());
        }

        [Fact]
        public void ServicoIniciaEFinalizaSobMonoService()
        {
            string pastaLog = Auxiliar.PastaTemporaria();
            int pid = IniciaServico(pastaLog, pastaLog);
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
            string pasta = Auxiliar.PastaTemporaria();
            File.WriteAllText(Path.Combine(pasta, "arquivo"), "");
            Process servico = Process.GetProcessById(IniciaServico(Path.Combine(pasta, "arquivo", "log"), pasta));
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
