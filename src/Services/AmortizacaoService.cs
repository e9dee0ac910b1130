using System;
using System.Collections.Generic;
using System.Linq;

namespace Amortizacoes.Services
{
    //-------------------------------------------------------
    /// <summary>
    /// Serviço de Amortização
    /// </summary>
    //-------------------------------------------------------
    public class AmortizacaoService
    {

        //-------------------------------------------------------
        /// <summary>
        /// Retorna a ultima data do mês indicado como parametro
        /// </summary>
        /// <param name="Data"> Data atual</param>
        /// <returns>Ultima data do mês</returns>
        //-------------------------------------------------------
        private DateTime GetProximaData(DateTime Data)
        {
            // The result is always a month end: 15 Jan 2020 gives 31 Jan 2020, 31 Jan 2020 gives
            // 29 Feb 2020, and 30 Apr gives 31 May.
            int DiasMes = DateTime.DaysInMonth(Data.Year, Data.Month);
            if (Data.Day < DiasMes)
                return new DateTime(Data.Year, Data.Month, DiasMes);
            else
            {
                DateTime DataAux = Data.AddMonths(1);
                DiasMes = DateTime.DaysInMonth(DataAux.Year, DataAux.Month);
                // AddMonths clamps to the shorter month, so a result already on its last day is
                // returned unchanged.
                if (DataAux.Day < DiasMes)
                    return new DateTime(DataAux.Year, DataAux.Month, DiasMes);
                else
                    return DataAux;
            }
        }

        //-------------------------------------------------------
        /// <summary>
        /// Retorna a ultima data a processar a amortização
        /// </summary>
        /// <param name="Inv"> Informação do ativo</param>
        /// <param name="Data">Data atual</param>
        /// <param name="NumAnos">Numero de anos</param>
        /// <param name="DataFinalAmortizacao"> Data Final Amortizacao</param>
        /// <returns>Data final</returns>
        //-------------------------------------------------------
        private DateTime GetDataFinal(Inventario Inv, DateTime Data, int NumAnos, DateTime DataFinalAmortizacao, ref DateTime UltimaData)
        {
            // Natural end of life is the start plus the life in whole years. A life of 0 gives the
            // start date itself.
            DateTime DataAux = Data.AddYears(NumAnos);
            UltimaData = DataAux; //para mapa fiscal

            // A write-off with a code ends the schedule on its own date, even beyond
            // DataFinalAmortizacao or the end of life.
            if (Inv.Abate != null)
            {
                if (!String.IsNullOrEmpty(Inv.Abate.CodTipoAbate))
                {
                    UltimaData = Inv.Abate.Data; //para mapa fiscal
                    return Inv.Abate.Data;
                }
            }

            // Only the returned date is capped. UltimaData keeps the uncapped end of life.
            if (DataAux > DataFinalAmortizacao)
                DataAux = DataFinalAmortizacao;

            int DiasMes = DateTime.DaysInMonth(UltimaData.Year, UltimaData.Month);

            DateTime UltimoDiaMesAnterior;

            // A start that is not a month end counts its first month in full, so the schedule ends
            // on the last day of the month before. Example: 15 Mar 2020 over 5 years ends 28 Feb
            // 2025, month 60 of the schedule. The result is never earlier than the start.
            if (UltimaData.Day < DiasMes)
            {
                UltimoDiaMesAnterior = new DateTime(UltimaData.Year, UltimaData.Month, 1).AddDays(-1);
                if (UltimoDiaMesAnterior < Data)
                    UltimoDiaMesAnterior = Data;

                UltimaData = UltimoDiaMesAnterior;
            }


            DiasMes = DateTime.DaysInMonth(DataAux.Year, DataAux.Month);

            // Same one-month shift for the capped date returned as the schedule end.
            if (DataAux.Day < DiasMes)
            {
                UltimoDiaMesAnterior = new DateTime(DataAux.Year, DataAux.Month, 1).AddDays(-1);
                if (UltimoDiaMesAnterior < Data)
                    UltimoDiaMesAnterior = Data;

                return UltimoDiaMesAnterior;
            }
            else
                return DataAux;
        }

