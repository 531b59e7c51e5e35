using PDV.Domain.Enum;
using System.ComponentModel.DataAnnotations.Schema;
using System;

namespace PDV.Domain.Financeiro
{
    /// <summary>
    /// One cash-register session. Its properties carry no Column attributes, so columns follow
    /// whatever mapping the persistence layer applies by default.
    /// </summary>
    [Table("movimento")]
    public class Movimento : Core.ModeloPDV
    {
        public string OperadorId { get; set; }
        public string OperadorNome { get; set; }

        /// <summary>
        /// Date and time are kept apart, with HoraAbertura as text, so DataHora and ToString join
        /// the two as strings rather than as one DateTime.
        /// </summary>
        public DateTime DataAbertura { get; set; }

        public string HoraAbertura { get; set; }

        public decimal ValorAbertura { get; set; }

        /// <summary>
        /// DataFechamento is not nullable, so a session still open holds the DateTime default, not
        /// a null.
        /// </summary>
        public DateTime DataFechamento { get; set; }

        public string HoraFechamento { get; set; }

        public decimal TotalSuprimento { get; set; }

        public decimal TotalSangria { get; set; }

        public decimal TotalVenda { get; set; }

        /// <summary>
        /// Nothing in this class recomputes Saldo from the totals; it is whatever value was last
        /// assigned.
        /// </summary>
        public decimal Saldo { get; set; }

        public SituacaoMovimentoPDV Situacao { get; set; }

        public string EmpresaId { get; set; }

        public string ContaCorrenteId { get; set; }

        public int QtdeVenda { get; set; }

        public int QtdeSuprimento { get; set; }

        public int QtdeSangria { get; set; }
        
        /// <summary>
        /// Opening and closing are synced separately, each with its own status and error text, so
        /// one can succeed while the other fails.
        /// </summary>
        public SituacaoSincronizacaoPDV SincronizacaoSituacaoAbertura { get; set; }
        public string SincronizacaoErroAbertura { get; set; }

        public SituacaoSincronizacaoPDV SincronizacaoSituacaoFechamento { get; set; }
        public string SincronizacaoErroFechamento { get; set; }

        public string TerminalId { get; set; }
        public string TerminalDescricao { get; set; }

        /// <summary>
        /// Numero sequencial do movimento utilizado para pegar o ultimo movimento no backoffice
        /// </summary>
        public int Sequencia { get; set; }

        /// <summary>
        /// NotMapped: this is never read from or written to the database.
        /// </summary>
        [NotMapped]
        public bool ItemPendenteSincronizado { get; set; }

        /// <summary>
        /// Read-only and not mapped. The date format follows the current culture, for example
        /// "05/03/2024 - 08:15".
        /// </summary>
        [NotMapped]
        public string DataHora { get => DataAbertura.ToShortDateString() + " - " + HoraAbertura; }

        public override string ToString()
        {
            return $"Movimento #{Sequencia} - {DataAbertura.ToShortDateString()} {HoraAbertura} - Saldo: {Saldo}";
        }
    }

    /// <summary>
    /// Per-payment-type balance for one Movimento, with the amount entered, withdrawn, counted on
    /// closing, and the difference.
    /// </summary>
    public class MovimentoTitulo : Core.ModeloPDV
    {
        /// <summary>
        /// TituloId and MovimentoId form the link between a Titulo and a Movimento.
        /// </summary>
        public string TituloId { get; set; }

        public string MovimentoId { get; set; }

        public decimal ValorEntrada { get; set; }

        public decimal ValorSaida { get; set; }

        public decimal Saldo { get; set; }

        public decimal ValorConferencia { get; set; }

        public decimal ValorDiferenca { get; set; }

        /// <summary>
        /// Campo adicionado pois precisa ser populado quando adiciona os 
        /// titulos ao movimento responsavel pelo componetne dataGridView que reporesenta
        /// os titulor ne itens do movimento componetne que e uma nova forma de
        /// abertura de caixa e nao existe mais o frmTroco
        /// </summary>
        public string TituloDescricao { get; set; }
        
        /// <summary>
        /// Propriede adicionada pois precisa ser populado quando adiciona os 
        /// titulos ao movimento responsavel pelo componetne dataGridView que reporesenta
        /// os titulor ne itens do movimento componetne que e uma nova forma de
        /// abertura de caixa e nao existe mais o frmTroco
        /// </summary>
        public TipoTituloPDV TituloTipoTitulo { get; set; }

        /// <summary>
        /// Propriede adicionada pois precisa ser populado quando adiciona os 
        /// titulos ao movimento responsavel pelo componetne dataGridView que reporesenta
        /// os titulor ne itens do movimento componetne que e uma nova forma de
        /// abertura de caixa e nao existe mais o frmTroco
        /// </summary>
        public TipoRecebimentoPDV TituloTipoRecebimento { get; set; }

        /// <summary>
        /// Propriede adicionada pois precisa ser populado quando adiciona os 
        /// titulos ao movimento responsavel pelo componetne dataGridView que reporesenta
        /// os titulor ne itens do movimento componetne que e uma nova forma de
        /// abertura de caixa e nao existe mais o frmTroco
        /// </summary>
        public int TituloCodigoInterno { get; set; }
    }
}
