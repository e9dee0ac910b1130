using System;
using System.Collections.Generic;

namespace Amortizacoes
{

    //-------------------------------------------------------
    /// <summary>
    /// Informação para calcular a amortizacao de um ativo
    /// </summary>
    //-------------------------------------------------------
    public class Inventario
    {
        /// <summary>
        /// Data de criação dos valores iniciais da amortização (Ex. Data da aquisição)
        /// </summary>
        public DateTime Data { get; set; }

        /// <summary>
        /// Valor bruto inicial
        /// </summary>
        public decimal ValorBruto { get; set; }

        /// <summary>
        /// Vida util inicial
        /// </summary>
        public int VidaUtil { get; set; }

        /// <summary>
        /// Taxa de depreciação N.E. (não aplicavel na fiscal)
        /// </summary>
        public decimal Taxa { get; set; }

        /// <summary>
        /// Lista de alterações
        /// </summary>
        public List<Alteracao> LstAlteracao { get; set; }

        /// <summary>
        /// Abate faz tambem caso despesa
        /// </summary>
        public Abate Abate { get; set; }

        /// <summary>
        /// Codigo do tipo de aquisição
        /// </summary>
        public string CodigoTipoAq { get; set; }

        /// <summary>
        /// Valor residual
        /// </summary>
        public decimal ValorLiquido { get; set; }

        /// <summary>
        /// Data ultimo do mapa de amortização
        /// </summary>
        public DateTime? DataAmortizTotal { get; set; }

        /// <summary>
        /// Data de Aquisição Contabilistica
        /// </summary>
        public DateTime DataAquisicao { get; set; }

        public Inventario()
        {
            // Never null by default. The service removes, filters, sorts and replaces this list,
            // so the caller's list changes after a schedule is built.
            LstAlteracao = new List<Alteracao>();
            // Copied into the acquisition row's CodTipo and CodTipoVisivel. Empty keeps them
            // non-null.
            CodigoTipoAq = "";
        }
    }


}