        //-------------------------------------------------------
        /// <summary>
        /// Retorna o numero de meses entre duas datas
        /// </summary>
        /// <param name="DataInicial">Data inicial</param>
        /// <param name="DataFinal">Data final</param>
        //-------------------------------------------------------
        private int GetDifMesesData(DateTime DataInicial, DateTime DataFinal)
        {
            // Counts calendar months only and ignores days: 31 Jan to 1 Feb is 1, and 1 Jan to 31
            // Jan is 0. The result is negative when DataFinal is earlier.
            return ((DataFinal.Year - DataInicial.Year) * 12) + DataFinal.Month - DataInicial.Month;
        }

        //-------------------------------------------------------
        /// <summary>
        /// Retorna o numero de meses entre duas datas
        /// </summary>
        /// <param name="DataInicial">Data inicial</param>
        /// <param name="DataFinal">Data final</param>
        //-------------------------------------------------------
        private int GetDifMesesDataRelativo(DateTime DataInicial, DateTime DataFinal)
        {
            // Gives 0 only for the row on a mid-month start date. Otherwise the start month counts
            // in full: 15 Mar to 31 Mar is 1, 31 Mar to 31 Mar is 1, and 15 Mar to 28 Feb of the
            // next year is 12.
            int DiasMes = DateTime.DaysInMonth(DataInicial.Year, DataInicial.Month);
            if ((DataInicial == DataFinal) && (DataInicial.Day < DiasMes))
                return 0;
            else
            {
                int Meses = GetDifMesesData(DataInicial, DataFinal);

                if (DiasMes >= DataInicial.Day)
                    Meses += 1;

                return Meses;
            }
        }

        //-------------------------------------------------------
        /// <summary>
        /// Calcula a amortização acumulada
        /// </summary>
        /// <param name="ValorAmortizacao">Valor da amortização</param>
        /// <param name="DataInicial">Data inicial</param>
        /// <param name="DataFinal">Data final</param>
        /// <returns></returns>
        //-------------------------------------------------------
        private decimal CalculaAmortizacaoAcumulada(decimal ValorAmortizacao, DateTime DataInicial, DateTime DataFinal)
        {
            // Rounded monthly charge times months, not a running sum. Rounding drift therefore
            // grows with the months and is settled on the last row.
            int Meses = GetDifMesesDataRelativo(DataInicial, DataFinal);

            return Arrendonda2casas(ValorAmortizacao * Meses);

        }

        //-------------------------------------------------------
        /// <summary>
        /// Calcula a vida util numa determinada data
        /// </summary>
        /// <param name="VidaUtil">Vida Util Atual</param>
        /// <param name="DataInicial">Data Inicial</param>
        /// <param name="DataFinal">Data Final</param>
        /// <returns>Vida Util Atual</returns>
        //-------------------------------------------------------
        private int CalculaVidaNaData(int VidaUtil, DateTime DataInicial, DateTime DataFinal)
        {
            // Whole years left. For 5 years from 15 Mar 2020 it gives 5 until Feb 2021 and 4 from
            // Mar 2021.
            int Meses = GetDifMesesData(DataInicial, DataFinal);
            int Anos = (int)Math.Floor((decimal)Meses / 12);
            return (VidaUtil - Anos);
        }


