// Stand-in da API PIX do Sicoob: linha de comando que sobe o substituto, o proxy e grava AC e certificado A1 de teste.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace Sicoob.Stub
{
    public static class Program
    {
        // dotnet run --project stubs/Sicoob -- --porta 7443 --proxy 7080 --dir /tmp/sicoob-stub --cliente ID:SEGREDO [--senha-certificado 1234]
        public static async Task Main(string[] args)
        {
            int porta = 0, proxy = 0;
            string dir = Path.Combine(Path.GetTempPath(), "sicoob-stub"), senha = "1234";
            var clientes = new Dictionary<string, string>();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--porta": porta = int.Parse(args[i + 1]); break;
                    case "--proxy": proxy = int.Parse(args[i + 1]); break;
                    case "--dir": dir = args[i + 1]; break;
                    case "--senha-certificado": senha = args[i + 1]; break;
                    case "--cliente":
                        var p = args[i + 1].Split(':', 2);
                        clientes[p[0]] = p.Length > 1 ? p[1] : "";
                        break;
                }
            }
            if (clientes.Count == 0)
            {
                Console.Error.WriteLine("Informe ao menos um --cliente client_id:client_secret");
                Environment.Exit(2);
            }

            await using var stub = new SicoobStub(clientes);
            await stub.IniciarAsync(porta, proxy);

            Directory.CreateDirectory(dir);
            var ac = stub.Ac.ExportCertificatePem() + "\n";
            File.WriteAllText(Path.Combine(dir, "ac.pem"), ac);
            // bundle para SSL_CERT_FILE: as AC do sistema mais a AC de teste
            var sistema = new[] { "/etc/ssl/certs/ca-certificates.crt", "/etc/pki/tls/certs/ca-bundle.crt", "/etc/ssl/cert.pem" };
            var bundle = "";
            foreach (var f in sistema) if (File.Exists(f)) { bundle = File.ReadAllText(f) + "\n"; break; }
            File.WriteAllText(Path.Combine(dir, "ca-bundle.pem"), bundle + ac);
            File.WriteAllBytes(Path.Combine(dir, "cliente.pfx"), stub.EmitirCertificadoCliente("EMPRESA TESTE PDV", senha));

            Console.WriteLine($"Stand-in Sicoob em https://127.0.0.1:{stub.Porta} (proxy http://127.0.0.1:{stub.PortaProxy})");
            Console.WriteLine($"export HTTPS_PROXY=http://127.0.0.1:{stub.PortaProxy}");
            Console.WriteLine("export NO_PROXY=127.0.0.1,localhost");
            Console.WriteLine($"export SSL_CERT_FILE={Path.Combine(dir, "ca-bundle.pem")}");
            Console.WriteLine($"Certificado A1 de teste: {Path.Combine(dir, "cliente.pfx")} (senha {senha})");
            Console.WriteLine($"Pagar: POST https://127.0.0.1:{stub.Porta}/stub/cob/{{txid}}/pagar  {{\"pagador\":{{\"nome\":\"...\",\"cpf\":\"...\"}}}}");

            // até Ctrl+C ou SIGTERM
            await stub.AguardarParadaAsync();
        }
    }
}
