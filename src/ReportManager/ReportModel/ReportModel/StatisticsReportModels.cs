/*
 * Copies each sale statistic into a report row with read-only properties, which the report prints
 * as table columns. There is one row type per statistic: department, extended department, extended
 * supplier, VAT, item and cash barrier. No values are computed here, and every figure comes from
 * the statistic as it is given.
 */
using Common.Model.Statistics;

namespace ReportManager.ReportModel.ReportModel
{
    // Rows of the statistics reports; their public properties are the report's columns.

    public class StatisticsDepartmentsReportModel
    {
        /// <summary>
        /// Prints as, for example, "Alimentari | 3.000 | 3.30".
        /// </summary>
        public StatisticsDepartmentsReportModel(StatisticsDepartments stat)
        {
            Department = stat.Department;
            Quantity = stat.Quantity;
            Total = stat.Total;
        }

        public string Department { get; }
        public decimal Quantity { get; }
        public decimal Total { get; }
    }

    public class StatisticsDepartmentsExtendedReportModel
    {
        /// <summary>
        /// Taxable and Tax are copied, not recomputed, so Total is printed as the statistic gives
        /// it, for example 3 taxable with 0.30 tax and 3.30 total.
        /// </summary>
        public StatisticsDepartmentsExtendedReportModel(StatisticsDepartmentsExtended stat)
        {
            Department = stat.Department;
            VatCode = stat.VatCode;
            Quantity = stat.Quantity;
            Taxable = stat.Taxable;
            Tax = stat.Tax;
            Total = stat.Total;
        }

        public string Department { get; }
        public string VatCode { get; }
        public decimal Quantity { get; }
        public decimal Taxable { get; }
        public decimal Tax { get; }
        public decimal Total { get; }
    }

    /// <summary>
    /// Has no columns of its own, so an extended supplier row prints item code, description,
    /// quantity and total, for example "ACQUA1L | Acqua naturale | 6.000 | 3.66". It compiles only
    /// because the supplier statistic is passed where a StatisticsItems is expected.
    /// </summary>
    public class StatisticsSuppliersExtendedReportModel : StatisticsItemsReportModel
    {
        public StatisticsSuppliersExtendedReportModel(StatisticsSuppliersExtended stat) : base(stat)
        {
        }
    }

    public class StatisticsVatReportModel
    {
        public StatisticsVatReportModel(StatisticsVat stat)
        {
            VatCode = stat.VatCode;
            Taxable = stat.Taxable;
            Tax = stat.Tax;
            Total = stat.Total;
        }

        public string VatCode { get; }
        public decimal Taxable { get; }
        public decimal Tax { get; }
        public decimal Total { get; }
    }

    public class StatisticsItemsReportModel
    {
        public StatisticsItemsReportModel(StatisticsItems stat)
        {
            ItemCode = stat.ItemCode;
            Description = stat.Description;
            Quantity = stat.Quantity;
            Total = stat.Total;
        }

        public string ItemCode { get; }
        public string Description { get; }
        public decimal Quantity { get; }
        public decimal Total { get; }
    }

    public class StatisticsCashReportModel
    {
        /// <summary>
        /// Documents is a count, so the Cassa 2 row prints "1 | 1.10".
        /// </summary>
        public StatisticsCashReportModel(StatisticsCash stat)
        {
            CashName = stat.CashName;
            Documents = stat.Documents;
            Total = stat.Total;
        }

        public string CashName { get; }
        public int Documents { get; }
        public decimal Total { get; }
    }
}