        //-------------------------------------------------------
        /// <summary>
        /// Processa as alterações
        /// </summary>
        /// <param name="Inv">Inventario do ativo</param>
        /// <param name="LstAmortizacaoExistente">Lista de depreciações existente</param>
        /// <param name="Alt">Alteração</param>
        /// <param name="DataFinalAmortizacao">Data Final Depreciacao</param>
        /// <param name="TemAbate">Tem abate</param>
        /// <returns>Lista de depreciações processadas com a alteração</returns>
        //-------------------------------------------------------
        private List<Amortizacao> ProcessaAmortizacaoAlteracao(Inventario Inv, List<Amortizacao> LstAmortizacaoExistente,
                                                Alteracao Alt, DateTime DataFinalAmortizacao,
                                                bool TemAbate)
        {
            List<Amortizacao> Lst = new List<Amortizacao>();

            // Rates are annual percentages, so a 4-year life gives 25.
            decimal ValorTaxa = 100;

            // Rows dated on the change date survive the trim below, and the new segment's first
            // row shares that date.
            Amortizacao AmortInicial = null;

            //remove as linhas depois da alteracao
            LstAmortizacaoExistente.RemoveAll(x => x.Data > Alt.Data);

            // Rounded on the caller's Alteracao object, not on a copy.
            Alt.Valor = Arrendonda2casas(Alt.Valor);

            //Aumenta valor bruto--------------------------------------------
            if (LstAmortizacaoExistente.Count == 0)
            {//vem da aquisição
                // No earlier row survives, so the segment restarts from the acquisition values.
                // The change amount goes only into ValorVariacao; gross, rate and life are the
                // acquisition ones.
                AmortInicial = new Amortizacao();
                AmortInicial.Data = Inv.Data;
                AmortInicial.ValorBruto = Arrendonda2casas(Inv.ValorBruto);
                AmortInicial.Taxa = Inv.Taxa;
                AmortInicial.VidaUtil = Inv.VidaUtil;
                AmortInicial.Tipo = "Alteração";
                AmortInicial.CodTipo = Alt.CodTipoAlt;

                AmortInicial.TipoVisivel = AmortInicial.Tipo;
                AmortInicial.ValorVariacao = Arrendonda2casas(Alt.Valor);
            }
            else
            {//vem da ultima linha de uma alteração ou linha de aquisição
                // Last row on or before the change date. It is rounded in place, so the kept row
                // itself changes.
                Amortizacao Amortultima = LstAmortizacaoExistente.LastOrDefault();
                Amortultima.ValorLiquido = Arrendonda2casas(Amortultima.ValorLiquido);
                Amortultima.ValorBruto = Arrendonda2casas(Amortultima.ValorBruto);
                Amortultima.ValorAmortizacaoAcumulada = Arrendonda2casas(Amortultima.ValorAmortizacaoAcumulada);

                AmortInicial = new Amortizacao();
                AmortInicial.Data = Alt.Data;

                //Aumenta Valor Bruto
                if (Alt.Diminuicao == false)
                {
                    // The new segment depreciates the remaining net value plus the change, over
                    // the remaining life plus the extra years. Example: net 600, change 400 and 3
                    // years left plus 2 give gross 1000 over 5 years at rate 20.
                    AmortInicial.ValorBruto = Arrendonda2casas(Amortultima.ValorLiquido + Alt.Valor);
                    AmortInicial.VidaUtil = Amortultima.VidaUtil + Alt.VidaUtil;
                }
                else
                {
                    AmortInicial.ValorBruto = Arrendonda2casas(Amortultima.ValorLiquido - Alt.Valor);
                    AmortInicial.VidaUtil = Amortultima.VidaUtil - Alt.VidaUtil;
                }

                // A fully depreciated asset has no meaningful remaining life, so the change's own
                // life is used. Net 0 with 4 years gives rate 25.
                if (Math.Abs(Arrendonda2casas(Amortultima.ValorLiquido)) == 0 ||
                    (Arrendonda2casas(Amortultima.ValorBruto) == Arrendonda2casas(Amortultima.ValorAmortizacaoAcumulada)))
                {
                    AmortInicial.VidaUtil = Alt.VidaUtil;
                }

                // A life of 0 keeps the rate at 0 instead of dividing by zero. The monthly charge
                // is then 0.
                AmortInicial.Taxa = 0;
                if (AmortInicial.VidaUtil != 0)
                    AmortInicial.Taxa = ValorTaxa / AmortInicial.VidaUtil;

                AmortInicial.Tipo = "Alteração";
                AmortInicial.CodTipo = Alt.CodTipoAlt;

                AmortInicial.TipoVisivel = AmortInicial.Tipo;
                AmortInicial.ValorVariacao = Arrendonda2casas(Alt.Valor);
            }
            // Must precede the call, because ProcessaAmortizacaoLinha computes net values from
            // Inv.ValorLiquido. This also overwrites the caller's Inventario.
            Inv.ValorLiquido = Arrendonda2casas(AmortInicial.ValorBruto);
            var LstInv = ProcessaAmortizacaoLinha(Inv, AmortInicial, DataFinalAmortizacao, TemAbate);

            // Kept rows go first, then the new segment, so the list stays in date order.
            Lst.AddRange(LstAmortizacaoExistente);
            Lst.AddRange(LstInv);

            return Lst;
        }

