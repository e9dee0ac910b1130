using System;

namespace Amortizacoes
{

    //-------------------------------------------------------
    /// <summary>
    /// Informação referente a alteração do ativo
    /// </summary>
    //-------------------------------------------------------
    public class Alteracao
    {
        /// <summary>
        /// Data da alteração
        /// </summary>
        public DateTime Data { get; set; }

        /// <summary>
        /// Valor da alteração
        /// </summary>
        public decimal Valor { get; set; }

        /// <summary>
        /// Prazo de utilização (vida util)
        /// </summary>
        public int VidaUtil { get; set; }

        /// <summary>
        /// Taxa de depreciação N.E. (não aplicavel na fiscal)
        /// </summary>
        public decimal Taxa { get; set; }

        /// <summary>
        /// Codigo do tipo da alteração
        /// </summary>
        public string CodTipoAlt { get; set; }

        /// <summary>
        /// True se o ativo diminui de valor
        /// </summary>
        public bool Diminuicao { get; set; }
    }
}
