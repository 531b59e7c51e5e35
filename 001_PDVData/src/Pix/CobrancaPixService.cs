using PDV.Data.Pix.Dto;
using PDV.Data.Pix.Sicoob;
using PDV.Data.Repository;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro;
using PDV.Domain.Financeiro.Pix;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace PDV.Data.Pix
{
    /// <summary>
    /// Creates, polls, confirms and cancels instant-payment charges; the local TransacaoPix record
    /// is the state the UI reads, and once it leaves Pendente no method here calls the bank again.
    /// </summary>
    public sealed class CobrancaPixService
    {
        /// <summary>
        /// Used both as the requested expiry and as the fallback when the bank returns no expiry or
        /// the remaining time has already reached zero.
        /// </summary>
        private const int EXPIRACAO_SEGUNDOS = 900; // 15 min — janela típica PDV

        private readonly SicoobPixProvider _provider;
        private readonly TituloRepository _tituloRepo = new TituloRepository();
        private readonly ContaCorrenteRepository _contaRepo = new ContaCorrenteRepository();
        private readonly BancoApiCredencialRepository _credRepo = new BancoApiCredencialRepository();
        private readonly TransacaoPixRepository _transacaoRepo = new TransacaoPixRepository();

        /// <summary>
        /// Builds its own provider and repositories, so every instance talks to the same bank
        /// client chain with no injection point.
        /// </summary>
        public CobrancaPixService()
        {
            var client = new SicoobApiClient(new SicoobOAuthClient());
            _provider = new SicoobPixProvider(client);
        }

        /// <summary>
        /// Gera cobrança PIX imediata (cob) para o título informado.
        /// </summary>
        /// <param name="tituloId">Id do título "PIX Gateway" (TipoTitulo=15 + TipoPix=2(GATEWAY)).</param>
        /// <param name="vendaId">Id da venda (pode ser vazio se a cobrança é independente).</param>
        /// <param name="valor">Valor a cobrar.</param>
        /// <param name="ct">Token de cancelamento.</param>
        public async Task<CobrancaPixResultDto> GerarCobrancaAsync(
            string tituloId,
            string vendaId,
            decimal valor,
            CancellationToken ct = default)
        {
            #region #1 Validar título e resolver conta/credencial/chave

            if (string.IsNullOrEmpty(tituloId))
                throw new ArgumentException("Título é obrigatório.", nameof(tituloId));

            if (valor <= 0)
                throw new ArgumentException("Valor deve ser maior que zero.", nameof(valor));

            var titulo = _tituloRepo.GetById(tituloId);
            if (titulo == null)
                throw new InvalidOperationException("Título não encontrado.");

            // Only titles of the instant-payment type with the gateway PIX kind can raise a bank
            // charge; other PIX titles are rejected before any network call.
            if (titulo.TipoTitulo != TipoTituloPDV.PagamentoInstantaneoPIX ||
                titulo.TipoPix != TipoPixPDV.Gateway)
            {
                throw new InvalidOperationException(
                    "O título informado não está configurado como PIX Gateway. " +
                    "O título precisa ser 'Pagamento instantâneo (PIX)' com Tipo PIX = 'Integrado (gateway)'.");
            }

            if (string.IsNullOrEmpty(titulo.ContaCorrenteId))
                throw new InvalidOperationException("O título PIX Gateway precisa estar vinculado a uma conta corrente (no Gestor).");

            var conta = _contaRepo.GetById(titulo.ContaCorrenteId);
            if (conta == null)
                throw new InvalidOperationException("Conta corrente do título não encontrada.");

            if (string.IsNullOrWhiteSpace(conta.ChavePix))
                throw new InvalidOperationException("A conta corrente vinculada ao título não tem chave PIX cadastrada (configure no Gestor).");

            // The key is normalized before validation and the normalized form is what is sent to
            // the bank and stored, so both always agree.
            var chave = ChavePixValidator.Normalizar(conta.ChavePix);
            if (!ChavePixValidator.TryValidar(chave, out _))
                throw new InvalidOperationException("A chave PIX cadastrada na conta corrente não tem um formato válido (CPF, CNPJ, email, celular +55… ou chave aleatória).");

            if (string.IsNullOrEmpty(conta.BancoApiCredencialId))
                throw new InvalidOperationException("A conta corrente do título não tem credencial da API bancária (Sicoob) vinculada. Configure no Gestor e gere uma nova carga de dados.");

            var cred = _credRepo.GetById(conta.BancoApiCredencialId);
            if (cred == null)
                throw new InvalidOperationException("A conta corrente do título não tem credencial da API bancária (Sicoob) vinculada. Configure no Gestor e gere uma nova carga de dados.");

            #endregion

            #region #2 Criar a cobrança no PSP e persistir a transação PIX local

            // The txid is generated locally before the call and reused for the later GET and
            // cancel, so it must stay the same value across all steps.
            var txid = PixTxIdGenerator.Gerar("PDV");
            var agora = DateTime.Now;
            // The record is built before the bank call so that a failed call can still be stored
            // with status Erro.
            var transacao = new TransacaoPix()
            {
                Id = Guid.NewGuid().ToString(),
                EmpresaId = cred.EmpresaId,
                VendaId = vendaId,
                TituloId = titulo.Id,
                ContaCorrenteId = conta.Id,
                TxId = txid,
                Status = StatusCobrancaPixPDV.Pendente,
                Valor = valor,
                ChavePix = chave,
                DataCriacao = agora,
                DataExpiracao = agora.AddSeconds(EXPIRACAO_SEGUNDOS)
            };

            var input = new PixCobrancaInput()
            {
                TxId = txid,
                Valor = valor,
                ChavePix = chave,
                SolicitacaoPagador = string.IsNullOrEmpty(vendaId) ? "Pagamento PDV" : $"Pagamento Venda {vendaId}",
                ExpiracaoSegundos = EXPIRACAO_SEGUNDOS
            };

            PixCobrancaCriada criada;
            try
            {
                // If this call throws, the charge is stored as Erro and the original exception is
                // rethrown; a failure to store is swallowed so it cannot mask the bank error.
                criada = await _provider.CriarCobrancaImediataAsync(cred, input, ct).ConfigureAwait(false);
            }
            catch
            {
                transacao.Status = StatusCobrancaPixPDV.Erro;
                try { _transacaoRepo.Create(transacao); } catch { /* ignora falha de log */ }
                throw;
            }

            transacao.QrCodePayload = criada.BrCode;
            transacao.Location = criada.Location;
            transacao.GatewayResposta = criada.RawResponseJson;

            // se a API devolveu expiração, respeita; senão usa o padrão
            var expiracaoFinal = criada.ExpiracaoSegundos > 0 ? criada.ExpiracaoSegundos : EXPIRACAO_SEGUNDOS;
            // Expiry is recomputed from the current time after the call returns, so network delay
            // shortens the local window slightly instead of extending it.
            transacao.DataExpiracao = DateTime.Now.AddSeconds(expiracaoFinal);

            // alguns PSPs não devolvem brcode no POST inicial; recupera via GET logo após
            if (string.IsNullOrEmpty(transacao.QrCodePayload))
            {
                // A failed follow-up GET leaves the payload empty but does not abort; the charge
                // is still stored as Pendente.
                try
                {
                    var consulta = await _provider.ConsultarCobrancaAsync(cred, txid, ct).ConfigureAwait(false);
                    transacao.GatewayResposta = consulta.RawResponseJson;
                    if (!string.IsNullOrEmpty(consulta.BrCode)) transacao.QrCodePayload = consulta.BrCode;
                }
                catch
                {
                    /* silencia; o QR pode ser recuperado depois via consulta */
                }
            }

            // Stored only after the bank accepted the charge, so a crash between the two leaves a
            // bank charge with no local record.
            _transacaoRepo.Create(transacao);

            // Clamped at zero; a zero result falls back to the full default in the returned DTO
            // rather than reporting zero seconds.
            var segundosRestantes = (int)Math.Max(0, (transacao.DataExpiracao - DateTime.Now).TotalSeconds);

            return new CobrancaPixResultDto
            {
                Id = transacao.Id,
                TxId = transacao.TxId,
                QrCodePayload = transacao.QrCodePayload,
                Location = transacao.Location,
                Valor = transacao.Valor,
                DataExpiracao = transacao.DataExpiracao,
                ExpiracaoSegundos = segundosRestantes > 0 ? segundosRestantes : EXPIRACAO_SEGUNDOS,
                Status = transacao.Status
            };

            #endregion
        }

        /// <summary>
        /// Consulta o status de uma cobrança: primeiro lê o banco local; se ainda PENDENTE,
        /// dispara consulta no Sicoob e atualiza o banco antes de retornar (EXPIRADA só se o
        /// Sicoob não tem pagamento e a janela local passou).
        /// </summary>
        public async Task<StatusCobrancaPixDto> ConsultarStatusAsync(string transacaoPixId, CancellationToken ct = default)
        {
            #region #1 Ler transação local

            if (string.IsNullOrEmpty(transacaoPixId))
                throw new ArgumentException("Id da cobrança é obrigatório.", nameof(transacaoPixId));

            var transacao = _transacaoRepo.GetById(transacaoPixId);
            if (transacao == null)
                throw new InvalidOperationException("Cobrança PIX não encontrada.");

            // estados finais — devolve direto sem chamar o PSP
            if (transacao.Status != StatusCobrancaPixPDV.Pendente)
                return MapStatus(transacao);

            #endregion

            #region #2 Pendente — sincroniza com o Sicoob

            // With no account or credential link the charge cannot be checked and simply stays
            // Pendente.
            var cred = ResolverCredencial(transacao.ContaCorrenteId);
            if (cred == null)
                return MapStatus(transacao); // sem credencial nem dá pra confirmar

            PixCobrancaConsulta consulta;
            try
            {
                // Any exception, including cancellation through ct, is treated as "no news" so the
                // UI polling loop keeps running.
                consulta = await _provider.ConsultarCobrancaAsync(cred, transacao.TxId, ct).ConfigureAwait(false);
            }
            catch
            {
                // queda de rede/Sicoob — devolve o que temos, sem quebrar o polling da UI
                return MapStatus(transacao);
            }

            // CONCLUIDA — persiste pagamento e retorna
            if (consulta.Pix != null && consulta.Pix.Count > 0 && IsStatusPago(consulta.Status))
            {
                // Only the first received payment is recorded; further entries in the list are
                // ignored.
                var recebido = consulta.Pix[0];
                _transacaoRepo.ConfirmarPago(
                    transacao.Id,
                    recebido.Horario,
                    recebido.EndToEndId,
                    recebido.PagadorNome,
                    recebido.PagadorDocumento,
                    consulta.RawResponseJson);

                transacao.Status = StatusCobrancaPixPDV.Pago;
                transacao.DataPagamento = recebido.Horario;
                transacao.EndToEndId = recebido.EndToEndId;
                transacao.PagadorNome = recebido.PagadorNome;
                transacao.PagadorDocumento = recebido.PagadorDocumento;
                return MapStatus(transacao);
            }

            // REMOVIDA* — marca CANCELADA
            if (IsStatusCancelado(consulta.Status))
            {
                // Every status starting with REMOVIDA becomes Cancelada, whichever party removed
                // the charge.
                _transacaoRepo.MarcarTerminal(transacao.Id, StatusCobrancaPixPDV.Cancelado, gatewayResposta: consulta.RawResponseJson);
                transacao.Status = StatusCobrancaPixPDV.Cancelado;
                return MapStatus(transacao);
            }

            // expirou localmente e o PSP não tem pagamento — marca EXPIRADA; o PSP é consultado antes,
            // pois o pagamento pode ter chegado pouco antes da expiração
            if (transacao.DataExpiracao <= DateTime.Now)
            {
                _transacaoRepo.MarcarTerminal(transacao.Id, StatusCobrancaPixPDV.Expirado);
                transacao.Status = StatusCobrancaPixPDV.Expirado;
                return MapStatus(transacao);
            }

            // ainda ATIVA etc — mantém pendente, polling continua
            return MapStatus(transacao);

            #endregion
        }

        /// <summary>
        /// Confirma manualmente o pagamento de uma cobrança local <see cref="StatusCobrancaPixPDV.Pendente"/>,
        /// sem consultar o PSP. Para uso operacional quando o operador apurou o recebimento por outros meios.
        /// </summary>
        /// <param name="transacaoPixId">Id da <see cref="TransacaoPix"/> a confirmar.</param>
        /// <param name="motivo">Motivo livre da confirmação manual.</param>
        /// <param name="funcionarioId">Funcionário que efetuou a confirmação (auditoria).</param>
        public Task<StatusCobrancaPixDto> ConfirmarManualAsync(string transacaoPixId, string motivo, string funcionarioId)
        {
            if (string.IsNullOrEmpty(transacaoPixId))
                throw new ArgumentException("Id da cobrança é obrigatório.", nameof(transacaoPixId));

            // Reads and writes without a bank call, so the returned Task is always already
            // completed.
            var transacao = _transacaoRepo.GetById(transacaoPixId);
            if (transacao == null)
                throw new InvalidOperationException("Cobrança PIX não encontrada.");

            // já confirmada — idempotente, retorna o estado atual sem novo round-trip
            if (transacao.Status == StatusCobrancaPixPDV.Pago)
                return Task.FromResult(MapStatus(transacao));

            // Expirada, Cancelada and Erro all refuse manual confirmation; only Pendente can
            // change here.
            if (transacao.Status != StatusCobrancaPixPDV.Pendente)
                throw new InvalidOperationException("Cobrança PIX já está em estado final (Pago, Expirado ou Cancelado).");

            var dataConfirmacao = DateTime.Now;
            // Persists who confirmed and why; the in-memory copy is then updated so the returned
            // DTO matches without re-reading.
            _transacaoRepo.ConfirmarPagoManual(transacao.Id, funcionarioId, motivo, dataConfirmacao);

            transacao.Status = StatusCobrancaPixPDV.Pago;
            transacao.ConfirmadaManual = true;
            transacao.DataPagamento = dataConfirmacao;
            transacao.MotivoConfirmacaoManual = motivo;
            transacao.FuncionarioId = funcionarioId;

            return Task.FromResult(MapStatus(transacao));
        }

        /// <summary>
        /// Tenta cancelar a cobrança no PSP e marca o registro local como CANCELADA.
        /// Falha de API não impede o cancelamento local — o registro fica CANCELADA de qualquer forma.
        /// </summary>
        public async Task CancelarAsync(string transacaoPixId, string motivo, CancellationToken ct = default)
        {
            // A charge that is not Pendente returns silently, so calling cancel twice is harmless.
            if (string.IsNullOrEmpty(transacaoPixId))
                throw new ArgumentException("Id da cobrança é obrigatório.", nameof(transacaoPixId));

            var transacao = _transacaoRepo.GetById(transacaoPixId);
            if (transacao == null)
                throw new InvalidOperationException("Cobrança PIX não encontrada.");

            // só cobranças ainda pendentes faz sentido cancelar na ponta
            if (transacao.Status != StatusCobrancaPixPDV.Pendente)
                return;

            // The bank cancel is best effort; a missing credential or any failure still lets the
            // local record become Cancelada below.
            try
            {
                var cred = ResolverCredencial(transacao.ContaCorrenteId);
                if (cred != null)
                    await _provider.CancelarCobrancaAsync(cred, transacao.TxId, ct).ConfigureAwait(false);
            }
            catch
            {
                // falha do PSP não bloqueia o cancelamento local
            }

            _transacaoRepo.MarcarTerminal(transacao.Id, StatusCobrancaPixPDV.Cancelado, motivo);
        }

        /// <summary>
        /// Atualiza o vínculo com a venda — útil quando a cobrança é gerada antes do salvamento da venda.
        /// </summary>
        public void VincularVenda(string transacaoPixId, string vendaId)
        {
            // Empty ids are ignored silently rather than rejected, so a call before the sale
            // exists is a no-op.
            if (string.IsNullOrEmpty(transacaoPixId) || string.IsNullOrEmpty(vendaId)) return;
            _transacaoRepo.VincularVenda(transacaoPixId, vendaId);
        }

        #region Helpers privados

        /// <summary>
        /// Returns null, never throws, when the account or its credential link is missing; callers
        /// treat null as "cannot reach the bank".
        /// </summary>
        private BancoApiCredencial ResolverCredencial(string contaCorrenteId)
        {
            var conta = _contaRepo.GetById(contaCorrenteId);
            if (conta == null || string.IsNullOrEmpty(conta.BancoApiCredencialId)) return null;
            return _credRepo.GetById(conta.BancoApiCredencialId);
        }

        /// <summary>
        /// Builds a new DTO from the record's current fields only; expiry and payload are not
        /// included.
        /// </summary>
        private static StatusCobrancaPixDto MapStatus(TransacaoPix t) => new StatusCobrancaPixDto
        {
            Id = t.Id,
            Status = t.Status,
            DataPagamento = t.DataPagamento,
            EndToEndId = t.EndToEndId,
            PagadorNome = t.PagadorNome,
            PagadorDocumento = t.PagadorDocumento
        };

        // Sicoob devolve CONCLUIDA quando há pagamento associado
        private static bool IsStatusPago(string statusPsp) =>
            string.Equals(statusPsp, "CONCLUIDA", StringComparison.OrdinalIgnoreCase);

        // Sicoob devolve REMOVIDA, REMOVIDA_PELO_USUARIO_RECEBEDOR, REMOVIDA_PELO_PSP
        private static bool IsStatusCancelado(string statusPsp) =>
            statusPsp != null &&
            statusPsp.StartsWith("REMOVIDA", StringComparison.OrdinalIgnoreCase);

        #endregion
    }
}
