using System;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.Extensions.DependencyInjection;
using PDV.Data.Core;
using PDV.Data.Domain.Sistema;

namespace PDV.Tests
{
    /// <summary>
    /// Sobe o stand-in do Gestor (stubs/Gestor) em 127.0.0.1, porta livre, e aponta o PDVClient para ele.
    /// </summary>
    public sealed class GestorTeste : IDisposable
    {
        public WebApplication App { get; }
        public Armazem Armazem => App.Services.GetRequiredService<Armazem>();
        public string Url { get; }

        /// <param name="preparar">Ajustes no servidor antes de subir, como uma rota fora do ar.</param>
        public GestorTeste(bool autenticar = true, Action<WebApplication> preparar = null)
        {
            App = GestorServidor.Criar(new[] { "--urls", "http://127.0.0.1:0" });
            preparar?.Invoke(App);
            App.StartAsync().GetAwaiter().GetResult();
            Url = App.Urls.First();
            AppInfo.DadosConexaoAPI = new ConfiguracaoConexaoLocal
            {
                ApiEnderecoServidor = Url, ApiUsuario = "pdv", ApiSenha = "pdv123", ApiBancoDados = "gestor"
            };
            PDVClient.BearerToken = null;
            PDVClient.InitNewClient();
            if (autenticar)
                PDVClient.Autenticar();
        }

        public void Dispose()
        {
            App.StopAsync().GetAwaiter().GetResult();
            ((IDisposable)App).Dispose();
        }
    }
}
