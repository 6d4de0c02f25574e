/*
 * Reads page and part-life counters from a configured list of networked printers and mails them as
 * one HTML report. Constructing ThreadEnvioLog starts a thread running EnvioLog. EnvioLog raises
 * the shared Servidor.executandoEnvioLog flag, splits Servidor.impressoras into model and address
 * pairs, reads each printer's built-in web page with HtmlAgilityPack, and hands the list to
 * EnviarLog. EnviarLog builds the body and sends it through EnviadorAmazon. On success it stores
 * the month name in the INI file and in Servidor.mesRef; on failure it moves Servidor.horaEnvio
 * one hour ahead, so Servidor's timer tries again later.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using System.Net.Mail;

using System.ServiceProcess;
using HtmlAgilityPack;
using System.Globalization;
using CamadaMetadados;

namespace Principal
{
    /// <summary>
    /// Thread para consulta dos contadores e envio de log via e-mail
    /// </summary>
    public class ThreadEnvioLog
    {
        /// <summary>
        /// Recipients for the report; the list is rebuilt from Servidor.emails on each EnviarLog
        /// call and passed unchanged to EnviadorAmazon.Enviar.
        /// </summary>
        List<MailAddress> destinatarios = new List<MailAddress>();

        /// <summary>
        /// Returns at once, because all the work runs on the new thread, so the timer callback in
        /// Servidor that creates this object is not held up while printers are queried.
        /// </summary>
        public ThreadEnvioLog()
        {
            //Inicia Thread de envio do log dos contadores
            Thread envioLog = new Thread(new ThreadStart(EnvioLog));
            envioLog.Start();
        }

        /// <summary>
        /// Runs the whole job on the worker thread. Errors for a single printer are caught inside
        /// the loop and stored on that printer, so one unreachable device still leaves the others
        /// in the report. Any other error, including one raised while EnviarLog builds the mail
        /// body, lands in the outer catch.
        /// </summary>
        public void EnvioLog()
        {
            // Raised before any work so that Servidor's timer, which checks this flag every
            // minute, starts no overlapping run; it is lowered again at the end.
            Servidor.executandoEnvioLog = true;
            try
            {
                //### carrega a lista de impressoras com nome + IP 
                List<Impressora> objImpressoras = new List<Impressora>();
                // The setting is a flat comma-separated list read alternately as model and
                // address: "modelA,hostA,modelB,hostB" yields two printers.
                string[] impressoras = Servidor.impressoras.Split(",".ToCharArray());
                // Each pass consumes two entries, one through the for increment and one through
                // the i++ at the bottom. The list therefore needs an even count, or
                // impressoras[i+1] throws and the outer catch abandons the run.
                for (int i = 0; i < impressoras.Length; i++)
                {
                    Impressora objImpressora = new Impressora();
                    objImpressora.modelo = impressoras[i];
                    objImpressora.ip = impressoras[i+1];
                    objImpressoras.Add(objImpressora);
                    i++;
                }

                //### chama a consulta para cada impressora passando o IP

                HtmlAgilityPack.HtmlDocument document = new HtmlAgilityPack.HtmlDocument();
                // One HtmlWeb instance is reused for every request; each branch sets
                // AutoDetectEncoding again before it loads a page.
                HtmlWeb web = new HtmlWeb();

                foreach (var objImpressora in objImpressoras)
                {
                    try
                    {
                        // A branch is chosen when the configured model text occurs inside its
                        // space-separated list of names (string.Contains), so one branch serves
                        // several models whose status pages share a layout.
                        if ("MFC-8512DN MFC-8912DW DCP-8152DN HL-5470DW  MFC-8712DW".Contains(objImpressora.modelo))
                        {
                            // A true value here makes EnviarLog append the parts-life section for
                            // this printer.
                            objImpressora.existeRelatorioPecas = true;
                            string url = "http://" + objImpressora.ip + "/general/information.html?kind=item";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            // Values are picked by position among all dd elements of the page, so
                            // every index depends on the exact page layout. SelectNodes returns
                            // null when nothing matches; that, or a list that is too short, throws
                            // into the per-printer catch.
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//dd");
                            objImpressora.serial = nodes[1].InnerText;
                            objImpressora.contadorPB = nodes[5].InnerText;
                            // The total counter is filled from the same node as the
                            // black-and-white counter.
                            objImpressora.contadorGeral = nodes[5].InnerText;
                            objImpressora.cilindroVida = nodes[8].InnerText;
                            objImpressora.fusorVida = nodes[10].InnerText;
                            objImpressora.laserVida = nodes[12].InnerText;
                            objImpressora.kitAlimentPapelMP = nodes[14].InnerText;
                            objImpressora.kitAlimentPapel1 = nodes[16].InnerText;
                        }
                        else if ("HL-L5202DW DCP-L5652DN".Contains(objImpressora.modelo))
                        {
                            // Same page as the branch above, but each part-life value sits one
                            // position earlier: 7, 9, 11, 13, 15 instead of 8, 10, 12, 14, 16.
                            objImpressora.existeRelatorioPecas = true;
                            string url = "http://" + objImpressora.ip + "/general/information.html?kind=item";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//dd");
                            objImpressora.serial = nodes[1].InnerText;
                            objImpressora.contadorPB = nodes[5].InnerText;
                            objImpressora.contadorGeral = nodes[5].InnerText;
                            objImpressora.cilindroVida = nodes[7].InnerText;
                            objImpressora.fusorVida = nodes[9].InnerText;
                            objImpressora.laserVida = nodes[11].InnerText;
                            objImpressora.kitAlimentPapelMP = nodes[13].InnerText;
                            objImpressora.kitAlimentPapel1 = nodes[15].InnerText;
                        }
                        else if ("HL-5350DN".Contains(objImpressora.modelo))
                        {
                            objImpressora.existeRelatorioPecas = true;
                            // A different status page, read by position among all td cells rather
                            // than dd elements.
                            string url = "http://" + objImpressora.ip + "/printer/maininfo.html";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.serial = nodes[27].InnerText;
                            objImpressora.contadorPB = nodes[37].InnerText;
                            objImpressora.contadorGeral = nodes[37].InnerText;
                            objImpressora.cilindroVida = nodes[45].InnerText;
                            objImpressora.fusorVida = nodes[49].InnerText;
                            objImpressora.laserVida = nodes[53].InnerText;
                            objImpressora.kitAlimentPapelMP = nodes[57].InnerText;
                            objImpressora.kitAlimentPapel1 = nodes[61].InnerText;
                        }
                        else if ("DCP-8080DN DCP-8085DN".Contains(objImpressora.modelo))
                        {
                            objImpressora.existeRelatorioPecas = true;
                            // Maintenance page whose values are counted by position among every td
                            // cell on the page.
                            string url = "http://" + objImpressora.ip + "/etc/mnt_info.html?kind=item";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.serial = nodes[32].InnerText;
                            objImpressora.contadorPB = nodes[41].InnerText;
                            objImpressora.contadorGeral = nodes[41].InnerText;
                            objImpressora.cilindroVida = nodes[46].InnerText;
                            objImpressora.fusorVida = nodes[50].InnerText;
                            objImpressora.laserVida = nodes[54].InnerText;
                            objImpressora.kitAlimentPapelMP = nodes[58].InnerText;
                            objImpressora.kitAlimentPapel1 = nodes[62].InnerText;
                        }
                        else if (objImpressora.modelo.Equals("HL-4150CDN"))
                        {
                            // Color layout chosen by exact model match. It has separate total,
                            // color and black-and-white counters plus a belt unit, which EnviarLog
                            // prints only when unidadeCorreia is not empty.
                            objImpressora.existeRelatorioPecas = true;
                            string url = "http://" + objImpressora.ip + "/etc/mnt_info.html?kind=item";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.serial = nodes[30].InnerText;
                            objImpressora.contadorGeral = nodes[39].InnerText;
                            objImpressora.contadorColor = nodes[41].InnerText;
                            objImpressora.contadorPB = nodes[43].InnerText;
                            objImpressora.cilindroVida = nodes[61].InnerText;
                            objImpressora.unidadeCorreia = nodes[65].InnerText;
                            objImpressora.fusorVida = nodes[69].InnerText;
                            objImpressora.laserVida = nodes[73].InnerText;
                            objImpressora.kitAlimentPapelMP = nodes[77].InnerText;
                            objImpressora.kitAlimentPapel1 = nodes[81].InnerText;
                        }
                        else if (objImpressora.modelo.Equals("MFC-9460CDN"))
                        {
                            // Same page as the branch above, with the serial and counters three
                            // cells later (33, 42, 44, 46 instead of 30, 39, 41, 43); the part
                            // indexes from 61 to 81 are the same.
                            objImpressora.existeRelatorioPecas = true;
                            string url = "http://" + objImpressora.ip + "/etc/mnt_info.html?kind=item";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.serial = nodes[33].InnerText;
                            objImpressora.contadorGeral = nodes[42].InnerText;
                            objImpressora.contadorColor = nodes[44].InnerText;
                            objImpressora.contadorPB = nodes[46].InnerText;
                            objImpressora.cilindroVida = nodes[61].InnerText;
                            objImpressora.unidadeCorreia = nodes[65].InnerText;
                            objImpressora.fusorVida = nodes[69].InnerText;
                            objImpressora.laserVida = nodes[73].InnerText;
                            objImpressora.kitAlimentPapelMP = nodes[77].InnerText;
                            objImpressora.kitAlimentPapel1 = nodes[81].InnerText;
                        }
                        else if ("RICOH-MP2501 RICOH-SP-4510SF".Contains(objImpressora.modelo))
                        {
                            // Impressoras Multifuncional Ricoh
                            bool isMultifuncional = false;
                            // Only this model gets an A3 counter, and the flag also moves the
                            // duplex counter from cell 156 to cell 161.
                            if (objImpressora.modelo.Equals("RICOH-MP2501"))
                                isMultifuncional = true;
                            // These models have no parts report, so EnviarLog leaves that section
                            // out.
                            objImpressora.existeRelatorioPecas = false;
                            string url = "http://" + objImpressora.ip + "/web/guest/br/websys/status/getUnificationCounter.cgi";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.contadorCopiasPB = nodes[43].InnerText;
                            // The black-and-white print count is the total minus the copies: if
                            // cell 31 reads 1500 and cell 43 reads 400, contadorPB becomes "1100".
                            // Convert.ToInt32 throws on non-numeric text, which marks this printer
                            // as failed.
                            objImpressora.contadorPB = (Convert.ToInt32(nodes[31].InnerText) - Convert.ToInt32(nodes[43].InnerText)).ToString();
                            objImpressora.contadorGeral = nodes[31].InnerText;
                            if (isMultifuncional)
                            {
                                objImpressora.contadorA3 = nodes[156].InnerText;
                                objImpressora.contadorDuplex = nodes[161].InnerText;
                            }
                            else
                                objImpressora.contadorDuplex = nodes[156].InnerText;
                            // Scan counters; EnviarLog prints a scanning section and adds these
                            // two together only when digitalizacaoPB is not empty.
                            objImpressora.digitalizacaoPB = nodes[108].InnerText;
                            objImpressora.digitalizacaoColor = nodes[113].InnerText;

                            // The serial number is on a second page, so a second request is made
                            // that reuses url, document and nodes.
                            url = "http://" + objImpressora.ip + "/web/guest/br/websys/status/configuration.cgi";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.serial = nodes[75].InnerText;
                        }
                        else if ("RICOH-AFICIO-MP201 RICOH-AFICIO-MP171".Contains(objImpressora.modelo))
                        {
                            // Ricoh AFICIO-MP201
                            //   RICOH-AFICIO-MP201 / RICOH-AFICIO-MP171

                            objImpressora.existeRelatorioPecas = false;
                            // Same counter and configuration pages as above under a different
                            // language path, with other cell positions for the counters and the
                            // serial.
                            string url = "http://" + objImpressora.ip + "/web/guest/pt/websys/status/getUnificationCounter.cgi";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.contadorPB = nodes[79].InnerText;
                            objImpressora.contadorCopiasPB = nodes[67].InnerText;
                            objImpressora.contadorGeral = nodes[55].InnerText;
                            url = "http://" + objImpressora.ip + "/web/guest/pt/websys/status/configuration.cgi";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.serial = nodes[90].InnerText;
                        }
                        else if ("RICOH-AFICIO-C2051".Contains(objImpressora.modelo))
                        {
                            // Ricoh AFICIO-C2051 # RICOH-AFICIO-C2051
                            objImpressora.existeRelatorioPecas = false;
                            //### chamada url dos dados da impressora
                            string url = "http://" + objImpressora.ip + "/web/guest/pt/websys/status/getUnificationCounter.cgi";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//td");
                            // Color copier whose copy and print counters are split into
                            // black-and-white, full color, single color and two colors; EnviarLog
                            // prints each one only when it is not empty.
                            objImpressora.contadorGeral = nodes[71].InnerText;
                            objImpressora.contadorCopiasPB = nodes[83].InnerText;
                            objImpressora.contadorCopiasColor = nodes[88].InnerText;
                            objImpressora.contadorCopiasUnica = nodes[93].InnerText;
                            objImpressora.contadorCopias2Cores = nodes[98].InnerText;
                            objImpressora.contadorPB = nodes[110].InnerText;
                            objImpressora.contadorColor = nodes[115].InnerText;
                            objImpressora.contadorUnica = nodes[120].InnerText;
                            objImpressora.contador2Cores = nodes[125].InnerText;
                            url = "http://" + objImpressora.ip + "/web/guest/pt/websys/status/configuration.cgi";
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");
                            nodes = document.DocumentNode.SelectNodes("//td");
                            objImpressora.serial = nodes[130].InnerText;
                        }
                        else if ("HP-M602 HP-M603".Contains(objImpressora.modelo))
                        {
                            // HP LaserJet M602 / M603
                            objImpressora.existeRelatorioPecas = false;
                            //### chamada url dos dados da impressora
                            string url = "http://" + objImpressora.ip + "/hp/device/InternalPages/Index?id=UsagePage";
                            // This page is read by element id instead of position.
                            web.AutoDetectEncoding = true;
                            document = web.Load(url, "GET");

                            // GetElementbyId returns null for an id that is not on the page, and
                            // the .InnerText that follows then throws into the per-printer catch.
                            objImpressora.serial = document.GetElementbyId("UsagePage.DeviceInformation.DeviceSerialNumber").InnerText;
                            objImpressora.contadorPB = document.GetElementbyId("UsagePage.EquivalentImpressionsTable.Print.Total").InnerText;
                            // The total counter repeats the black-and-white impression count.
                            objImpressora.contadorGeral = objImpressora.contadorPB;
                        }
                        else
                        {
                            // Unmatched models are not queried. The text stored in ERRO makes
                            // EnviarLog show a warning heading for this printer in place of its
                            // counters.
                            string msgErro = "A impressora de modelo " + objImpressora.modelo + " (" + objImpressora.ip + ") não é suportada pela rotina de automação. Verifique se o nome foi informado corretamente no arquivo de configuração INI ou solicite a implementação pelo desenvolvedor.";
                            objImpressora.ERRO = msgErro;
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failed request or parse marks only this printer; the message names its
                        // model and address, and the loop moves on to the next one.
                        string msgErro = "Erro ao consultar o contador da impressora " + objImpressora.modelo + " (" + objImpressora.ip + "). Impressora desligada ou fora de rede.";
                        objImpressora.ERRO = msgErro;
                        ControleLog.GravaErro(msgErro + "Detalhes: " + ex.ToString(), 6);
                    }
                }
                // Called even when some printers failed, so their warnings appear in the same
                // mail.
                EnviarLog(objImpressoras);
            }
            catch (Exception ex)
            {
                // Any error that escapes the per-printer catch skips the mail and moves the hour
                // threshold to the next hour. At 14:20, horaEnvio becomes 15, so Servidor's timer,
                // which requires horaEnvio <= the current hour, tries again from 15:00 while
                // mesRef still differs from the current month.
                Servidor.horaEnvio = DateTime.Now.AddHours(1).Hour;
                ControleLog.GravaErro("Erro geral ao consultar o contador das impressoras. Detalhes: " + ex.ToString(), 6);
            }
            // Lowered after both success and caught failure, so later timer ticks may start a new
            // run.
            Servidor.executandoEnvioLog = false;
        }

        /// <summary>
        /// Builds one HTML body that covers every printer and sends it. The month is recorded only
        /// when Enviar answers "OK"; every other outcome moves Servidor.horaEnvio ahead and logs
        /// the reply.
        /// </summary>
        private void EnviarLog(List<Impressora>objImpressoras)
        {
            // The list is a field, so it is cleared before it is refilled. Servidor.emails is
            // split on commas and each entry becomes a MailAddress, whose constructor throws on a
            // malformed entry; that ends the run in EnvioLog's outer catch.
            destinatarios.Clear();
            string[] emails = Servidor.emails.Split(",".ToCharArray());
            for (int i = 0; i < emails.Length; i++)
            {
                destinatarios.Add(new MailAddress(emails[i]));
            }

            if (destinatarios.Count > 0)
            {
                string emailBody = "<!DOCTYPE html><html><head>" +
                "    <meta http-equiv='Content-Type' content='text/html; charset=UTF-8' />" +
                "    <meta http-equiv='X-UA-Compatible' content='IE=edge'>" +
                "    <title>Impressoras</title>" +
                "    <meta name='description' content='email-contadores'>" +
                "</head><body>";
                // Ordering by ERRO puts printers with empty error text first and those with a
                // message at the end of the mail.
                objImpressoras = objImpressoras.OrderBy(impressora => impressora.ERRO).ToList();
                //### Contadores
                foreach (var objImpressora in objImpressoras)
                {
                    // An empty ERRO means the printer was read, and only then are its counters
                    // written. Each optional counter line appears only when its field is not
                    // empty, so each model shows just the values its branch filled.
                    if (objImpressora.ERRO.Equals(string.Empty))
                    {
                        emailBody = emailBody + "<h1>Impressora: " + objImpressora.modelo + "</h1>Serial nº: " + objImpressora.serial + "<br>Contador P&B: " + objImpressora.contadorPB + "<br>";
                        if (!objImpressora.contadorCopiasPB.Equals(string.Empty)) emailBody = emailBody + "Contador Cópias P&B: " + objImpressora.contadorCopiasPB + "<br>";
                        if (!objImpressora.contadorCopiasColor.Equals(string.Empty)) emailBody = emailBody + "<font color='0000FF'><b>Contador Cópias Colorida: " + objImpressora.contadorCopiasColor + "</b></font><br>";
                        if (!objImpressora.contadorCopiasUnica.Equals(string.Empty)) emailBody = emailBody + "<font color='0000FF'><b>Contador Cópias Cor Única: " + objImpressora.contadorCopiasUnica + "</b></font><br>";
                        if (!objImpressora.contadorCopias2Cores.Equals(string.Empty)) emailBody = emailBody + "<font color='0000FF'><b>Contador Cópias 2 Cores: " + objImpressora.contadorCopias2Cores + "</b></font><br>";
                        if (!objImpressora.contadorColor.Equals(string.Empty)) emailBody = emailBody + "<font color='0000FF'><b>Contador Colorida: " + objImpressora.contadorColor + "</b></font><br>";
                        if (!objImpressora.contadorUnica.Equals(string.Empty)) emailBody = emailBody + "<font color='0000FF'><b>Contador Cor Única: " + objImpressora.contadorUnica + "</b></font><br>";
                        if (!objImpressora.contador2Cores.Equals(string.Empty)) emailBody = emailBody + "<font color='0000FF'><b>Contador 2 Cores: " + objImpressora.contador2Cores + "</b></font><br>";
                        if (!objImpressora.contadorA3.Equals(string.Empty)) emailBody = emailBody + "<b>Contador A3: " + objImpressora.contadorA3 + "</b><br>";
                        if (!objImpressora.contadorDuplex.Equals(string.Empty)) emailBody = emailBody + "<b>Contador Duplex: " + objImpressora.contadorDuplex + "</b><br>";
                        if (!objImpressora.contadorGeral.Equals(string.Empty)) emailBody = emailBody + "<b>Contador Total: " + objImpressora.contadorGeral + "</b><br>";

                        if (!objImpressora.digitalizacaoPB.Equals(string.Empty))
                        {
                            emailBody += "<b><u>Digitalização</u></b><br>";
                            emailBody = emailBody + "<b>P&B: " + objImpressora.digitalizacaoPB + "</b><br>";
                            emailBody = emailBody + "<b>Cor: " + objImpressora.digitalizacaoColor + "</b><br>";
                            // Scan totals are added as unsigned 64-bit numbers; for example, 120
                            // black-and-white plus 30 color gives 150. Non-numeric text throws
                            // here, outside any catch in this method, so EnvioLog's outer catch
                            // drops the whole mail.
                            emailBody = emailBody + "<b>Total: " + (Convert.ToUInt64(objImpressora.digitalizacaoPB) + Convert.ToUInt64(objImpressora.digitalizacaoColor)).ToString() + "</b><br>";
                        }

                        //### Se o relatorio de peças estiver disponivel
                        if (objImpressora.existeRelatorioPecas)
                        {
                            // Parts lines are written without empty checks, because every branch
                            // that sets existeRelatorioPecas also fills these fields; the belt
                            // line is the one exception.
                            emailBody = emailBody + "<br><b><u>Relatório das Peças</u>:</b><br>Cilindro: " + objImpressora.cilindroVida + "<br>";
                            if (!objImpressora.unidadeCorreia.Equals(string.Empty)) emailBody = emailBody + "Unidade da Correia: " + objImpressora.unidadeCorreia + "<br>";
                            emailBody = emailBody + "Fusor: " + objImpressora.fusorVida + "<br>Kit de Alimentação de Papel MP: " + objImpressora.kitAlimentPapelMP + "<br>Kit de Alimentação de Papel 1: " + objImpressora.kitAlimentPapel1;
                        }
                        // Blank space that separates one printer from the next.
                        emailBody += "<br><br>";
                    }
                    else
                    {
                        // A failed printer appears as a red warning heading.
                        emailBody = emailBody + "<font color='FF0000'><h1>ATENÇÃO: <i>" + objImpressora.ERRO + "</i></h1></font>";
                        // Moves the hour threshold one hour ahead; a successful send below still
                        // records the month, and that recorded month then decides whether another
                        // run happens this month.
                        Servidor.horaEnvio = DateTime.Now.AddHours(1).Hour;
                    }
                }
                emailBody += "</body></html>";

                string respostaEnvio = string.Empty;
                try
                {
                    // The month name is produced with the same pt-BR culture that Servidor's timer
                    // uses to compare against mesRef, so the stored text matches what the timer
                    // compares.
                    DateTimeFormatInfo formatoData = new CultureInfo("pt-BR").DateTimeFormat;
                    //### Envia e-mail
                    string nomeMes = formatoData.GetMonthName(DateTime.Now.Month);
                    EnviadorAmazon enviador = new EnviadorAmazon();
                    // The subject joins the client name with the month name and year; passing null
                    // for reply-to leaves ReplyToAddresses unset in Enviar.
                    respostaEnvio = enviador.Enviar("Envio de contadores | " + Servidor.nomeCliente + " | " + nomeMes + "/" + DateTime.Now.Year, emailBody, destinatarios, null);
                    if (respostaEnvio.Equals("OK"))
                    {
                        //#### guarda a data em que foi enviado o e-mail no INI
                        CamadaMetadados.INIFile ini = new CamadaMetadados.INIFile(Servidor.RalteNexIni);
                        // Writing the month to the INI file and to Servidor.mesRef makes the
                        // timer's month test false for the rest of this month. Because Servidor
                        // reads Mes from the same file at start-up, this also holds across
                        // restarts.
                        ini.Write("DIV", "Mes", nomeMes);
                        Servidor.mesRef = nomeMes;
                    }
                    else
                    {
                        // A reply other than "OK" is a failed send, so the run is retried one hour
                        // later.
                        Servidor.horaEnvio = DateTime.Now.AddHours(1).Hour;
                    }
                }
                catch (Exception ex)
                {
                    // An exception thrown while sending is turned into its text, so the single
                    // check below logs it like any other failed reply.
                    Servidor.horaEnvio = DateTime.Now.AddHours(1).Hour;
                    respostaEnvio = ex.ToString();
                }
                // Every outcome other than exactly "OK" is logged with the reply or exception
                // text, and the retry hour is set again.
                if (!respostaEnvio.Equals("OK"))
                {
                    Servidor.horaEnvio = DateTime.Now.AddHours(1).Hour;
                    ControleLog.GravaErro("Erro ao enviar o e-mail do contador da impressora. Detalhes: " + respostaEnvio, 1);
                }
            }
            else
            {
                // Reached only when the recipient list is empty; nothing is sent and mesRef stays
                // unchanged, so the timer keeps starting new runs.
                ControleLog.GravaAviso("Não foi possível enviar o e-mail do contador da impressora. Detalhes: Sem e-mail para o destinatário.", 1);
            }
        }
    }
}
