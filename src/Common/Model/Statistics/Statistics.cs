namespace Common.Model.Statistics
{
    // Rows of IDbDocuments.GetStatistics, one type per StatisticType. Totals are amounts with VAT;
    // Taxable is the amount without VAT and Tax the VAT in it.

    public class StatisticsDepartments
    {
        public string Department { get; set; }
        public decimal Quantity { get; set; }
        public decimal Total { get; set; }
    }

    public class StatisticsDepartmentsExtended
    {
        public string Department { get; set; }
        public string VatCode { get; set; }
        public decimal Quantity { get; set; }
        public decimal Taxable { get; set; }
        public decimal Tax { get; set; }
        public decimal Total { get; set; }
    }

    /// <summary>
    /// Per item of the supplier, as StatisticsItems per item
    /// </summary>
    public class StatisticsSuppliersExtended : StatisticsItems
    {
    }

    public class StatisticsVat
    {
        public string VatCode { get; set; }
        public decimal Taxable { get; set; }
        public decimal Tax { get; set; }
        public decimal Total { get; set; }
    }

    public class StatisticsItems
    {
        public string ItemCode { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public decimal Total { get; set; }
    }

    public class StatisticsCash
    {
        public string CashName { get; set; }
        public int Documents { get; set; }
        public decimal Total { get; set; }
    }
}
