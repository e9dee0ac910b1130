using System;

namespace Amortizacoes
{
    //-------------------------------------------------------
    /// <summary>
    /// Informação referente a uma previsão de depreciação
    /// </summary>
    //-------------------------------------------------------
    public class Amortizacao
    {
        /// <summary>
        /// Data da previsão de depreciação
        /// </summary>
        public DateTime Data { get; set; }

        /// <summary>
        /// Valor inicial do ativo na Data
        /// </summary>
        public decimal ValorBruto { get; set; }

        /// <summary>
        /// Vida util na Data
        /// </summary>
        public int VidaUtil { get; set; }

        /// <summary>
        /// Taxa de depreciação N.E. (não aplicavel na fiscal)
        /// </summary>
        public decimal Taxa { get; set; }

        /// <summary>
        /// Valor do SALDO residual na Data
        /// </summary>
        public decimal ValorLiquido { get; set; }

        /// <summary>
        /// Tipo de depreciação (Ex. Aquisição, Alteração, Abate)
        /// </summary>
        public string Tipo { get; set; }

        /// <summary>
        /// Codigo do tipo de depreciação (Aquisição, Alteração, Abate)
        /// </summary>
        public string CodTipo { get; set; }

        /// <summary>
        /// Valor da depreciação na Data
        /// </summary>
        public decimal ValorAmortizacao { get; set; }

        /// <summary>
        /// Valor da depreciação acumulada na Data
        /// </summary>
        public decimal ValorAmortizacaoAcumulada { get; set; }

        /// <summary>
        /// Display copy of CodTipo and Tipo. The service keeps it on the row that opens a segment
        /// and on write-off rows, and blanks it on most of the monthly rows that follow.
        /// </summary>
        public string CodTipoVisivel { get; set; }
        public string TipoVisivel { get; set; }
        /// <summary>
        /// Amount of the change that opened the segment, repeated on each of its rows. It stays 0
        /// on acquisition rows.
        /// </summary>
        public decimal ValorVariacao { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so comparisons on Tipo and display of the visible
        /// fields need no null checks.
        /// </summary>
        public Amortizacao()
        {
            Tipo = "";
            CodTipo = "";
            CodTipoVisivel = "";
            TipoVisivel = "";
        }

        /// <summary>
        /// Arguments are positional and several share a type, so callers must keep this exact
        /// order. ValorLiquido comes before Tipo, and ValorAmortizacao comes after CodTipo.
        /// </summary>
        public Amortizacao(DateTime Data, decimal ValorBruto, int VidaUtil, decimal Taxa,
            decimal ValorLiquido, string Tipo, string CodTipo, decimal ValorAmortizacao,
            decimal ValorAmortizacaoAcumulada, string CodTipoVisivel, string TipoVisivel, decimal ValorVariacao)
        {
            this.Data = Data;
            this.ValorBruto = ValorBruto;
            this.VidaUtil = VidaUtil;
            this.Taxa = Taxa;
            this.ValorLiquido = ValorLiquido;
            this.Tipo = Tipo;
            this.CodTipo = CodTipo;
            this.ValorAmortizacao = ValorAmortizacao;
            this.ValorAmortizacaoAcumulada = ValorAmortizacaoAcumulada;
            this.CodTipoVisivel = CodTipoVisivel;
            this.TipoVisivel = TipoVisivel;
            this.ValorVariacao = ValorVariacao;
        }
    }
}
