using Newtonsoft.Json;
using System;

namespace PDV.Data.Pix.Sicoob.Dtos
{
    /// <summary>
    /// DTO para PIX recebido
    /// </summary>
    public sealed class SicoobPixRecebido
    {
        /// <summary>
        /// ID end-to-end do PIX
        /// </summary>
        public string EndToEndId { get; set; }

        /// <summary>
        /// ID da cobrança
        /// </summary>
        [JsonProperty("txid")]
        public string TxId { get; set; }

        /// <summary>
        /// Valor recebido
        /// </summary>
        public string Valor { get; set; }

        /// <summary>
        /// Chave do recebedor
        /// </summary>
        public string ChaveRecebedor { get; set; }

        /// <summary>
        /// Data/hora do pagamento
        /// </summary>
        public DateTime? Horario { get; set; }

        /// <summary>
        /// Informações do pagador
        /// </summary>
        public string InfoPagador { get; set; }

        /// <summary>
        /// Dados do pagador
        /// </summary>
        public SicoobPixPagador Pagador { get; set; }
    }

    /// <summary>
    /// DTO para informações do pagador PIX
    /// </summary>
    public sealed class SicoobPixPagador
    {
        /// <summary>
        /// CPF do pagador
        /// </summary>
        public string Cpf { get; set; }

        /// <summary>
        /// CNPJ do pagador
        /// </summary>
        public string Cnpj { get; set; }

        /// <summary>
        /// Nome do pagador
        /// </summary>
        public string Nome { get; set; }
    }
}
