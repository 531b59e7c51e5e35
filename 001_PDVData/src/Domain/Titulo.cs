/*
 * Extends the financial Titulo with PDV display and payment fields; GerenciadorTEF starts as
 * PayGo. Equality and hashing use only Id, so two instances with the same Id match in sets and
 * dictionaries.
 */
using PDV.Data.Enums;
using PDV.Domain.Enum;

namespace PDV.Data.Domain
{
    public class Titulo : PDV.Domain.Financeiro.Titulo
    {
        public bool AVista
        {
            get => TipoRecebimento == TipoRecebimentoPDV.AVista;
        }

        public int Sequencia { get; set; }

        public GerenciadorTEF GerenciadorTEF { get; set; } = GerenciadorTEF.PayGo;

        public bool FuncaoOutros { get; set; }

        public string Atalho { get; set; }

        /// <summary>
        /// With Atalho F2 and Descricao Dinheiro this gives F2Dinheiro, while ExibicaoDescricao
        /// gives F2 - Dinheiro.
        /// </summary>
        public string DescricaoAtalho { get => Atalho + Descricao; }

        public string ExibicaoDescricao { get => Atalho + " - " + Descricao; }

        public override string ToString() => $"{Sequencia} - {Descricao}";

        public override bool Equals(object obj)
        {
            var p = obj as Titulo;

            if ((object)p == null)
            {
                return false;
            }

            return Id == p.Id;
        }

        public override int GetHashCode() => Id.GetHashCode();
    }
}
