/* Substituto (stand-in) de kernel32 para rodar sob o Mono fora do Windows: só as duas funções
 * que CamadaMetadados.INIFile chama, GetPrivateProfileString e WritePrivateProfileString.
 * Compilado em libkernel32.so, que o Mono procura ao lado de CamadaMetadados.dll.
 * O arquivo INI é lido e gravado em UTF-8. */
#include <ctype.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>

/* Posições de uma chave no arquivo: fim da última linha não vazia da seção (-1 sem a seção),
 * início e fim da linha da chave (-1 sem a chave) e o valor já sem brancos. */
typedef struct {
    long secao, linha, fimLinha;
    const char *valor, *fimValor;
} Busca;

/* Lê o arquivo inteiro, terminado em zero; NULL quando não existe. */
static char *le_arquivo(const char *nome, size_t *tam)
{
    FILE *f = fopen(nome, "rb");
    char *dados;
    if (!f)
        return NULL;
    fseek(f, 0, SEEK_END);
    *tam = ftell(f);
    fseek(f, 0, SEEK_SET);
    dados = malloc(*tam + 1);
    *tam = fread(dados, 1, *tam, f);
    dados[*tam] = 0;
    fclose(f);
    return dados;
}

/* Tira os brancos das pontas do trecho [*ini, *fim). */
static void apara(const char **ini, const char **fim)
{
    while (*ini < *fim && isspace((unsigned char)**ini))
        (*ini)++;
    while (*fim > *ini && isspace((unsigned char)(*fim)[-1]))
        (*fim)--;
}

/* O trecho [ini, fim) é o nome, sem diferenciar maiúsculas de minúsculas? */
static int mesmo_nome(const char *ini, const char *fim, const char *nome)
{
    return (size_t)(fim - ini) == strlen(nome) && strncasecmp(ini, nome, fim - ini) == 0;
}

static Busca busca(const char *dados, size_t tam, const char *secao, const char *chave)
{
    Busca b = { -1, -1, -1, NULL, NULL };
    const char *p = dados, *fimDados = dados + tam;
    int dentro = 0;
    while (p < fimDados) {
        const char *nl = memchr(p, '\n', fimDados - p);
        const char *fimLinha = nl ? nl : fimDados;
        const char *ini = p, *fim = fimLinha;
        apara(&ini, &fim);
        if (ini < fim && *ini == '[') {
            const char *nome = ini + 1, *fimNome = memchr(ini, ']', fim - ini);
            if (!fimNome)
                fimNome = fim;
            apara(&nome, &fimNome);
            dentro = b.secao < 0 && mesmo_nome(nome, fimNome, secao);
            if (dentro)
                b.secao = fimLinha - dados;
        } else if (dentro && ini < fim) {
            const char *sinal = memchr(ini, '=', fim - ini);
            b.secao = fimLinha - dados;
            if (sinal && b.linha < 0) {
                const char *fimChave = sinal;
                apara(&ini, &fimChave);
                if (mesmo_nome(ini, fimChave, chave)) {
                    b.linha = p - dados;
                    b.fimLinha = fimLinha - dados;
                    b.valor = sinal + 1;
                    b.fimValor = fim;
                    apara(&b.valor, &b.fimValor);
                }
            }
        }
        p = nl ? nl + 1 : fimDados;
    }
    return b;
}

/* Texto UTF-16 (CharSet.Unicode) convertido para UTF-8. */
static char *utf8(const uint16_t *s)
{
    size_t n = 0, i;
    char *r, *p;
    while (s[n])
        n++;
    r = p = malloc(3 * n + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) {
            *p++ = c;
        } else if (c < 0x800) {
            *p++ = 0xC0 | c >> 6;
            *p++ = 0x80 | (c & 0x3F);
        } else if (c < 0x10000) {
            *p++ = 0xE0 | c >> 12;
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        } else {
            *p++ = 0xF0 | c >> 18;
            *p++ = 0x80 | (c >> 12 & 0x3F);
            *p++ = 0x80 | (c >> 6 & 0x3F);
            *p++ = 0x80 | (c & 0x3F);
        }
    }
    *p = 0;
    return r;
}

/* Copia o valor da chave (ou o padrão) para retorno, cortado em tamanho-1 bytes sem partir um
 * caractere; devolve quantos caracteres copiou. */
int GetPrivateProfileString(const char *secao, const char *chave, const char *padrao,
                            char *retorno, int tamanho, const char *arquivo)
{
    size_t tam = 0, n, i;
    char *dados = le_arquivo(arquivo, &tam);
    const char *valor = padrao ? padrao : "";
    int caracteres = 0;
    n = strlen(valor);
    if (dados) {
        Busca b = busca(dados, tam, secao, chave);
        if (b.linha >= 0) {
            valor = b.valor;
            n = b.fimValor - b.valor;
        }
    }
    if (n > (size_t)tamanho - 1) {
        n = tamanho - 1;
        while (n > 0 && (valor[n] & 0xC0) == 0x80)
            n--;
    }
    memcpy(retorno, valor, n);
    retorno[n] = 0;
    for (i = 0; i < n; i++)
        caracteres += (retorno[i] & 0xC0) != 0x80;
    free(dados);
    return caracteres;
}

/* Troca o valor da chave na sua seção, senão a acrescenta ao fim da seção, senão acrescenta a
 * seção com a chave; as demais linhas ficam como estão. Devolve 0 na falha. */
int WritePrivateProfileString(const uint16_t *secaoW, const uint16_t *chaveW,
                              const uint16_t *valorW, const uint16_t *arquivoW)
{
    char *secao = utf8(secaoW), *chave = utf8(chaveW), *valor = utf8(valorW), *arquivo = utf8(arquivoW);
    size_t tam = 0;
    char *dados = le_arquivo(arquivo, &tam);
    FILE *f;
    Busca b;
    int escritos = -1, ok = 0;
    if (!dados)
        dados = calloc(1, 1);
    b = busca(dados, tam, secao, chave);
    if ((f = fopen(arquivo, "wb")) != NULL) {
        if (b.linha >= 0)
            escritos = fprintf(f, "%.*s%s=%s%s", (int)b.linha, dados, chave, valor, dados + b.fimLinha);
        else if (b.secao >= 0)
            escritos = fprintf(f, "%.*s\n%s=%s%s", (int)b.secao, dados, chave, valor, dados + b.secao);
        else
            escritos = fprintf(f, "%s%s[%s]\n%s=%s\n", dados, tam && dados[tam - 1] != '\n' ? "\n" : "",
                               secao, chave, valor);
        ok = (fclose(f) == 0) && escritos >= 0;
    }
    free(dados);
    free(secao);
    free(chave);
    free(valor);
    free(arquivo);
    return ok;
}
