using System;
using System.Collections.Generic;

namespace PDV.Data.Pix
{
    /// <summary>
    /// Input normalizado do PDV para criar uma cobrança imediata (cob) no PSP.
    /// </summary>
    public sealed class PixCobrancaInput
    {
        /// <summary>
        /// Sent to the bank as the charge identifier, so it must satisfy the format checked by
        /// PixTxIdGenerator.IsValido.
        /// </summary>
        public string TxId { get; set; }
        public decimal Valor { get; set; }
        public string ChavePix { get; set; }
        public string SolicitacaoPagador { get; set; }
        /// <summary>Expiração da cobrança em segundos a partir da criação. PDV usa 900 (15min) por padrão.</summary>
        public int ExpiracaoSegundos { get; set; }
        /// <summary>
        /// Optional; GerarCobrancaAsync never sets Devedor or InfoAdicionais.
        /// </summary>
        public PixDevedor Devedor { get; set; }
        public IReadOnlyList<PixInfoAdicional> InfoAdicionais { get; set; }
    }

    public sealed class PixDevedor
    {
        public string Documento { get; set; }
        public bool IsCnpj { get; set; }
        public string Nome { get; set; }
    }

    public sealed class PixInfoAdicional
    {
        public string Nome { get; set; }
        public string Valor { get; set; }
    }

    /// <summary>
    /// Resultado da criação de uma cobrança imediata no PSP.
    /// </summary>
    public sealed class PixCobrancaCriada
    {
        public string TxId { get; set; }
        /// <summary>Status do PSP em forma bruta.</summary>
        public string Status { get; set; }
        /// <summary>EMV/brcode do QR Code (string BR-EMVCo).</summary>
        public string BrCode { get; set; }
        /// <summary>URL canônica do QR Code do PSP (quando disponível).</summary>
        public string Location { get; set; }
        public decimal Valor { get; set; }
        public DateTime Criacao { get; set; }
        /// <summary>
        /// Zero or less means the bank gave no expiry, and the service then uses its own default.
        /// </summary>
        public int ExpiracaoSegundos { get; set; }
        /// <summary>JSON da resposta original do PSP.</summary>
        public string RawResponseJson { get; set; }
    }

    /// <summary>
    /// Estado atual de uma cobrança no PSP. Quando <see cref="Status"/> == "CONCLUIDA" e <see cref="Pix"/> tem registros,
    /// o pagamento está confirmado.
    /// </summary>
    public sealed class PixCobrancaConsulta
    {
        public string TxId { get; set; }
        /// <summary>Status do PSP em forma bruta (ex.: "ATIVA", "CONCLUIDA", "REMOVIDA_PELO_USUARIO_RECEBEDOR").</summary>
        public string Status { get; set; }
        public decimal Valor { get; set; }
        /// <summary>Lista de pagamentos efetivamente recebidos.</summary>
        public IReadOnlyList<PixRecebido> Pix { get; set; }
        public string RawResponseJson { get; set; }
        /// <summary>EMV/brcode do QR Code — preenchido quando disponível na resposta.</summary>
        public string BrCode { get; set; }
    }

    /// <summary>
    /// One payment received against a charge; Horario becomes the local payment date when
    /// confirmed.
    /// </summary>
    public sealed class PixRecebido
    {
        public string EndToEndId { get; set; }
        public string TxId { get; set; }
        public decimal Valor { get; set; }
        public DateTime Horario { get; set; }
        public string PagadorDocumento { get; set; }
        public bool PagadorIsCnpj { get; set; }
        public string PagadorNome { get; set; }
    }
}
