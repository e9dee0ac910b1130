/*
 * Builds one asset with an acquisition, one later change and a write-off, has AmortizacaoService
 * turn it into a schedule of rows up to a cut date, and prints each row as a fixed-width table.
 */
using System;
using System.Collections.Generic;
using Amortizacoes;
using Amortizacoes.Services;

namespace Example
{
    //-------------------------------------------------------
    /// <summary>
    /// Mapa de amortização de um ativo com uma alteração e um abate
    /// </summary>
    //-------------------------------------------------------
    public static class Program
    {
        public static void Main()
        {
            Inventario Inv = new Inventario();
            Inv.Data = new DateTime(2020, 3, 15);
            Inv.ValorBruto = 1200;
            Inv.VidaUtil = 5;
            Inv.Taxa = 20;
            Inv.CodigoTipoAq = "AQ";
            Inv.LstAlteracao = new List<Alteracao>
            {
                new Alteracao { Data = new DateTime(2021, 6, 30), Valor = 300, VidaUtil = 1, CodTipoAlt = "ALT" }
            };
            // The tests show a write-off ends the schedule with an Abate row, so no monthly rows
            // follow February 2022 even though the cut date is 2030.
            Inv.Abate = new Abate { Data = new DateTime(2022, 2, 10), CodTipoAbate = "AB", Tipo = "Venda" };

            List<Amortizacao> Lst = new AmortizacaoService().ProcessaAmortizacao(Inv, new DateTime(2030, 12, 31));

            Console.WriteLine("{0,-10} {1,-10} {2,10} {3,10} {4,10} {5,10}", "Data", "Tipo", "Bruto", "Amort.", "Acumulada", "Liquido");
            foreach (Amortizacao Amort in Lst)
            {
                // Monthly rows have an empty TipoVisivel, so their type column is blank; amounts
                // are right-aligned with two decimals.
                Console.WriteLine("{0:yyyy-MM-dd} {1,-10} {2,10:0.00} {3,10:0.00} {4,10:0.00} {5,10:0.00}",
                    Amort.Data, Amort.TipoVisivel, Amort.ValorBruto, Amort.ValorAmortizacao,
                    Amort.ValorAmortizacaoAcumulada, Amort.ValorLiquido);
            }
        }
    }
}
