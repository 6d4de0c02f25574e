/*
 * Tests INIFile against small INI files written to temporary folders, covering both reads and
 * in-place writes.
 */
using System.IO;
using CamadaMetadados;
using Xunit;

namespace Testes
{
    public class INIFileTeste
    {
        private static string Arquivo(string conteudo)
        {
            string arquivo = Path.Combine(Auxiliar.PastaTemporaria(), "RalteNex.ini");
            File.WriteAllText(arquivo, conteudo);
            return arquivo;
        }

        [Fact]
        public void LeValorDaSecaoOuOPadrao()
        {
            // "[div]" must match "DIV" and " cliente " must match "Cliente", with the value
            // trimmed; the Cliente under [OUTRA] must be ignored.
            INIFile ini = new INIFile(Arquivo("[OUTRA]\nCliente=Errado\n\n[div]\n Emails=a@mail.example\n  cliente =  Loja Central \nMes=\n[FIM]\nDiaEnvio=5\n"));

            Assert.Equal("Loja Central", ini.Read("DIV", "Cliente", "padrão"));
            // DiaEnvio sits under [FIM], not [DIV], so the default comes back.
            Assert.Equal("padrão", ini.Read("DIV", "DiaEnvio", "padrão"));
            // An empty value gives the default, not an empty string.
            Assert.Equal("padrão", ini.Read("DIV", "Mes", "padrão"));
        }

        [Fact]
        public void EscreveTrocandoOuAcrescentandoSemMexerNasOutrasLinhas()
        {
            string arquivo = Arquivo("; contadores\n[DIV]\nMes=janeiro\nDiaEnvio=5\n\n[FIM]\nX=1");
            INIFile ini = new INIFile(arquivo);

            ini.Write("DIV", "Mes", "março");
            ini.Write("DIV", "HoraEnvio", "9");
            ini.Write("NOVA", "Chave", "valor");

            // The existing key is changed where it stands, and a new key goes after the section's
            // last entry, before the blank line. A new section is added at the end, after a line
            // break is supplied for the unterminated "X=1".
            Assert.Equal("; contadores\n[DIV]\nMes=março\nDiaEnvio=5\nHoraEnvio=9\n\n[FIM]\nX=1\n[NOVA]\nChave=valor\n", File.ReadAllText(arquivo));
            Assert.Equal("março", ini.Read("DIV", "Mes", string.Empty));
        }
    }
}