        //-------------------------------------------------------
        /// <summary>
        /// Processa as amortizações
        /// </summary>
        /// <param name="Inv">Inventario do ativo</param>
        /// <param name="AmortInicial">Linha inicial</param>
        /// <param name="DataFinalAmortizacao">Data final</param>
        /// <returns>Lista de depreciações</returns>
        //-------------------------------------------------------
        private List<Amortizacao> ProcessaAmortizacaoLinha(Inventario Inv, Amortizacao AmortInicial,
            DateTime DataFinalAmortizacao,
            bool TemAbate)
        {
            // GetDataFinal fills this through ref with the end of life. MinValue is only a
            // placeholder until then.
            DateTime UltimaData = DateTime.MinValue;

            //vou buscar a data da atual (data de compra do ativo)
            //e somo o numero de anos para ter as varias amortizações e aumentar o mes da minima se este
            //for o ultimo dia 
            DateTime DataMax = GetDataFinal(Inv, AmortInicial.Data, AmortInicial.VidaUtil, DataFinalAmortizacao, ref UltimaData);

            List<Amortizacao> LstAux = new List<Amortizacao>();

            //processa a amortização
            bool Fim = false;

            AmortInicial.ValorBruto = Arrendonda2casas(AmortInicial.ValorBruto);
            Inv.ValorLiquido = Arrendonda2casas(Inv.ValorLiquido);
            AmortInicial.ValorVariacao = Arrendonda2casas(AmortInicial.ValorVariacao);

            // Net values come from Inv.ValorLiquido when it is non-zero. The monthly charge always
            // uses AmortInicial.ValorBruto.
            decimal ValorResidual = Inv.ValorLiquido;
            decimal ValorBrutoAtual = AmortInicial.ValorBruto;

            const decimal ValorTaxa = 100;

            if (ValorResidual != 0)
                ValorBrutoAtual = ValorResidual;

            while (!Fim)
            {
                Amortizacao Amort = new Amortizacao();
                Amortizacao AmortUlt = null;

                Amort.Tipo = AmortInicial.Tipo;
                Amort.CodTipo = AmortInicial.CodTipo;

                Amort.CodTipoVisivel = Amort.CodTipo;
                Amort.TipoVisivel = Amort.Tipo;
                Amort.ValorVariacao = AmortInicial.ValorVariacao;

                // The first row sits on the segment start date. Each later row sits on the month
                // end after the previous one.
                if (LstAux.Count == 0)
                {
                    Amort.Data = AmortInicial.Data;
                }
                else
                {
                    AmortUlt = LstAux.LastOrDefault();
                    Amort.Data = GetProximaData(AmortUlt.Data);

                    // Rounds the previous row, already in LstAux, in place.
                    AmortUlt.ValorLiquido = Arrendonda2casas(AmortUlt.ValorLiquido);
                    AmortUlt.ValorAmortizacaoAcumulada = Arrendonda2casas(AmortUlt.ValorAmortizacaoAcumulada);
                }


                // No row is dated after the write-off. Inv.Abate is non-null here because TemAbate
                // is set only when it has a code. GetDataFinal then returns that date as DataMax,
                // so the clamped row ends the loop.
                if (TemAbate)
                {//verifica se a data do novo amort é maior que a data do abate, 
                    //se for o caso a data do amort fica a data do abate
                    if (Amort.Data > Inv.Abate.Data)
                        Amort.Data = Inv.Abate.Data;
                }

                Amort.VidaUtil = CalculaVidaNaData(AmortInicial.VidaUtil, AmortInicial.Data, Amort.Data);
                Amort.Taxa = AmortInicial.Taxa;


                // The monthly charge below is gross times the annual percent over 12 and 100.
                // Example: 1200 at 20 gives 20.00.
                Amort.ValorBruto = AmortInicial.ValorBruto;

                //calcula o valor da amortizacao
                Amort.ValorAmortizacao = Arrendonda2casas(Amort.ValorBruto * ((AmortInicial.Taxa / 12) / ValorTaxa));

                // Counted from the segment start, not from the previous row.
                Amort.ValorAmortizacaoAcumulada = Arrendonda2casas(CalculaAmortizacaoAcumulada(Amort.ValorAmortizacao, AmortInicial.Data, Amort.Data));

                Amort.ValorLiquido = Arrendonda2casas(ValorBrutoAtual - Amort.ValorAmortizacaoAcumulada);

                // Nothing has accumulated yet, as on a mid-month start row, so no charge is shown.
                if (Amort.ValorLiquido == Amort.ValorBruto)
                    Amort.ValorAmortizacao = 0;

                bool LinhaFinalTratada = false;

                //apanha as situações em que atinge a data final
                if ((Amort.Data >= DataMax) || (Amort.Data == UltimaData))
                {
                    // Reaching the capped end or the natural end of life stops the loop, and the
                    // row is moved to DataMax.
                    Amort.Data = DataMax;
                    Fim = true;

                    //cria abate
                    if (TemAbate)
                    {
                        // With a write-off, the end row is replaced by a write-off row built from
                        // the previous row. On the first row there is no previous row, so net and
                        // charge become 0.
                        Amort = CreateLinhaAbate(Amort, AmortUlt, Inv.Abate.Data, Inv.Abate.CodTipoAbate);
                        LstAux.Add(Amort);
                        LinhaFinalTratada = true;
                    }
                    else
                    {
                        //é processado um amortizado total caso o ultimo dia da data final seja menor que o dia final do calculo da amort
                        if (Amort.Data == UltimaData)
                        {
                            // Amort.Data now equals DataMax, so this path runs only when the
                            // schedule ends at the natural end of life. A schedule cut by
                            // DataFinalAmortizacao falls through to the normal row below. Here the
                            // last charge absorbs the rounding remainder, positive or negative, so
                            // net closes at 0.
                            if (Amort.Taxa > 0)
                            {
                                //é preciso calcular para pecebendo se sobrou alguma coisa 
                                //ou seja se não foi possivel amortizar tudo e colocar no ultimo valor
                                //de amortização aqueles pers deixados
                                decimal NovoValorRestante = Arrendonda2casas(ValorBrutoAtual - Amort.ValorAmortizacaoAcumulada);
                                Amort.ValorAmortizacao = Amort.ValorAmortizacao + NovoValorRestante;
                                Amort.ValorAmortizacaoAcumulada = ValorBrutoAtual;
                                Amort.ValorLiquido = Arrendonda2casas(ValorBrutoAtual - Amort.ValorAmortizacaoAcumulada);
                            }

                            // An alteration segment keeps its type visible on its last row. Other
                            // segments blank it.
                            if (Amort.Tipo != "Alteração")
                            {
                                Amort.TipoVisivel = "";
                                Amort.CodTipoVisivel = "";
                            }

                            LstAux.Add(Amort);
                            LinhaFinalTratada = true;
                        }

                    }
                }

                if (!LinhaFinalTratada)
                {
                    // Only a segment's first row shows its type.
                    if (LstAux.Count > 0)
                        if (Amort.Tipo != "Abate")
                        {
                            Amort.TipoVisivel = "";
                            Amort.CodTipoVisivel = "";
                        }

                    // Example: 1000 at 33.33 per year charges 27.78 a month. Month 36 would reach
                    // 1000.08, so the remainder of -0.08 cuts the last charge to 27.70 and net
                    // ends at 0.
                    decimal NovoValorRestante = Arrendonda2casas(ValorBrutoAtual - Amort.ValorAmortizacaoAcumulada);
                    if (NovoValorRestante <= 0)
                    {//passou para negativo ou atingiu a amortização total
                        Amort.ValorAmortizacao = Amort.ValorAmortizacao + NovoValorRestante;
                        Amort.ValorAmortizacaoAcumulada = ValorBrutoAtual;
                        Amort.ValorLiquido = Arrendonda2casas(ValorBrutoAtual - Amort.ValorAmortizacaoAcumulada);

                        LstAux.Add(Amort);
                        Fim = true;
                    }
                    else
                    {
                        Amort.ValorLiquido = Math.Abs(Amort.ValorLiquido);
                        LstAux.Add(Amort);
                    }
                }

                // Also ends the loop after an end-of-life or write-off row whose net is 0.
                if (Arrendonda2casas(Amort.ValorLiquido) <= 0)
                    Fim = true;

				// A schedule fully depreciated before the write-off date still gets a closing
				// write-off row. It carries the last row's values and is dated on the write-off.
				if (Fim && TemAbate)
				{
					if (Amort.Tipo != "Abate")
						LstAux.Add(CreateLinhaAbate(Amort, Amort, Inv.Abate.Data, Inv.Abate.CodTipoAbate));
				}
            }

            // A lone write-off row means nothing was depreciated, so its net shows the full gross.
            if (LstAux.Count == 1)
            {
                Amortizacao Amort = LstAux.First();
                if (Amort.Tipo == "Abate" && Amort.ValorLiquido == 0)
                    Amort.ValorLiquido = Amort.ValorBruto;
            }


            return LstAux;
        }

