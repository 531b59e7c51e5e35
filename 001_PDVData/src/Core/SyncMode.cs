using System;
using System.IO;

namespace PDV.Data.Core
{
    /// <summary>
    /// Modo de versionamento do Sync v2 (Bloco 2A.0).
    /// Controla qual engine de incremento de versão está ativa.
    /// </summary>
    public enum SyncVersaoModo
    {
        /// <summary>v1.0 legacy — não usa EmpresaVersao.TipoVersaoId.</summary>
        V1 = 0,

        /// <summary>v2.0 ativo — usa bucket único em EmpresaVersao + FOR UPDATE + transação.</summary>
        V2 = 1,

        /// <summary>v1.0 legacy + v2 em paralelo para comparação zero-downtime.</summary>
        Shadow = 2,
    }

    /// <summary>
    /// Ponto único de decisão do padrão Sync v2.
    /// </summary>
    /// <remarks>
    /// <para>
    /// <b>REGRA:</b> nenhum código de domínio PDV pode usar <c>if (V2...)</c>
    /// ou similar. Handlers, workers, caches e providers SEMPRE consultam
    /// <see cref="SyncMode"/> para decidir.
    /// </para>
    /// <para>
    /// O valor vem de <c>sync.versao</c> em <c>appsettings.json</c>.
    /// Em produção, o PDV é instalado com esse campo correto por ENVIRONMENT
    /// (Properties/PDV.Environment.props).
    /// </para>
    /// </remarks>
    public static class SyncMode
    {
        /// <summary>Modo efetivo — definido na inicialização do PDV.</summary>
        public static SyncVersaoModo Atual { get; private set; } = SyncVersaoModo.V1;

        /// <summary>Release ativa (bucket "release" do motor de versão v2).</summary>
        public static bool V2Habilitada => Atual == SyncVersaoModo.V2;

        /// <summary>Shadow paralelo (teste de comparação v2 vs v1).</summary>
        public static bool ShadowHabilitada => Atual == SyncVersaoModo.Shadow;

        /// <summary>Ok para qualquer engine que use EmpresaVersao.TipoVersaoId.</summary>
        public static bool V2OuShadow => Atual == SyncVersaoModo.V2 || Atual == SyncVersaoModo.Shadow;

        /// <summary>
        /// Resolve o modo a partir do campo string do appsettings.
        /// Qualquer valor desconhecido volta pra V1 (safe fallback).
        /// </summary>
        public static SyncVersaoModo Resolver(string? valor)
        {
            // A null, empty or blank value falls back to V1 before any trimming is attempted.
            if (string.IsNullOrWhiteSpace(valor))
            {
                return SyncVersaoModo.V1;
            }

            // Surrounding spaces and letter case are ignored, so " V2 " resolves to V2. Anything
            // else, such as "v3", resolves to V1.
            return valor.Trim().ToLowerInvariant() switch
            {
                "v2" => SyncVersaoModo.V2,
                "shadow" => SyncVersaoModo.Shadow,
                _ => SyncVersaoModo.V1,
            };
        }

        /// <summary>
        /// Inicializa o modo depois de carregar configurações do appsettings.
        /// Deve ser chamado uma vez — no Program.cs do PDV.UI.Rede ou no
        /// provider de ConfiguracaoSistemaPDV.
        /// </summary>
        public static void InicializarDoConfig(string valorConfig)
        {
            // Resolver does not throw for any string, so this catch only guarantees that V1 is the
            // mode if it ever did.
            try
            {
                Atual = Resolver(valorConfig);
            }
            catch
            {
                Atual = SyncVersaoModo.V1;
            }

            // Log em log file mesmo se Serilog ainda não está disponível
            LogBoot(valorConfig);
        }

        /// <summary>
        /// The boot line goes to its own file so that the mode choice is recorded before any other
        /// logger exists.
        /// </summary>
        private static void LogBoot(string valorConfig)
        {
            try
            {
                // Caminho absoluto: AppDomain.BaseDirectory é estável, não depende do CWD
                var baseDir = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "sync");
                // This creates only the sync folder, not a month folder; sync-boot.log grows there
                // across every start.
                if (!Directory.Exists(baseDir))
                {
                    Directory.CreateDirectory(baseDir);
                }
                // The raw config value is written in quotes next to the resolved mode. An empty or
                // misspelt setting that fell back to V1 is visible here.
                var linha = $"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [boot] sync.versao=\"{valorConfig}\" => modo resolvido: {Atual}{Environment.NewLine}";
                File.AppendAllText(System.IO.Path.Combine(baseDir, "sync-boot.log"), linha);
            }
            catch { /* nunca quebra a aplicação */ }
        }
    }
}
