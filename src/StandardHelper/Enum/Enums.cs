namespace StandardHelper.Enum
{
    /// <summary>
    /// Date range of a scheduled statistic, counted back from the day it runs.
    /// </summary>
    public enum AdvancedStatisticsTemporaryGrouping
    {
        YEAR,
        MONTH,
        WEEK,
        CUSTOM,
        NONE
    }

    /// <summary>
    /// What the rows of an advanced statistic are grouped by.
    /// </summary>
    public enum AdvancedStatisticsGrouping
    {
        Department,
        Categories,
        Vat,
        Customers,
        Suppliers,
        Warehouses,
        Item
    }

    /// <summary>
    /// Sell: sale documents; Buy: purchase documents; Movement: purchases in and sales out.
    /// </summary>
    public enum AdvancedStatisticsType
    {
        Sell,
        Buy,
        Movement
    }
}
