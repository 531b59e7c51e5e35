/*
 * Marks queued sales, cash movements, supplies (Suprimento) and withdrawals (Sangria) as
 * synchronized. Each item is marked both in the local database, through its repository, and on the
 * in-memory object. AtualizarItensPendentes walks the queue and picks the repository by the
 * runtime type of each item. It sets the object's ItemPendenteSincronizado flag only after the
 * repository call returns, so a later pass over the same objects skips them.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using PDV.Data.Core;
using PDV.Data.Repository;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro;
using PDV.Domain.Vendas;
using Movimento = PDV.Domain.Financeiro.Movimento;

namespace PDV.Data.Controllers
{
    public class AtualizacaoPendenteController
    {
        /// <summary>
        /// The repositories are created once per controller and reused for every item of every
        /// call.
        /// </summary>
        private readonly VendaRepository _vendaRepository;
        private readonly MovimentoRepository _movimentoRepository;
        private readonly SangriaSuprimentoRepository _repositorySangriaSuprimento;

        public AtualizacaoPendenteController()
        {
            _vendaRepository = new VendaRepository();
            _movimentoRepository = new MovimentoRepository();
            _repositorySangriaSuprimento = new SangriaSuprimentoRepository();
        }

        public void AtualizarItensPendentes(ConcurrentQueue<object> itens)
        {
            List<object> itensASincronizar = new List<object>();

            // Enumerating a ConcurrentQueue works on a snapshot and removes nothing, so the items
            // stay queued after this method; only their flag records that they were handled.
            foreach (var item in itens)
            {
                // A transaction is begun on the movement connection for each item and committed
                // after the switch, even when the item was already flagged or matched no case. If
                // a repository call throws, the flag stays false, the transaction is disposed
                // without commit and the remaining items are not processed.
                var conexaoMov = Conexao.GetConexaoMov();
                using (var trans = conexaoMov.BeginTransaction())
                {
                    switch (item)
                    {
                        case Venda venda:
                        {
                            if (!venda.ItemPendenteSincronizado)
                            {
                                _vendaRepository.AtualizarSituacaoSincronizacao(venda);
                                venda.ItemPendenteSincronizado = true;
                                itensASincronizar.Add(item);
                            }
                            break;
                        }
                        case Movimento movimento:
                        {
                            if (!movimento.ItemPendenteSincronizado)
                            {
                                _movimentoRepository.AtualizarSituacaoSincronizacao(movimento);
                                movimento.ItemPendenteSincronizado = true;
                                itensASincronizar.Add(item);
                            }
                            break;
                        }
                        case Suprimento suprimento:
                        {
                            if (!suprimento.ItemPendenteSincronizado)
                            {
                                // Suprimento and Sangria share one repository, so the type
                                // argument tells it which kind of record to update.
                                _repositorySangriaSuprimento.AtualizarSituacaoSincronizacao(typeof(Suprimento),suprimento);
                                suprimento.ItemPendenteSincronizado = true;
                                itensASincronizar.Add(item);
                            }
                            break;
                        }
                        case Sangria sangria:
                        {
                            if (!sangria.ItemPendenteSincronizado)
                            {
                                _repositorySangriaSuprimento.AtualizarSituacaoSincronizacao(typeof(Sangria),sangria);
                                sangria.ItemPendenteSincronizado = true;
                                itensASincronizar.Add(item);
                            }
                            break;
                        }
                    }

                    trans.Commit();
                }
            }
        }
    }
}
