/*
 * Pins the behaviour of AmortizacaoService with xUnit: each test builds an Inventario through the
 * Ativo helpers, adds changes, a write-off or a full-depreciation date, runs ProcessaAmortizacao
 * with a cut date and checks the returned rows. Acquisition, change, write-off and
 * full-depreciation rows carry a visible type and monthly charge rows an empty one, and Visiveis
 * folds the typed rows into one string so a whole schedule is compared at once. The last tests
 * call CreateLinhaAbate and the two rounding methods directly.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Amortizacoes;
using Amortizacoes.Services;
using Xunit;

namespace Amortizacoes.Tests
{
    public class AmortizacaoServiceTests
    {
        /// <summary>
        /// A cut date far past every schedule here, so rows stop only when net reaches zero or a
        /// write-off ends them.
        /// </summary>
        private static readonly DateTime SemCorte = new DateTime(2099, 12, 31);

        private static DateTime D(string Data)
        {
            return DateTime.ParseExact(Data, "yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        private static Inventario Ativo(string Data, decimal ValorBruto, int VidaUtil, decimal Taxa)
        {
            return new Inventario { Data = D(Data), ValorBruto = ValorBruto, VidaUtil = VidaUtil, Taxa = Taxa, CodigoTipoAq = "AQ" };
        }

        // Rows that show their type, as "date type gross".
        private static string Visiveis(List<Amortizacao> Lst)
        {
            // Monthly rows have an empty type and are dropped; gross uses 0.## so 1200 prints as
            // 1200 and 798.12 keeps its decimals.
            return string.Join("|", Lst.Where(x => x.TipoVisivel != "").Select(x => string.Format(CultureInfo.InvariantCulture,
                "{0:yyyy-MM-dd} {1} {2:0.##}", x.Data, x.TipoVisivel, x.ValorBruto)));
        }

        // 1200 at 24 a year from 15 Mar 2020: 24 a month, net 0 on 30 Apr 2024 (month 50).
        private static Inventario Ativo24()
        {
            return Ativo("2020-03-15", 1200, 5, 24);
        }

        [Fact]
        public void AcquisitionScheduleChargesMonthlyFromTheAcquisitionRow()
        {
            // Gross 1200 at 20% a year is 240, so 20 a month; the acquisition row charges nothing,
            // and the first monthly row on 31 Mar charges a full 20 although the asset arrived on
            // the 15th.
            var Lst = new AmortizacaoService().ProcessaAmortizacao(Ativo("2020-03-15", 1200, 5, 20), SemCorte);

            // One acquisition row plus 60 monthly rows, March 2020 to February 2025, each charging
            // 20, reach 1200.
            Assert.Equal(61, Lst.Count);
            Assert.Equal(D("2020-03-15"), Lst[0].Data);
            Assert.Equal("Aquisição", Lst[0].TipoVisivel);
            Assert.Equal("AQ", Lst[0].CodTipoVisivel);
            Assert.Equal(0m, Lst[0].ValorAmortizacao);
            Assert.Equal(1200m, Lst[0].ValorLiquido);

            Assert.Equal(D("2020-03-31"), Lst[1].Data);
            Assert.Equal("", Lst[1].TipoVisivel);
            Assert.Equal(20m, Lst[1].ValorAmortizacao);
            Assert.Equal(20m, Lst[1].ValorAmortizacaoAcumulada);
            Assert.Equal(1180m, Lst[1].ValorLiquido);
            // Life shows 5 through the twelfth charge and 4 from the thirteenth, on 31 Mar 2021,
            // when 13 × 20 = 260 is accumulated.
            Assert.Equal(5, Lst[12].VidaUtil); // 28 Feb 2021
            Assert.Equal(4, Lst[13].VidaUtil); // 31 Mar 2021
            Assert.Equal(260m, Lst[13].ValorAmortizacaoAcumulada);

            Assert.Equal(D("2025-02-28"), Lst.Last().Data);
            Assert.Equal(1200m, Lst.Last().ValorAmortizacaoAcumulada);
            Assert.Equal(0m, Lst.Last().ValorLiquido);
        }

        /// <summary>
        /// Each case runs to net zero on a month end; with rate 33.33 on 1000 the monthly charge
        /// 27.775 rounds to 27.78, and after 35 such charges (972.30) the last takes only the 27.70
        /// left.
        /// </summary>
        [Theory]
        [InlineData("2020-02-15", 1200, 1, 100, "2021-01-31", 100)]
        [InlineData("2020-06-01", 1200, 2, 50, "2022-05-31", 50)]
        [InlineData("2020-03-15", 1200, 1, 100, "2021-02-28", 100)]
        [InlineData("2020-01-01", 1000, 3, 33.33, "2022-12-31", 27.70)] // 27.78 a month, the last absorbs -0.08
        [InlineData("2020-03-15", 1200, 5, 24, "2024-04-30", 24)]       // net reaches 0 before the end of life
        public void ScheduleEndsOnAMonthEndWithNetZero(string Data, int ValorBruto, int VidaUtil, double Taxa,
            string UltimaData, double UltimaAmortizacao)
        {
            var Lst = new AmortizacaoService().ProcessaAmortizacao(Ativo(Data, ValorBruto, VidaUtil, (decimal)Taxa), SemCorte);

            Assert.Equal(D(UltimaData), Lst.Last().Data);
            Assert.Equal((decimal)UltimaAmortizacao, Lst.Last().ValorAmortizacao);
            Assert.Equal(ValorBruto, Lst.Last().ValorAmortizacaoAcumulada);
            Assert.Equal(0m, Lst.Last().ValorLiquido);
        }

        /// <summary>
        /// Cutting at 30 Jun 2021 leaves 16 charges of 20 (net 880); cutting at 15 Apr 2020 stops
        /// at 31 Mar after three charges of 100 (net 900).
        /// </summary>
        [Theory]
        [InlineData("2020-03-15", 5, 20, "2021-06-30", "2021-06-30", 880)]
        [InlineData("2020-01-01", 1, 100, "2020-04-15", "2020-03-31", 900)] // a cut mid-month ends on the month end before it
        public void ScheduleIsCutAtDataFinalAmortizacao(string Data, int VidaUtil, int Taxa, string Corte, string UltimaData, int ValorLiquido)
        {
            var Lst = new AmortizacaoService().ProcessaAmortizacao(Ativo(Data, 1200, VidaUtil, Taxa), D(Corte));

            Assert.Equal(D(UltimaData), Lst.Last().Data);
            Assert.Equal((decimal)ValorLiquido, Lst.Last().ValorLiquido);
        }

        [Fact]
        public void ZeroRateWithoutWriteOffGivesOneAcquisitionRow()
        {
            // With rate 0 no monthly row is made, so the acquisition row alone is returned.
            var Lst = new AmortizacaoService().ProcessaAmortizacao(Ativo("2020-03-15", 1200, 5, 0), SemCorte);

            var Linha = Assert.Single(Lst);
            Assert.Equal("Aquisição", Linha.TipoVisivel);
            Assert.Equal(1200m, Linha.ValorLiquido);
        }

        // 1200 at 24 from 1 Jan 2020: on 31 Jan 2022 net 600 (25 months) and 3 years left.
        private static List<Amortizacao> ComAlteracao(string Data, decimal Valor, int VidaUtil, bool Diminuicao)
        {
            Inventario Inv = Ativo("2020-01-01", 1200, 5, 24);
            Inv.LstAlteracao.Add(new Alteracao { Data = D(Data), Valor = Valor, VidaUtil = VidaUtil, Diminuicao = Diminuicao, CodTipoAlt = "ALT" });
            return new AmortizacaoService().ProcessaAmortizacao(Inv, SemCorte);
        }

        [Fact]
        public void ChangeOpensASegmentFromTheLastRowKept()
        {
            // An increase of 400 on 15 Feb 2022: no February charge comes before it, so the row
            // before is 31 Jan with net 600.
            var Lst = ComAlteracao("2022-02-15", 400, 2, false);

            int i = Lst.FindIndex(x => x.Tipo == "Alteração");
            Assert.Equal(D("2022-01-31"), Lst[i - 1].Data);
            Assert.Equal(600m, Lst[i - 1].ValorLiquido);
            Assert.Equal(D("2022-02-15"), Lst[i].Data);
            Assert.Equal("Alteração", Lst[i].TipoVisivel);
            Assert.Equal("ALT", Lst[i].CodTipoVisivel);
            // Gross becomes net 600 + 400 = 1000, life the 3 years left + 2 = 5, and rate 100 / 5
            // = 20.
            Assert.Equal(1000m, Lst[i].ValorBruto);
            Assert.Equal(5, Lst[i].VidaUtil);
            Assert.Equal(20m, Lst[i].Taxa);
            Assert.Equal(1000m, Lst[i].ValorLiquido);
            Assert.Equal(D("2022-02-28"), Lst[i + 1].Data);
            // The next month charges 1000 × 20% / 12 = 16.666..., rounded to 16.67.
            Assert.Equal(16.67m, Lst[i + 1].ValorAmortizacao);
            Assert.Equal(983.33m, Lst[i + 1].ValorLiquido);
            // The change's value is carried on its own row and every row after it, and is 0 on all
            // rows before.
            Assert.All(Lst.Skip(i), x => Assert.Equal(400m, x.ValorVariacao));
            Assert.All(Lst.Take(i), x => Assert.Equal(0m, x.ValorVariacao));
        }

        /// <summary>
        /// A decrease subtracts value from net and years from life; once net has reached zero
        /// (February 2024 here) the change row takes gross 400 and the change's own life of 4, so
        /// rate 25.
        /// </summary>
        [Theory]
        [InlineData("2022-02-15", 100, 1, true, 500, 2, 50)]  // decrease: net - value, life - years
        [InlineData("2022-02-15", 100, 3, true, 500, 0, 0)]   // a life of 0 gives rate 0
        [InlineData("2024-03-15", 400, 4, false, 400, 4, 25)] // fully depreciated: the change's own life
        public void ChangeSetsGrossLifeAndRate(string Data, int Valor, int VidaUtil, bool Diminuicao,
            int ValorBruto, int VidaEsperada, int Taxa)
        {
            var Linha = ComAlteracao(Data, Valor, VidaUtil, Diminuicao).First(x => x.Tipo == "Alteração");

            Assert.Equal((decimal)ValorBruto, Linha.ValorBruto);
            Assert.Equal(VidaEsperada, Linha.VidaUtil);
            Assert.Equal((decimal)Taxa, Linha.Taxa);
        }

        /// <summary>
        /// From 15 Mar 2020 at 24 a month, cut at 31 Dec 2022. Changes given out of order run by
        /// date: 15 Feb 2022 adds 100 to net 648 (gross 748, life 5, rate 20), four charges of
        /// 12.47 leave 698.12, and 15 Jun adds 100 to give 798.12. A change in December 2019 is
        /// dropped, one on 1 Feb 2020 turns the acquisition row into an Alteração row at 1200, and
        /// changes on or after a write-off or on the full-depreciation date are dropped.
        /// </summary>
        [Theory]
        [InlineData("2022-06-15 2022-02-15", null, null, "2020-03-15 Aquisição 1200|2022-02-15 Alteração 748|2022-06-15 Alteração 798.12")]
        [InlineData("2019-12-01", null, null, "2020-03-15 Aquisição 1200")]
        [InlineData("2020-02-01", null, null, "2020-03-15 Alteração 1200")]
        [InlineData("2022-02-10 2022-03-15", "2022-02-10", null, "2020-03-15 Aquisição 1200|2022-02-10 Abate 1200")]
        [InlineData("2022-05-31", null, "2022-05-31", "2020-03-15 Aquisição 1200|2022-05-31 Amort. valor total 1200")]
        public void ChangesAreFilteredAndRunInDateOrder(string Datas, string DataAbate, string DataAmortizTotal, string Esperado)
        {
            Inventario Inv = Ativo24();
            foreach (string Data in Datas.Split(' '))
                Inv.LstAlteracao.Add(new Alteracao { Data = D(Data), Valor = 100, VidaUtil = 1, CodTipoAlt = "ALT" });
            if (DataAbate != null)
                Inv.Abate = new Abate { Data = D(DataAbate), CodTipoAbate = "AB" };
            if (DataAmortizTotal != null)
                Inv.DataAmortizTotal = D(DataAmortizTotal);

            var Lst = new AmortizacaoService().ProcessaAmortizacao(Inv, D("2022-12-31"));

            Assert.Equal(Esperado, Visiveis(Lst));
        }

        [Fact]
        public void WriteOffEndsTheScheduleWithAnAbateRow()
        {
            Inventario Inv = Ativo24();
            Inv.Abate = new Abate { Data = D("2022-02-10"), CodTipoAbate = "AB" };

            var Lst = new AmortizacaoService().ProcessaAmortizacao(Inv, SemCorte);

            var Abate = Lst.Last();
            // A write-off on 10 Feb 2022 ends the monthly rows at 31 Jan; no charge is made for
            // February.
            Assert.Equal(D("2022-01-31"), Lst[Lst.Count - 2].Data);
            Assert.Equal(D("2022-02-10"), Abate.Data);
            Assert.Equal("Abate", Abate.TipoVisivel);
            Assert.Equal("AB", Abate.CodTipoVisivel);
            // 23 charges of 24 from March 2020 to January 2022 give 552 accumulated, leaving 648;
            // the Abate row keeps gross and zeroes life, rate and charge.
            Assert.Equal(648m, Abate.ValorLiquido);
            Assert.Equal(552m, Abate.ValorAmortizacaoAcumulada);
            Assert.Equal(1200m, Abate.ValorBruto);
            Assert.Equal(0, Abate.VidaUtil);
            Assert.Equal(0m, Abate.Taxa);
            Assert.Equal(0m, Abate.ValorAmortizacao);
        }

        /// <summary>
        /// 51 rows is the acquisition plus the 50 monthly charges of the full schedule; a write-off
        /// on the acquisition date leaves a single Abate row at net 1200, and one after net zero
        /// adds a 52nd row at net 0.
        /// </summary>
        [Theory]
        [InlineData("2022-02-10", "", 51, 0, "2020-03-15 Aquisição 1200")] // no code: ignored
        [InlineData("2020-03-15", "AB", 1, 1200, "2020-03-15 Abate 1200")]
        [InlineData("2026-01-01", "AB", 52, 0, "2020-03-15 Aquisição 1200|2026-01-01 Abate 1200")]
        public void WriteOffRules(string Data, string CodTipoAbate, int Linhas, int ValorLiquido, string Esperado)
        {
            Inventario Inv = Ativo24();
            Inv.Abate = new Abate { Data = D(Data), CodTipoAbate = CodTipoAbate };

            var Lst = new AmortizacaoService().ProcessaAmortizacao(Inv, SemCorte);

            Assert.Equal(Linhas, Lst.Count);
            Assert.Equal((decimal)ValorLiquido, Lst.Last().ValorLiquido);
            Assert.Equal(Esperado, Visiveis(Lst));
        }

        // 1200 at 10 from 1 Jan 2020: net 350 on 31 Jan 2027 (85 months).
        private static Inventario Ativo10(string DataAmortizTotal)
        {
            Inventario Inv = Ativo("2020-01-01", 1200, 10, 10);
            Inv.DataAmortizTotal = D(DataAmortizTotal);
            return Inv;
        }

        [Fact]
        public void FullDepreciationChargesTheRemainingNetAtOnce()
        {
            // 1200 at 10% is 10 a month; 85 charges to 31 Jan 2027 leave 350, which the
            // full-depreciation row on 15 Feb charges at once, with no February monthly row before
            // it.
            var Lst = new AmortizacaoService().ProcessaAmortizacao(Ativo10("2027-02-15"), SemCorte);

            Assert.Equal(350m, Lst[Lst.Count - 2].ValorLiquido);
            var Total = Lst.Last();
            Assert.Equal(D("2027-02-15"), Total.Data);
            Assert.Equal("Amort. valor total", Total.TipoVisivel);
            Assert.Equal(350m, Total.ValorAmortizacao);
            Assert.Equal(1200m, Total.ValorAmortizacaoAcumulada);
            Assert.Equal(0m, Total.ValorLiquido);
        }

        /// <summary>
        /// A full-depreciation date on the write-off date is dropped, so February 2027 is still
        /// charged and the write-off keeps net 340; one before acquisition is dropped and the
        /// schedule runs to net 0.
        /// </summary>
        [Theory]
        [InlineData("2027-02-15", "2027-03-10", 0, "2020-01-01 Aquisição 1200|2027-02-15 Amort. valor total 1200|2027-03-10 Abate 1200")]
        [InlineData("2027-03-10", "2027-03-10", 340, "2020-01-01 Aquisição 1200|2027-03-10 Abate 1200")] // on the write-off: ignored
        [InlineData("2019-12-01", null, 0, "2020-01-01 Aquisição 1200")] // before the acquisition: ignored
        public void FullDepreciationRules(string DataAmortizTotal, string DataAbate, int ValorLiquido, string Esperado)
        {
            Inventario Inv = Ativo10(DataAmortizTotal);
            if (DataAbate != null)
                Inv.Abate = new Abate { Data = D(DataAbate), CodTipoAbate = "AB" };

            var Lst = new AmortizacaoService().ProcessaAmortizacao(Inv, SemCorte);

            Assert.Equal(Esperado, Visiveis(Lst));
            Assert.Equal((decimal)ValorLiquido, Lst.Last().ValorLiquido);
        }

        [Theory]
        [InlineData(true, 520, 480, 900)]
        [InlineData(false, 0, 500, 1000)]
        public void CreateLinhaAbateTakesValuesFromThePreviousRow(bool TemAnterior, int ValorLiquido, int Acumulada, int ValorBruto)
        {
            var Atual = new Amortizacao(D("2021-03-31"), 1000, 4, 20, 500, "Aquisição", "AQ", 20, 500, "", "", 0);
            var Anterior = TemAnterior ? new Amortizacao(D("2021-02-28"), 900, 5, 20, 520, "Aquisição", "AQ", 20, 480, "", "", 0) : null;

            // With a previous row, net 520, accumulated 480 and gross 900 come from it; without
            // one, gross 1000 and accumulated 500 come from the current row and net is 0.
            var Abate = new AmortizacaoService().CreateLinhaAbate(Atual, Anterior, D("2021-04-10"), "AB");

            Assert.Equal(D("2021-04-10"), Abate.Data);
            Assert.Equal("Abate", Abate.Tipo);
            Assert.Equal("AB", Abate.CodTipoVisivel);
            Assert.Equal((decimal)ValorLiquido, Abate.ValorLiquido);
            Assert.Equal((decimal)Acumulada, Abate.ValorAmortizacaoAcumulada);
            Assert.Equal((decimal)ValorBruto, Abate.ValorBruto);
            Assert.Equal(0, Abate.VidaUtil);
            Assert.Equal(0m, Abate.Taxa);
            Assert.Equal(0m, Abate.ValorAmortizacao);
        }

        /// <summary>
        /// A value just below the midpoint, 2.00499999999, rounds away from zero on both signs,
        /// while 2.0049 rounds down; Arredonda with 2 places and Arrendonda2casas must agree.
        /// </summary>
        [Theory]
        [InlineData("2.00499999999", "2.01")]
        [InlineData("-2.00499999999", "-2.01")]
        [InlineData("2.0049", "2.00")]
        public void ArredondaRoundsNearMidpointsOutward(string Valor, string Esperado)
        {
            var Servico = new AmortizacaoService();
            decimal V = decimal.Parse(Valor, CultureInfo.InvariantCulture);
            decimal E = decimal.Parse(Esperado, CultureInfo.InvariantCulture);

            Assert.Equal(E, Servico.Arredonda(V, 2));
            Assert.Equal(E, Servico.Arrendonda2casas(V));
        }
    }
}
