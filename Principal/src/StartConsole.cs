using System;
using System.ServiceProcess;

namespace Principal
{
    /// <summary>
    /// Classe para startar o aplicaçãodo serviço via Console
    /// </summary>
    public class StartConsole
    {
      
        /// <summary>
        /// Console entry point; returning from Main does not end the process, because the server
        /// thread is a foreground thread.
        /// </summary>
        static void Main(string[] args)
        {
            //Starta a aplicação
            new Servidor();
            Console.WriteLine("Servidor RalteNex iniciado via console...");
        }
    }
}
