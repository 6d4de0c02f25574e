using System;
using System.Text;
using System.Runtime.InteropServices;

namespace CamadaMetadados
{
    /**
     * Classe para manipular arquivos INI, contendo métodos para escrever e ler o arquivo.
     **/
    public class INIFile
    {
        private string filePath;

        /// <summary>
        /// Declared without a CharSet, so strings are marshalled as ANSI and names or values
        /// outside the system code page can be altered on the way in and out.
        /// </summary>
        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Unicode marshalling here differs from the read side, so text written with characters
        /// outside the code page may not read back the same.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        static extern bool WritePrivateProfileString(string section, string key, string stringToWrite, string filePath);

        /**
         * Método para setar a propriedade FilePath, que indica o caminho para o arquivo.
         **/
        public string FilePath
        {
            get { return filePath; }
            set { filePath = value; }
        }

        /**
         * Constructor da Classe, indicar o caminho para o arquivo.
         * PARAM:: string - Caminho para escrever/ler o arquivo.
         **/
        public INIFile(string filePath)
        {
            this.filePath = filePath;
        }

        /**
         * Método para ler o arquivo, utilizando a dll kernel32 para manipular as informações do arquivo.
         * PARAM::section - Seção onde se localiza o valor desejado.
         * PARAM::key - Chave onde o valor está armazenado.
         * PARAM::retDefault - Retorno padrão caso a busca não encontre o valor desejado.
         * RETURN::STRING - Informações do arquivo.
         **/
        public string Read(string section, string key, string retDefault)
        {
            // Values longer than 254 characters come back cut off, since the buffer and the size
            // passed below are both 255 and one slot holds the terminator.
            StringBuilder retVal = new StringBuilder(255);
            GetPrivateProfileString(section, key, "", retVal, 255, filePath);
            // The lookup default is an empty string, so a key that exists but is empty is treated
            // the same as a missing key and yields retDefault.
            if (retVal.Length == 0)
                return retDefault;
            else
                return retVal.ToString();
        }


        /**
         * Método para escrever as informações do arquivo, utilizando a dll kernel32 para manipular as informações do mesmo.
         * PARAM::section - Seção onde irá setar a informação desejada.
         * PARAM::key - Chave onde o valor será armazenado.
         * PARAM::valor - String contendo o valor a ser escrito no campo.
         **/
        public void Write(string section, string key, string valor)
        {
            // A null key deletes that entry and a null section deletes the whole section; the
            // success flag returned here is never checked.
            WritePrivateProfileString(section, key, valor, filePath);
        }
    }
}
