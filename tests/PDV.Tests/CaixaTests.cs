using System;
using System.Collections.Generic;
using System.Linq;
using Dapper;
using PDV.Data.Controllers;
using PDV.Data.Core;
using SangriaSuprimento = PDV.Domain.Financeiro.SangriaSuprimento;
using PDV.Data.Repository;
using PDV.Data.Request;
using PDV.Domain.Enum;
using PDV.Domain.Financeiro;
using PDV.Domain.Vendas;
using Xunit;

namespace PDV.Tests
{
    [Collection("Banco")]
    public class CaixaTests : BancoTeste
    {
        private readonly FinanceiroController _financeiro = new FinanceiroController();

        private AbrirMovimentoRequest Pedido(decimal valorAbertura = 100) => new AbrirMovimentoRequest
        {
            ContaCorrenteId = AppInfo.Operador.ContaCorrentePadraoId,
            EmpresaId = AppInfo.Empresa.Id,
            DataMovimento = DateTime.Today,
            OperadorId = AppInfo.Operador.Id,
            OperadorNome = AppInfo.Operador.Nome,
            ValorAbertura = valorAbertura,
        };

        private Movimento Abrir(decimal valorAbertura = 100) => _financeiro.AbrirMovimento(Pedido(valorAbertura)).Movimento;

        private void Transferir(Movimento mov, TipoTransferenciaPDV tipo, decimal valor) =>
            _financeiro.RegistrarSuprimentoSangria(new SangriaSuprimento
            {
                Id = Guid.NewGuid().ToString(),
                MovimentoId = mov.Id,
                EmpresaId = mov.EmpresaId,
                OperadorId = mov.OperadorId,
                OperadorNome = mov.OperadorNome,
                Data = DateTime.Today,
                Hora = "10:00",
                Valor = valor,
                Historico = tipo.ToString(),
            }, tipo);

        private void Vender(Movimento mov, SituacaoVendaPDV situacao, params (string titulo, decimal valor)[] pagamentos)
        {
            var venda = new Venda { MovimentoId = mov.Id, Situacao = situacao, ValorLiquido = pagamentos.Sum(p => p.valor), DataVenda = DateTime.Today };
            new VendaRepository().Create(venda);
            foreach (var (titulo, valor) in pagamentos)
                new VendaPagRepository().Create(new VendaPag { VendaId = venda.Id, TituloId = titulo, ValorPago = valor, ValorInformado = valor });
        }

        [Fact]
        public void AbrirMovimentoEEncontrarDeNovo()
        {
            var mov = Abrir();

            Assert.Equal(SituacaoMovimentoPDV.Aberto, mov.Situacao);
            Assert.Equal(mov.Id, _financeiro.GetMovimentoOperador().Id);
            Assert.Equal(mov.Id, _financeiro.GetMovimentoAberto().Id);
            var lido = _financeiro.GetMovimentoById(mov.Id);
            Assert.Equal(100, lido.ValorAbertura);
            Assert.Equal(DateTime.Today, lido.DataAbertura);
            Assert.Equal("1", lido.TerminalId);
            Assert.Equal(1, lido.Sequencia);
            Assert.Equal(Pedido().ContaCorrenteId, lido.ContaCorrenteId);
        }

        [Fact]
        public void SuprimentoESangriaSaoGravadosELidos()
        {
            var mov = Abrir();
            Transferir(mov, TipoTransferenciaPDV.Suprimento, 50);
            Transferir(mov, TipoTransferenciaPDV.Sangria, 40);

            var repo = new SangriaSuprimentoRepository();
            var suprimentos = repo.GetAllSuprimentoSangria(mov.Id, TipoTransferenciaPDV.Suprimento);
            var sangria = Assert.Single(repo.GetAllSuprimentoSangria(mov.Id, TipoTransferenciaPDV.Sangria));
            Assert.Equal(50, Assert.Single(suprimentos).Valor);
            Assert.Equal(40, repo.GetSangriaById(sangria.Id).Valor);
            Assert.Equal(50, repo.GetSuprimentoById(suprimentos[0].Id).Valor);
        }

