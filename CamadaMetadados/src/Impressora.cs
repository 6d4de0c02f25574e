/*
 * Holds one record of named values (model, ip, serial, a set of page and copy counters, part-life
 * values and scan counts) as public get/set properties, all strings except one boolean flag. The
 * class has no logic of its own: the constructor gives every property a starting value and callers
 * fill in the rest afterwards, so a freshly built instance holds no null strings.
 */
using System;

namespace CamadaMetadados
{
    public class Impressora
    {
        /// <summary>
        /// Starts as String.Empty rather than null, so a check for empty text works on an untouched
        /// instance.
        /// </summary>
        public string ERRO
        {
            get;
            set;
        }
        public string modelo
        {
            get;
            set;
        }
        public string ip
        {
            get;
            set;
        }
        public string serial
        {
            get;
            set;
        }
        /// <summary>
        /// Counter values are kept as text, not numbers; nothing here parses or checks them, so any
        /// string, including an empty one, is accepted as is.
        /// </summary>
        public string contadorPB
        {
            get;
            set;
        }
        public string contadorColor
        {
            get;
            set;
        }
        public string contadorUnica
        {
            get;
            set;
        }
        public string contador2Cores
        {
            get;
            set;
        }
        public string contadorCopiasPB
        {
            get;
            set;
        }
        public string contadorCopiasColor
        {
            get;
            set;
        }
        public string contadorCopiasUnica
        {
            get;
            set;
        }
        public string contadorCopias2Cores
        {
            get;
            set;
        }
        public string contadorGeral
        {
            get;
            set;
        }
        public string contadorA3
        {
            get;
            set;
        }
        public string contadorDuplex
        {
            get;
            set;
        }
        /// <summary>
        /// Like the counters, these life values are plain strings with no range or format check.
        /// </summary>
        public string cilindroVida
        {
            get;
            set;
        }
        public string unidadeCorreia
        {
            get;
            set;
        }
        public string fusorVida
        {
            get;
            set;
        }
        public string laserVida
        {
            get;
            set;
        }
        public string kitAlimentPapelMP
        {
            get;
            set;
        }
        public string kitAlimentPapel1
        {
            get;
            set;
        }
        public bool existeRelatorioPecas
        {
            get;
            set;
        }
        public string digitalizacaoPB
        {
            get;
            set;
        }
        public string digitalizacaoColor
        {
            get;
            set;
        }


        /// <summary>
        /// Each string property is set to String.Empty here; a string property added to the class
        /// without a matching line would start as null instead.
        /// </summary>
        public Impressora()
        {
            this.ERRO = String.Empty;
            this.modelo = String.Empty;
            this.ip = String.Empty;
            this.serial = String.Empty;
            this.contadorPB = String.Empty;
            this.contadorColor = String.Empty;
            this.contadorUnica = String.Empty;
            this.contador2Cores = String.Empty;
            this.contadorCopiasPB = String.Empty;
            this.contadorCopiasColor = String.Empty;
            this.contadorCopiasUnica = String.Empty;
            this.contadorCopias2Cores = String.Empty;
            this.contadorGeral = String.Empty;
            this.contadorA3 = String.Empty;
            this.contadorDuplex = String.Empty;
            this.cilindroVida = String.Empty;
            this.unidadeCorreia = String.Empty;
            this.fusorVida = String.Empty;
            this.laserVida = String.Empty;
            this.kitAlimentPapelMP = String.Empty;
            this.kitAlimentPapel1 = String.Empty;
            // The one property whose default is not an empty value: it starts as true, not false.
            this.existeRelatorioPecas = true;
            this.digitalizacaoPB = String.Empty;
            this.digitalizacaoColor = String.Empty;
        }
    }
}