        //-------------------------------------------------------
        /// <summary>
        /// Cria linha referente a um abate
        /// </summary>
        ///<param name="AmortAtual">Amortização actual</param>
        ///<param name="UltimaAmort">Última amortização</param>
        ///<param name="DataAbate">Data do Abate</param>
        ///<param name="CodTipoAbate">Codigo do Abate</param>
        /// <returns>Amortização gerada</returns>
     
        public Amortizacao CreateLinhaAbate(Amortizacao AmortAtual, Amortizacao UltimaAmort, DateTime DataAbate, string CodTipoAbate)
        {
            // Starts as a copy of AmortAtual. The fields set after the branch below always
            // override that copy.
            Amortizacao NovaAmort = new Amortizacao();
            NovaAmort.CodTipo = AmortAtual.CodTipo;
            NovaAmort.CodTipoVisivel = AmortAtual.CodTipoVisivel;
            NovaAmort.Data = AmortAtual.Data;
            NovaAmort.Taxa = AmortAtual.Taxa;
            NovaAmort.Tipo = AmortAtual.Tipo;
            NovaAmort.TipoVisivel = AmortAtual.TipoVisivel;
            NovaAmort.ValorAmortizacao = AmortAtual.ValorAmortizacao;
            NovaAmort.ValorAmortizacaoAcumulada = AmortAtual.ValorAmortizacaoAcumulada;
            NovaAmort.ValorBruto = AmortAtual.ValorBruto;
            NovaAmort.ValorLiquido = AmortAtual.ValorLiquido;
            NovaAmort.ValorVariacao = AmortAtual.ValorVariacao;
            NovaAmort.VidaUtil = AmortAtual.VidaUtil;

            if (UltimaAmort == null)
            {//caso seja a primeira linha e tenha abate total
                NovaAmort.ValorAmortizacao = 0;
                NovaAmort.ValorLiquido = 0;
            }
            else
            {
                // Net, accumulated, gross and life come from the previous row, so the write-off
                // shows the values reached before it.
                NovaAmort.ValorLiquido = UltimaAmort.ValorLiquido;
                NovaAmort.ValorAmortizacaoAcumulada = UltimaAmort.ValorAmortizacaoAcumulada;
                NovaAmort.VidaUtil = UltimaAmort.VidaUtil;
                NovaAmort.ValorBruto = UltimaAmort.ValorBruto;
            }

            NovaAmort.Tipo = "Abate";
            NovaAmort.CodTipo = CodTipoAbate;

            NovaAmort.CodTipoVisivel = NovaAmort.CodTipo;
            NovaAmort.TipoVisivel = NovaAmort.Tipo;

            // A write-off row never charges: life, rate and charge are 0, and the date is the
            // write-off date.
            NovaAmort.VidaUtil = 0;
            NovaAmort.Taxa = 0;

            NovaAmort.ValorAmortizacao = 0;
            NovaAmort.Data = DataAbate;

            return NovaAmort;
        }