        [Fact]
        public void TotalizarMovimentoPorTitulo()
        {
            var mov = Abrir(100);
            Transferir(mov, TipoTransferenciaPDV.Suprimento, 50);
            Transferir(mov, TipoTransferenciaPDV.Suprimento, 30);
            Transferir(mov, TipoTransferenciaPDV.Sangria, 40);
            Vender(mov, SituacaoVendaPDV.Faturado, ("T1", 20), ("T2", 35));
            Vender(mov, SituacaoVendaPDV.Aberto, ("T1", 1000));
            Vender(mov, SituacaoVendaPDV.Cancelado, ("T2", 1000));

            var total = _financeiro.TotalizarMovimento(mov.Id);
            _financeiro.TotalizarMovimento(mov.Id);

            var titulos = new MovimentoTituloRepository().GetMovimentoTitulos(mov.Id);
            var dinheiro = titulos.Single(t => t.TituloId == "T1");
            var cartao = titulos.Single(t => t.TituloId == "T2");
            Assert.Equal((200m, 40m, 160m), (dinheiro.ValorEntrada, dinheiro.ValorSaida, dinheiro.Saldo));
            Assert.Equal((35m, 0m, 35m), (cartao.ValorEntrada, cartao.ValorSaida, cartao.Saldo));
            var lido = _financeiro.GetMovimentoById(mov.Id);
            Assert.Equal((195m, 55m, 40m, 80m), (total.Saldo, lido.TotalVenda, lido.TotalSangria, lido.TotalSuprimento));
            Assert.Equal((1, 2, 1), (lido.QtdeVenda, lido.QtdeSuprimento, lido.QtdeSangria));
            Assert.Equal(195m, lido.Saldo);
        }

        [Fact]
        public void FecharMovimentoComValoresConferidos()
        {
            var mov = Abrir(100);
            _financeiro.TotalizarMovimento(mov.Id);
            var titulos = new MovimentoTituloRepository().GetMovimentoTitulos(mov.Id);
            var dinheiro = titulos.Single(t => t.TituloId == "T1");
            dinheiro.ValorConferencia = 90;
            dinheiro.ValorDiferenca = -10;

            _financeiro.FecharMovimento(mov.Id, titulos);

            var lido = _financeiro.GetMovimentoById(mov.Id);
            Assert.Equal(SituacaoMovimentoPDV.Fechado, lido.Situacao);
            Assert.Equal(DateTime.Today, lido.DataFechamento);
            Assert.Equal((90m, -10m, 100m), new MovimentoTituloRepository().GetMovimentoTitulos(mov.Id, "T1")
                .Select(t => (t.ValorConferencia, t.ValorDiferenca, t.Saldo)).Single());
            Assert.Null(_financeiro.GetMovimentoOperador());
            Assert.Equal(2, Abrir().Sequencia);
        }
            [Theory]
        [InlineData("conta", "Nenhuma conta-corrente informada.")]
        [InlineData("empresa", "Nenhuma empresa informada.")]
        [InlineData("contaPadrao", "Conta corrente padrão não informada nas configurações.")]
        [InlineData("tituloAbertura", "Titulo padrão de abertura de caixa não informado nas configurações.")]
        [InlineData("segundo", "Já existe movimento em aberto para a conta-corrente informada.")]
        public void AbrirMovimentoRecusa(string falta, string mensagem)
        {
            var pedido = Pedido();
            if (falta == "conta") pedido.ContaCorrenteId = null;
            if (falta == "empresa") pedido.EmpresaId = "";
            if (falta == "contaPadrao") AppInfo.ConfiguracaoGestor.ContaCorrentePadraoId = null;
            if (falta == "tituloAbertura") AppInfo.ConfiguracaoGestor.TituloAberturaCaixaPadraoId = null;
            if (falta == "segundo") Abrir();

            Assert.Equal(mensagem, Assert.Throws<Exception>(() => _financeiro.AbrirMovimento(pedido)).Message);
            Assert.Equal(falta == "segundo" ? 1 : 0, Conexao.GetConexaoMov().ExecuteScalar<int>("SELECT COUNT(*) FROM movimento"));
        }

        [Fact]
        public void TotalizarMovimentoFalhaComTituloDoPagamentoApagado()
        {
            var mov = Abrir();
            Vender(mov, SituacaoVendaPDV.Faturado, ("T2", 35));
            _financeiro.TotalizarMovimento(mov.Id);
            Conexao.GetConexaoCad().Execute("DELETE FROM titulo WHERE id = @Id", new { Id = "T2" });

            Assert.Equal("Título da venda não encontrada", Assert.Throws<Exception>(() => _financeiro.TotalizarMovimento(mov.Id)).Message);
            // nada do recálculo que falhou fica gravado
            Assert.Equal(100m, new MovimentoTituloRepository().GetMovimentoTitulos(mov.Id, "T1").Single().Saldo);
            Assert.Equal("Movimento não encontrado.", Assert.Throws<Exception>(() => _financeiro.TotalizarMovimento("X")).Message);
        }

        [Fact]
        public void FecharMovimentoRecusaDesconhecidoOuJaFechado()
        {
            Assert.Equal("Movimento não informado.", Assert.Throws<Exception>(() => _financeiro.FecharMovimento("X", new List<MovimentoTitulo>())).Message);
            var mov = Abrir();
            _financeiro.FecharMovimento(mov.Id, new List<MovimentoTitulo>());

            Assert.Equal("Movimento já finalizado.", Assert.Throws<Exception>(() => _financeiro.FecharMovimento(mov.Id, new List<MovimentoTitulo>())).Message);
        }
    }
}
