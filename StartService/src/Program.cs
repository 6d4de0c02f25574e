using System;
using System.ServiceProcess;
using System.Threading;
using System.Reflection;

namespace StartService {
    static class Program {
        static void Main() {
            ServiceBase[] thisService = new ServiceBase[] { new objRalteNex() };
            ServiceBase.Run(thisService);
        }
    }

    public class objRalteNex : ServiceBase {

        private System.Diagnostics.EventLog eventLog1;

        private System.ComponentModel.IContainer components = null;

        public objRalteNex() {
            InitializeComponent();

            // Creating an event source needs administrative rights and must happen before Source
            // is assigned, or WriteEntry has no registered source to write under; without those
            // rights the service still starts.
            try {
                if (!System.Diagnostics.EventLog.SourceExists("RalteNex"))
                {
                    // An empty log name registers the source under the Application log.
                    System.Diagnostics.EventLog.CreateEventSource("RalteNex", "");
                }
            } catch { }
            eventLog1.Source = "RalteNex";
            // With Log empty, writes go to whichever log the source is registered under.
            eventLog1.Log = "";
        }

        protected override void OnStart(string[] args) {
            // This only logs the exception with event id 36; it does not keep the process from
            // terminating.
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(WorkerThreadHandler);

            try {
                // Constructing the server is what starts it. A failure here is logged with event
                // id 37 and thrown again, so the service reports that it did not start.
                new Principal.Servidor();
                eventLog1.WriteEntry("Serviço RalteNex Vs. " + Assembly.GetExecutingAssembly().GetName().Version + " iniciado.");
            } catch (Exception ex) {
                eventLog1.WriteEntry("Erro não tratado na Thread principal: " + ex.ToString(), 
                    System.Diagnostics.EventLogEntryType.Error, 37);
                throw;
            }
        }

        public void WorkerThreadHandler(object sender, UnhandledExceptionEventArgs args) {
            if (!(args.ExceptionObject is ThreadAbortException)) {
                Exception ex = args.ExceptionObject as Exception;
                eventLog1.WriteEntry("Erro não tratado no domínio da aplicação: " + ex.ToString(),
                    System.Diagnostics.EventLogEntryType.Error, 36);
            }
        }

        protected override void OnStop() {
            eventLog1.WriteEntry("Serviço RalteNex finalizado.");
        }

        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent() {
            eventLog1 = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(eventLog1)).BeginInit();
            // 
            // RalteNex
            //
            ServiceName = "RalteNex - Servidor Sisea";
            ((System.ComponentModel.ISupportInitialize)(eventLog1)).EndInit();

        }
    }
}
