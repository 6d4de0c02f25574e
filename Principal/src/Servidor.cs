using System;
using System.Net.Mail;
using System.Threading;
using System.Timers;
using System.Diagnostics;
using System.ServiceProcess;
using System.Globalization;
using CamadaMetadados;

namespace Principal
{
    /// <summary>
    /// Servidor
    /// </summary>
    public class Servidor
    {
        #region Atributos
        /// <summary>
        /// Evendo de log
        /// </summary>
        public static EventLog eventoDeLog = new EventLog();

        /// <summary>
        /// String que contem o local do arquivo INI
        /// </summary>
        public static string RalteNexIni = string.Empty;

        /// <summary>
        /// These hold the values read from the INI file; the 25 defaults are out of range for a day
        /// or an hour and are replaced when the file is read.
        /// </summary>
        public static string emails = string.Empty;
        public static string impressoras = string.Empty;
        public static string nomeCliente = string.Empty;
        public static string mesRef = string.Empty;
        public static int diaEnvio = 25;
        public static int horaEnvio = 25;
        public static bool executandoEnvioLog = false;
        #endregion


        /// <summary>
        /// Construtor inicia o processamento em uma thread 
        /// </summary>
        public Servidor()
        {
            try
            {
                //inicia thread principal do servidor
                Thread t = new Thread(new ThreadStart(Principal));
                t.Start();
            }
            catch (Exception ex)
            {
                ControleLog.GravaErro("Erro Geral ao iniciar a Thread Principal. Detalhes: " + ex.ToString(), 0);
            }
        }

        /// <summary>
        /// Thread principal do servidor que faz a inicializacao
        /// </summary>
        public void Principal()
        {

            // ADD EVENT SOURCE NAME 
            try
            {
                if (!EventLog.SourceExists("RalteNex"))
                {
                    // Creating an event source needs administrator rights; without it, the log writes
                    // fail silently in ControleLog.
                    EventLog.CreateEventSource("RalteNex", "");
                }
            }
            catch { }
            // SetUp the Event Log
            eventoDeLog.Source = "RalteNex";
            eventoDeLog.Log = "";

            // Recupera os dados do arquivo RalteNex.INI
            try
            {
                // Localiza o arquivo RalteNex.INI
                RalteNexIni = "\"" + System.Reflection.Assembly.GetEntryAssembly().Location + "\"";

                // The INI file path is built from the quoted location of the running executable,
                // so it must be at least a few characters long to hold a folder.
                if (RalteNexIni.Length < 3)
                {
                    ControleLog.GravaErro("O Servidor não pode iniciar pois o path encontrado é inválido: " + RalteNexIni, 1);
                    Thread.CurrentThread.Abort();
                }
                else
                {
                    //remove o caminho para chegar ao INI
                    for (int n = RalteNexIni.Length - 1; n >= 0; n--)
                    {
                        if (RalteNexIni.Substring(n, 1).Equals(System.IO.Path.DirectorySeparatorChar.ToString()))
                        {
                            // This starts at index 1 to drop the opening quote of a quoted
                            // executable path; the INI file is expected beside the executable.
                            RalteNexIni = RalteNexIni.Substring(1, n - 1) +
                                             System.IO.Path.DirectorySeparatorChar + "RalteNex.ini";
                            break;
                        }
                    }
                    ControleLog.GravaLog("Path encontrado: " + RalteNexIni, 2000);
                }

            }
            catch (Exception ex)
            {
                ControleLog.GravaErro("Erro ao definir o arquivo RalteNex.ini. Detalhes: " + ex.ToString(), 51);
            }


            //### le dados do RalteNex.ini
            try
            {
                // Carrega o arquivo RalteNex.ini
                CamadaMetadados.INIFile ini = new CamadaMetadados.INIFile(Servidor.RalteNexIni);
                emails = ini.Read("DIV", "Emails", "impressao@mail.example");
                impressoras = ini.Read("DIV", "Impressoras", string.Empty);
                nomeCliente = ini.Read("DIV", "Cliente", "Não informado no arquivo INI.");
                mesRef = ini.Read("DIV", "Mes", string.Empty);
                // A value that is not a number throws here, and the later settings are not read.
                diaEnvio = Convert.ToInt32(ini.Read("DIV", "DiaEnvio", "25"));
                horaEnvio = Convert.ToInt32(ini.Read("DIV", "HoraEnvio", "11"));
                ControleLog.GravaLog("Arquivo RalteNex.ini processado com sucesso.", 2005);
            }
            catch (Exception ex)
            {
                ControleLog.GravaErro("Falha carregando RalteNex.ini: " + ex.ToString(), 3);
            }


            //### INICIO ##
            System.Timers.Timer temporizador = new System.Timers.Timer(60000);
            // The check runs once a minute; each tick decides whether a report is due.
            temporizador.Elapsed +=
                new ElapsedEventHandler(ProcessaThreadTimer);
            temporizador.Enabled = true;
            temporizador.Start();
            // This keeps the main thread alive so the timer keeps firing in console mode.
            while (true)
            {
                Thread.Sleep(120000);
            }
        }

        private static void ProcessaThreadTimer(object sender,
            ElapsedEventArgs e)
        {
            try
            {
                bool executar = false;
                DateTimeFormatInfo formatoData = new CultureInfo("pt-BR").DateTimeFormat;
                // A report is due when the saved month differs from the current month name in
                // Portuguese, the day has reached diaEnvio, the hour has reached horaEnvio, it is
                // a weekday, and no run is active.
                if (!formatoData.GetMonthName(DateTime.Now.Month).ToUpper().Equals(mesRef.ToUpper())
                    && DateTime.Now.Day >= diaEnvio) executar = true; else executar = false;
                if (!executandoEnvioLog && executar && (horaEnvio <= DateTime.Now.Hour) &&
                    !DateTime.Now.DayOfWeek.ToString().ToUpper().Equals("SATURDAY") &&
                     !DateTime.Now.DayOfWeek.ToString().ToUpper().Equals("SUNDAY"))
                {
                    //Inicia processamento do envio de LOG dos contadores
                    ControleLog.GravaLog("Disparado e-mail com log dos contadores das impressoras.", 10006);
                    // The object is not kept; its constructor starts the worker thread.
                    new ThreadEnvioLog();
                }

            }
            catch (Exception ex)
            {
                ControleLog.GravaErro("Ocorreu um erro na thread ProcessaThreadTimer. Detalhes: " + ex.ToString(), 48);
                ControleLog.GravaAviso("A thread ProcessaThreadTimer foi finalizada.", 2009);
            }
        }


    }
}
