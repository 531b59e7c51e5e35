// Stand-in da API PIX do Sicoob: proxy HTTPS em 127.0.0.1 que leva o CONNECT dos nomes do Sicoob ao substituto.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Sicoob.Stub
{
    public sealed class ProxyTunel : IDisposable
    {
        private readonly TcpListener _listener;
        private readonly int _portaDestino;
        private readonly string[] _hosts;
        private readonly CancellationTokenSource _cts = new CancellationTokenSource();

        public int Porta => ((IPEndPoint)_listener.LocalEndpoint).Port;

        public ProxyTunel(int porta, int portaDestino, string[] hosts)
        {
            _listener = new TcpListener(IPAddress.Loopback, porta);
            _portaDestino = portaDestino;
            _hosts = hosts;
        }

        public void Iniciar()
        {
            _listener.Start();
            _ = Task.Run(async () =>
            {
                while (!_cts.IsCancellationRequested)
                {
                    TcpClient cliente;
                    try { cliente = await _listener.AcceptTcpClientAsync(_cts.Token); }
                    catch { break; }
                    _ = Task.Run(() => AtenderAsync(cliente));
                }
            });
        }

        private async Task AtenderAsync(TcpClient cliente)
        {
            using (cliente)
            {
                var entrada = cliente.GetStream();
                var cabecalho = await LerCabecalhoAsync(entrada);
                var partes = (cabecalho ?? "").Split(' ');
                // "CONNECT api.sicoob.com.br:443 HTTP/1.1"
                var host = partes.Length >= 3 && partes[0] == "CONNECT" ? partes[1].Split(':')[0].ToLowerInvariant() : null;
                if (host == null || !_hosts.Contains(host))
                {
                    await Responder(entrada, "HTTP/1.1 403 Forbidden\r\nContent-Length: 0\r\n\r\n");
                    return;
                }

                using var destino = new TcpClient();
                await destino.ConnectAsync(IPAddress.Loopback, _portaDestino);
                var saida = destino.GetStream();
                await Responder(entrada, "HTTP/1.1 200 Connection established\r\n\r\n");
                await Task.WhenAny(entrada.CopyToAsync(saida), saida.CopyToAsync(entrada));
            }
        }

        private static async Task<string> LerCabecalhoAsync(NetworkStream s)
        {
            var sb = new StringBuilder();
            var b = new byte[1];
            while (sb.Length < 8192 && await s.ReadAsync(b, 0, 1) == 1)
            {
                sb.Append((char)b[0]);
                if (sb.Length >= 4 && sb.ToString(sb.Length - 4, 4) == "\r\n\r\n")
                    return sb.ToString().Split("\r\n")[0];
            }
            return null;
        }

        private static Task Responder(NetworkStream s, string texto)
        {
            var bytes = Encoding.ASCII.GetBytes(texto);
            return s.WriteAsync(bytes, 0, bytes.Length);
        }

        public void Dispose()
        {
            _cts.Cancel();
            _listener.Stop();
        }
    }
}
