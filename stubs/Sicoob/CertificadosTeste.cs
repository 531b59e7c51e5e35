// Stand-in da API PIX do Sicoob: AC de teste e certificados (servidor e A1 do cliente) gerados na hora.
using System;
using System.Net;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace Sicoob.Stub
{
    public static class CertificadosTeste
    {
        public static X509Certificate2 CriarAc()
        {
            using var rsa = RSA.Create(2048);
            var req = new CertificateRequest("CN=AC de Teste Sicoob Stand-in", rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(true, false, 0, true));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.KeyCertSign | X509KeyUsageFlags.CrlSign, true));
            req.CertificateExtensions.Add(new X509SubjectKeyIdentifierExtension(req.PublicKey, false));
            var ac = req.CreateSelfSigned(DateTimeOffset.UtcNow.AddHours(-1), DateTimeOffset.UtcNow.AddDays(30));
            return X509CertificateLoader.LoadPkcs12(ac.Export(X509ContentType.Pfx), null, X509KeyStorageFlags.Exportable);
        }

        /// <summary>Certificado de servidor para os nomes dados (DNS ou IP), emitido pela AC.</summary>
        public static X509Certificate2 CriarServidor(X509Certificate2 ac, string[] nomes)
        {
            var san = new SubjectAlternativeNameBuilder();
            foreach (var n in nomes)
            {
                if (IPAddress.TryParse(n, out var ip)) san.AddIpAddress(ip);
                else san.AddDnsName(n);
            }
            var ext = new X509Extension[]
            {
                san.Build(),
                new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.1") }, false)
            };
            return Emitir(ac, "CN=" + nomes[0], ext, null);
        }

        /// <summary>Certificado de cliente (o "A1" da empresa) em PFX com a senha dada.</summary>
        public static byte[] CriarCliente(X509Certificate2 ac, string nome, string senha)
        {
            var ext = new X509Extension[]
            {
                new X509EnhancedKeyUsageExtension(new OidCollection { new Oid("1.3.6.1.5.5.7.3.2") }, false)
            };
            return Emitir(ac, "CN=" + nome, ext, senha).Export(X509ContentType.Pfx, senha);
        }

        private static X509Certificate2 Emitir(X509Certificate2 ac, string sujeito, X509Extension[] ext, string senha)
        {
            using var rsa = RSA.Create(2048);
            var req = new CertificateRequest(sujeito, rsa, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1);
            req.CertificateExtensions.Add(new X509BasicConstraintsExtension(false, false, 0, false));
            req.CertificateExtensions.Add(new X509KeyUsageExtension(X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.KeyEncipherment, true));
            foreach (var e in ext) req.CertificateExtensions.Add(e);
            var serial = RandomNumberGenerator.GetBytes(12);
            serial[0] &= 0x7F;
            using var pub = req.Create(ac, DateTimeOffset.UtcNow.AddMinutes(-30), DateTimeOffset.UtcNow.AddDays(29), serial);
            using var comChave = pub.CopyWithPrivateKey(rsa);
            return X509CertificateLoader.LoadPkcs12(comChave.Export(X509ContentType.Pfx, senha), senha, X509KeyStorageFlags.Exportable);
        }

        /// <summary>True se o certificado foi emitido pela AC e está na validade.</summary>
        public static bool EmitidoPor(X509Certificate2 cert, X509Certificate2 ac)
        {
            using var chain = new X509Chain();
            chain.ChainPolicy.TrustMode = X509ChainTrustMode.CustomRootTrust;
            chain.ChainPolicy.CustomTrustStore.Add(ac);
            chain.ChainPolicy.RevocationMode = X509RevocationMode.NoCheck;
            return chain.Build(cert);
        }
    }
}
