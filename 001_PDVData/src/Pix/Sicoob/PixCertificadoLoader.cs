/*
 * Loads each company's A1 certificate for Sicoob PIX mTLS from the `configuracao` table, decrypts
 * its stored password, decodes the base64 .pfx and builds an X509Certificate2 that must have a
 * private key. Loaded certificates are cached per empresaId in a concurrent dictionary. Every
 * caller gets the same instance until NotAfter passes or Invalidar removes it. Every failure after
 * the argument check surfaces as an InvalidOperationException with a user-facing message, and the
 * underlying exception is kept as the inner exception where there is one.
 */
using Dapper;
using PDV.Data.Core;
using PDV.Data.Extensions;
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace PDV.Data.Pix.Sicoob
{
    /// <summary>
    /// Carrega o certificado A1 (.pfx) da empresa direto do banco <c>configuracao</c>
    /// (campos <c>certificado_digital_arquivo</c> + <c>certificado_senha</c>) para uso no mTLS PIX Sicoob.
    /// Mantém cache por empresa (chave = empresaId) com lifetime igual ao NotAfter do certificado.
    /// </summary>
    public static class PixCertificadoLoader
    {
        private static readonly ConcurrentDictionary<string, X509Certificate2> _cache =
            new ConcurrentDictionary<string, X509Certificate2>();

        /// <summary>
        /// Marks the private key exportable, stores it in the current user's key store and keeps it
        /// persisted there rather than treating it as temporary.
        /// </summary>
        const X509KeyStorageFlags FlagsPadrao =
            X509KeyStorageFlags.Exportable | X509KeyStorageFlags.PersistKeySet | X509KeyStorageFlags.UserKeySet;

        /// <summary>
        /// Carrega o <see cref="X509Certificate2"/> com chave privada para a empresa informada.
        /// Lança <see cref="InvalidOperationException"/> caso não haja certificado, senha, modo arquivo (b64 vazio) ou cert vencido.
        /// </summary>
        public static X509Certificate2 Load(string empresaId)
        {
            if (string.IsNullOrWhiteSpace(empresaId))
                throw new ArgumentException("empresaId é obrigatório.", nameof(empresaId));

            // A cached certificate past its NotAfter is removed and disposed here, and the code
            // then falls through to a fresh database load.
            if (_cache.TryGetValue(empresaId, out var cached))
            {
                if (cached.NotAfter > DateTime.UtcNow) return cached;
                Invalidar(empresaId);
            }

            // Dapper maps the aliased columns onto CertConfigRow. FirstOrDefault takes the first
            // row if a company has several, and yields null if it has none.
            var row = Conexao.GetConexaoCad().Query<CertConfigRow>(@"
                SELECT certificado_local AS CertificadoLocal,
                       certificado_digital_arquivo AS CertificadoDigitalArquivo,
                       certificado_senha AS CertificadoSenha
                FROM configuracao
                WHERE empresa_id = @EmpresaId", new { EmpresaId = empresaId }).FirstOrDefault();

            if (row == null)
                throw new InvalidOperationException(PixErrors.CERTIFICADO_OBRIGATORIO);

            // A blank value counts as file mode. For example, " 2 " trims to "2" and passes, while
            // "1" is rejected.
            if (!EhCertificadoArquivo(row.CertificadoLocal))
                throw new InvalidOperationException(
                    "PIX exige o certificado A1 cadastrado como 'Arquivo'. Certificado em Repositório do Windows não é suportado.");

            if (string.IsNullOrWhiteSpace(row.CertificadoDigitalArquivo))
                throw new InvalidOperationException(PixErrors.CERTIFICADO_OBRIGATORIO);

            if (string.IsNullOrWhiteSpace(row.CertificadoSenha))
                throw new InvalidOperationException("Senha do certificado A1 não disponível na base. Gere uma nova carga de dados.");

            string senhaPlana;
            try
            {
                // Decrypt is a project extension, so any exception it throws is wrapped here.
                senhaPlana = row.CertificadoSenha.Decrypt();
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Não foi possível descriptografar a senha do certificado A1.", ex);
            }

            byte[] pfx;
            try
            {
                // Only a FormatException is translated here, and it marks malformed base64.
                pfx = Convert.FromBase64String(row.CertificadoDigitalArquivo);
            }
            catch (FormatException ex)
            {
                throw new InvalidOperationException("Conteúdo do certificado A1 armazenado está corrompido (base64 inválido).", ex);
            }

            // Guards against stored text that decodes to no bytes at all.
            if (pfx.Length == 0)
                throw new InvalidOperationException(PixErrors.CERTIFICADO_OBRIGATORIO);

            X509Certificate2 cert;
            try
            {
                // A wrong password and corrupt .pfx data both throw here, and both produce the
                // same wrapped message.
                cert = new X509Certificate2(pfx, senhaPlana, FlagsPadrao);
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("Falha ao carregar o certificado A1: senha incorreta ou arquivo corrompido.", ex);
            }

            if (cert.NotAfter <= DateTime.UtcNow)
            {
                // The expiry date is read before Dispose because the message formats it
                // afterwards. Rejected certificates are disposed and never cached.
                var vencimento = cert.NotAfter;
                cert.Dispose();
                throw new InvalidOperationException($"O certificado A1 da empresa venceu em {vencimento:dd/MM/yyyy}. Renove e gere nova carga.");
            }

            if (!cert.HasPrivateKey)
            {
                cert.Dispose();
                throw new InvalidOperationException("O certificado A1 armazenado não tem chave privada acessível (mTLS requer chave privada).");
            }

            // The cache is written only after every check has passed, and the indexer replaces any
            // entry already stored for this company.
            _cache[empresaId] = cert;
            return cert;
        }

        private static bool EhCertificadoArquivo(string certificadoLocal)
        {
            if (string.IsNullOrWhiteSpace(certificadoLocal)) return true;
            var normalizado = certificadoLocal.Trim();
            if (string.Equals(normalizado, "Arquivo", StringComparison.OrdinalIgnoreCase)) return true;
            return int.TryParse(normalizado, out var numerico) && numerico == 2;
        }

        /// <summary>
        /// Força o descarte do certificado em cache para a empresa.
        /// Útil quando o admin atualiza o <c>.pfx</c> sem encerrar o PDV.
        /// </summary>
        public static void Invalidar(string empresaId)
        {
            // The old certificate is disposed only if an entry was actually removed, and any
            // exception from Dispose is ignored.
            if (_cache.TryRemove(empresaId, out var antigo))
            {
                try { antigo.Dispose(); } catch { /* ignora */ }
            }
        }

        /// <summary>
        /// The property names must match the SQL column aliases, because Dapper binds by name.
        /// </summary>
        private sealed class CertConfigRow
        {
            public string CertificadoLocal { get; set; }
            public string CertificadoDigitalArquivo { get; set; }
            public string CertificadoSenha { get; set; }
        }
    }
}
