using System;
using System.Globalization;
using System.Linq;
using System.Text;

namespace PDV.Data.Extensions
{
    public static class StringExt
    {
        /// <summary>
        /// Mantém apenas letras e números, ex.: "12.345-678" vira "12345678".
        /// </summary>
        public static string LetrasNumeros(this string texto)
        {
            if (texto == null)
                return null;

            return new string(texto.Where(char.IsLetterOrDigit).ToArray());
        }

        public static bool IsCpf(this string texto)
        {
            var cpf = texto.LetrasNumeros();
            if (cpf == null || cpf.Length != 11 || !cpf.All(char.IsDigit) || cpf.Distinct().Count() == 1)
                return false;

            return DigitoModulo11(cpf.Substring(0, 9), 10) == cpf[9] - '0'
                && DigitoModulo11(cpf.Substring(0, 10), 11) == cpf[10] - '0';
        }

        public static bool IsCnpj(this string texto)
        {
            var cnpj = texto.LetrasNumeros();
            if (cnpj == null || cnpj.Length != 14 || !cnpj.All(char.IsDigit) || cnpj.Distinct().Count() == 1)
                return false;

            return DigitoModulo11(cnpj.Substring(0, 12), 9) == cnpj[12] - '0'
                && DigitoModulo11(cnpj.Substring(0, 13), 9) == cnpj[13] - '0';
        }

        /// <summary>
        /// Dígito verificador módulo 11. Para CPF os pesos descem a partir de pesoInicial; para CNPJ
        /// (pesoInicial 9) os pesos sobem de 2 a 9 da direita para a esquerda.
        /// </summary>
        private static int DigitoModulo11(string numeros, int pesoInicial)
        {
            int soma = 0;
            for (int i = 0; i < numeros.Length; i++)
            {
                int peso = pesoInicial == 9 ? 2 + (numeros.Length - 1 - i) % 8 : pesoInicial - i;
                soma += (numeros[i] - '0') * peso;
            }
            int resto = soma % 11;
            return resto < 2 ? 0 : 11 - resto;
        }

        /// <summary>
        /// Remove acentos, quebras de linha e caracteres que o XML da NF-e não aceita.
        /// </summary>
        public static string NormalizarTextoNFe(this string texto)
        {
            if (string.IsNullOrEmpty(texto))
                return texto;

            var sb = new StringBuilder();
            foreach (var c in texto.Normalize(NormalizationForm.FormD))
            {
                if (CharUnicodeInfo.GetUnicodeCategory(c) == UnicodeCategory.NonSpacingMark)
                    continue;
                if (c == '\r' || c == '\n' || c == '\t')
                    sb.Append(' ');
                else if (c >= ' ' && c <= '~' && c != '<' && c != '>' && c != '&' && c != '"' && c != '\'')
                    sb.Append(c);
            }
            return sb.ToString().Trim();
        }

        /// <summary>
        /// Sigla da UF ("SP") para o estado da NF-e; uma sigla desconhecida lança ArgumentException.
        /// </summary>
        public static DFe.Classes.Entidades.Estado EstadoSigla(this string uf)
        {
            return Enum.Parse<DFe.Classes.Entidades.Estado>(uf.Trim().ToUpperInvariant());
        }
    }
}
