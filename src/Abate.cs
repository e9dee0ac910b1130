using System;

namespace Amortizacoes
{

    //-------------------------------------------------------
    /// <summary>
    /// Informação relativa ao abate do ativo
    /// </summary>
    //-------------------------------------------------------
    public class Abate
    {
        /// <summary>
        /// Data do abate
        /// </summary>
        public DateTime Data { get; set; }
        /// <summary>
        /// Valor do abate
        /// </summary>
        public decimal ValorAbate { get; set; }
        /// <summary>
        /// Tipo do Abate
        /// </summary>
        public string Tipo { get; set; }
        /// <summary>
        /// Codigo do Tipo Abate
        /// </summary>
        public string CodTipoAbate { get; set; }
    }
}
