namespace ReportManager.Enum
{
    public enum ReportFormat
    {
        Pdf
    }

    /// <summary>
    /// Report layouts; the name is the report's title.
    /// </summary>
    public enum ReportsLayout
    {
        None,
        AdvanceStatisticSell,
        AdvanceStatisticBuy,
        AdvanceStatisticMovement,
        StatisticsDepartmentReport,
        StatisticsDepartmentsExtendedReport,
        StatisticsSuppliersExtendedReport,
        StatisticsVatReport,
        StatisticsItemsReport,
        StatisticsCashReport
    }

    /// <summary>
    /// Names of the data sources a layout reads.
    /// </summary>
    public enum Datasets
    {
        AdvanceStatisticFilter,
        AdvanceStatisticSell,
        AdvanceStatisticBuy,
        AdvanceStatisticMovement,
        StatisticsReport
    }
}
