/*
 * Turns advanced statistic results into report rows. One model is the filter block: its header
 * plus the names the filter chose, joined into single strings. The row models copy each group's
 * name, quantity and total and add that total's share of the grand total. The sell, buy and
 * movement rows differ only in their source model, and the movement row also keeps quantities in
 * and out.
 */
using System;
using NerpLabels._Labels;
using StandardHelper;
using StandardHelper.Models.Filter;
using StandardHelper.Models.Statistics;

namespace ReportManager.ReportModel.ReportModel
{
    /// <summary>
    /// The filter block of an advanced statistic report, with the names of what the filter chose.
    /// </summary>
    public class AdvanceStatisticFilterReportModel
    {
        public AdvanceStatisticFilterReportModel(AdvancedStatisticsFilter filter, string[] warehouses, string[] suppliers, string[] items, string priceGroup, string grouped)
        {
            // Dates use the "d" short date pattern of the current culture, giving for example
            // "Statistica Sell - Department - Dal: x Al: y".
            Header = $"{Labels.Statistic} {filter.Type} - {filter.Grouping} - {Labels.FromDate}: {filter.From:d} {Labels.ToDate}: {filter.To:d}";
            Warehouses = warehouses.ToStringable();
            Suppliers = suppliers.ToStringable();
            Items = items.ToStringable();
            PriceGroup = priceGroup;
            Grouped = grouped;
        }

        public string Header { get; }
        public string Warehouses { get; }
        public string Suppliers { get; }
        public string Items { get; }
        public string PriceGroup { get; }
        public string Grouped { get; }
    }

    /// <summary>
    /// A row of an advanced statistic report, with its share of the grand total in percent.
    /// </summary>
    public abstract class AdvanceStatisticReportModel
    {
        protected AdvanceStatisticReportModel(AdvancedStatisticsModel model, decimal grandTotal)
        {
            TidyBase = model.TidyBase;
            Quantity = model.Quantity;
            TotalGrouped = model.TotalGrouped;
            // A zero grand total gives 0 instead of dividing by zero. Math.Round without a mode
            // rounds halves to even. Example: totals 3.30 and 3.66 of 6.96 give 47.41 and 52.59.
            Percentage = grandTotal == 0 ? 0 : Math.Round(model.TotalGrouped * 100 / grandTotal, 2);
        }

        public string TidyBase { get; }
        public decimal Quantity { get; }
        public decimal TotalGrouped { get; }
        public decimal Percentage { get; }
    }

    public class AdvanceStatisticSellReportModel : AdvanceStatisticReportModel
    {
        public AdvanceStatisticSellReportModel(AdvancedStatisticsSellModel model, decimal grandTotal) : base(model, grandTotal)
        {
        }
    }

    public class AdvancedStatisticBuyReportModel : AdvanceStatisticReportModel
    {
        public AdvancedStatisticBuyReportModel(AdvancedStatisticsBuyModel model, decimal grandTotal) : base(model, grandTotal)
        {
        }
    }

    public class AdvancedStatisticMovementReportModel : AdvanceStatisticReportModel
    {
        public AdvancedStatisticMovementReportModel(AdvancedStatisticsMovementModel model, decimal grandTotal) : base(model, grandTotal)
        {
            // The base Quantity is already in less out, so 100 in and 2 out show Quantity 98.
            QuantityIn = model.QuantityIn;
            QuantityOut = model.QuantityOut;
        }

        public decimal QuantityIn { get; }
        public decimal QuantityOut { get; }
    }
}
