/*
 * Checks a sale's customer fields before an NF-e is issued and returns a label for each missing
 * item, so an empty list means all required data is present.
 */
using System.Collections.Generic;
using PDV.Domain.Vendas;

namespace PDV.Domain.Fiscal
{
    public static class ValidacaoFiscal
    {
        // Dados obrigatórios do destinatário para emissão de NF-e.
        public static List<string> ValidarDestinatarioNFe(Venda venda)
        {
            var faltantes = new List<string>();

            // A null sale yields a single entry and skips every other check.
            if (venda == null)
            {
                faltantes.Add("Cliente não informado");
                return faltantes;
            }

            if (string.IsNullOrWhiteSpace(venda.ClienteNome)) faltantes.Add("Nome / Razão social");
            if (string.IsNullOrWhiteSpace(venda.ClienteEndereco)) faltantes.Add("Logradouro");
            if (string.IsNullOrWhiteSpace(venda.ClienteNumero)) faltantes.Add("Número");
            if (string.IsNullOrWhiteSpace(venda.ClienteBairro)) faltantes.Add("Bairro");
            if (string.IsNullOrWhiteSpace(venda.ClienteCidadeNome)) faltantes.Add("Município");
            // The IBGE code must parse as a positive integer after trimming: " 0 " and "abc" fail,
            // while "123" passes.
            if (!TemCodigoIbgeValido(venda.ClienteCidadeCodigoIbge)) faltantes.Add("Código IBGE do município");
            if (string.IsNullOrWhiteSpace(venda.ClienteUf)) faltantes.Add("UF");
            if (string.IsNullOrWhiteSpace(venda.ClienteCep)) faltantes.Add("CEP");

            return faltantes;
        }

        private static bool TemCodigoIbgeValido(string codigoIbge)
        {
            // Null becomes an empty string, which fails TryParse, so a missing code counts as
            // invalid.
            return long.TryParse((codigoIbge ?? string.Empty).Trim(), out var numero) && numero > 0;
        }
    }
}
