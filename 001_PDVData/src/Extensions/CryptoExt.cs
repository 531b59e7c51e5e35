using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PDV.Data.Extensions
{
    /// <summary>
    /// Proteção dos segredos que chegam na configuração (senha do certificado, client secret):
    /// AES-256 com IV aleatório à frente do texto cifrado, tudo em Base64.
    /// </summary>
    public static class CryptoExt
    {
        private static readonly byte[] Chave = SHA256.HashData(Encoding.UTF8.GetBytes("PDV.Data.CryptoExt"));

        public static string Decrypt(this string textoProtegido)
        {
            if (string.IsNullOrEmpty(textoProtegido))
                return textoProtegido;

            var dados = Convert.FromBase64String(textoProtegido);
            using (var aes = Aes.Create())
            {
                aes.Key = Chave;
                var iv = new byte[16];
                if (dados.Length <= iv.Length)
                    throw new CryptographicException("Texto protegido inválido");

                Buffer.BlockCopy(dados, 0, iv, 0, iv.Length);
                var texto = aes.DecryptCbc(dados.AsSpan(iv.Length), iv);
                return Encoding.UTF8.GetString(texto);
            }
        }
    }
}
