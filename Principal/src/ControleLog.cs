using System.Diagnostics;

namespace Principal
{
    /// <summary>
    /// Classe Responsavel por Gravar os logs no Visualizador de Eventos
    /// </summary>
    public class ControleLog
    {
        /// <summary>
        /// Logging failures are swallowed so that a broken event source never stops the polling or
        /// the sending.
        /// </summary>
        public static void GravaLog(string msgLog, int codEvento)
        {
            try
            {
                Servidor.eventoDeLog.WriteEntry(msgLog, EventLogEntryType.Information, codEvento);
            }
            catch { }
        }

        /// <summary>
        /// Grava um erro em log
        /// </summary>
        public static void GravaErro(string msgLog, int codEvento)
        {
            try
            {
                Servidor.eventoDeLog.WriteEntry(msgLog, EventLogEntryType.Error, codEvento);
            }
            catch { }
        }

        /// <summary>
        /// Grava uma mensagem de aviso em log
        /// </summary>
        public static void GravaAviso(string msgLog, int codEvento)
        {
            try
            {
                Servidor.eventoDeLog.WriteEntry(msgLog, EventLogEntryType.Warning, codEvento);
            }
            catch { }
        }
    }

}