        //-------------------------------------------------------
        /// <summary>
        /// Processa as depreciações
        /// </summary>
        /// <param name="Inv">Inventario do ativo</param>
        /// <param name="DataFinalAmortizacao">Data Final Amortizacao</param>
        /// <returns>Lista de depreciações</returns>
        //-------------------------------------------------------
        public List<Amortizacao> ProcessaAmortizacao(Inventario Inv, DateTime DataFinalAmortizacao)
        {

            Amortizacao Linha = new Amortizacao();
            Linha.Data = Inv.Data;
            Linha.ValorBruto = Arrendonda2casas(Inv.ValorBruto);
            Linha.Taxa = Inv.Taxa;
            Linha.VidaUtil = Inv.VidaUtil;

            Linha.Tipo = "Aquisição";
            Linha.CodTipo = Inv.CodigoTipoAq;

            Linha.CodTipoVisivel = Linha.CodTipo;

            List<Amortizacao> Lst = new List<Amortizacao>();

            // A write-off without a code is ignored, matching the test in GetDataFinal. Change
            // both together.
            bool TemAbate = false;
            if (Inv.Abate != null)
            {
                if (!String.IsNullOrEmpty(Inv.Abate.CodTipoAbate))
                    TemAbate = true;
            }

            // Zero rate and no write-off give a single acquisition row with net equal to gross.
            // Changes are still applied below.
            if ((Linha.Taxa == 0) && (!TemAbate))
            {
                Linha.TipoVisivel = "Aquisição";
                Linha.ValorLiquido = Linha.ValorBruto;
                Lst.Add(Linha);
            }
            else
            {
                Lst = ProcessaAmortizacaoLinha(Inv, Linha, DataFinalAmortizacao, TemAbate);
            }

            bool TemAmortTotal = Inv.DataAmortizTotal != null;

            // Changes on or after the write-off or full-depreciation date are removed from the
            // caller's list.
            if (TemAbate)
                Inv.LstAlteracao.RemoveAll(x => x.Data >= Inv.Abate.Data);

            if (TemAmortTotal)
                Inv.LstAlteracao.RemoveAll(x => x.Data >= Inv.DataAmortizTotal);

            // Only the year is compared. A change earlier in the acquisition year is kept; one in
            // an earlier year is dropped.
            Inv.LstAlteracao = Inv.LstAlteracao.FindAll(x => x.Data.Year >= Inv.Data.Year);

            // Each change trims rows after its date and builds on the last remaining row, so
            // changes must run in date order. OrderBy is stable, so same-date changes keep their
            // input order.
            if (Inv.LstAlteracao.Count > 0)
                Inv.LstAlteracao = Inv.LstAlteracao.OrderBy(x => x.Data).ToList();

            foreach (var Alt in Inv.LstAlteracao)
            {
                Lst = ProcessaAmortizacaoAlteracao(Inv, Lst, Alt, DataFinalAmortizacao, TemAbate);
            }

            // A full-depreciation date before acquisition, or on or after the write-off, is ignored.
            if ((TemAmortTotal) && (Inv.DataAmortizTotal >= Inv.Data) && (!TemAbate || Inv.DataAmortizTotal < Inv.Abate.Data))
            {//amortizado totalmente

                Amortizacao AmortUltAbate = null;
                // The write-off row is captured before the trim below can remove it. It is
                // re-added after the full-depreciation row.
                if (TemAbate)
                    AmortUltAbate = Lst.LastOrDefault();

                //remove casos em que amortização total vem depois
                Lst.RemoveAll(x => x.Data > Inv.DataAmortizTotal);

                Amortizacao LinhaUlt = Lst.LastOrDefault();

                // With no rows left, net 0 and the acquisition gross are used.
                decimal NovoValorLiquido = 0;
                decimal NovoValorBruto = Inv.ValorBruto;
                if (LinhaUlt != null)
                {
                    NovoValorLiquido = LinhaUlt.ValorLiquido;
                    NovoValorBruto = LinhaUlt.ValorBruto;
                }
                // Positional arguments: life 0, rate 100, net 0, and the remaining net charged at
                // once as ValorAmortizacao. Accumulated is the acquisition gross. Example: 350
                // left gives a charge of 350 and net 0.
                Amortizacao AmortTotal = new Amortizacao(Inv.DataAmortizTotal.Value, NovoValorBruto, 0, 100, 0, "", "",
                    NovoValorLiquido, Inv.ValorBruto, "", "Amort. valor total", 0);
                Lst.Add(AmortTotal);


                if (AmortUltAbate != null)
                {
                    // Built from AmortTotal, so the write-off shows net 0.
                    Lst.Add(CreateLinhaAbate(AmortUltAbate, AmortTotal, Inv.Abate.Data, Inv.Abate.CodTipoAbate));
                }
            }


            return Lst;

        }

        //-------------------------------------------------------
        /// <summary>
        /// Arredondamento a n casas decimais
        /// </summary>
        /// <param name="Valor">Valor a arredondar</param>
        /// <param name="NumeroCasas">Numero de casas a arredondar</param>
        //-------------------------------------------------------
        public decimal Arredonda(decimal Valor, int NumeroCasas)
        {
            // The tiny nudge away from zero makes values a hair short of a midpoint round outward:
            // 2.00499999999 gives 2.01 and -2.00499999999 gives -2.01. Values already at
            // NumeroCasas places are unchanged, so repeated rounding is harmless.
            if (Valor < 0)
                return Math.Round(Valor - 0.0000000001m, NumeroCasas, MidpointRounding.AwayFromZero);
            else
                return Math.Round(Valor + 0.0000000001m, NumeroCasas, MidpointRounding.AwayFromZero);
        }

        //-------------------------------------------------------
        /// <summary>
        /// Arredondamento a 2 casas decimais
        /// </summary>
        /// <param name="Valor">Valor a arredondar</param>       
        //-------------------------------------------------------
        public decimal Arrendonda2casas(decimal Valor)
        {
            return Arredonda(Valor, 2);
        }
    }
}
