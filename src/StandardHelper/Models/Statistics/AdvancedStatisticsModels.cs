namespace StandardHelper.Models.Statistics
{
    /// <summary>
    /// One group of an advanced statistic: TidyBase is the group's name, TotalGrouped its amount with VAT.
    /// </summary>
    public abstract class AdvancedStatisticsModel
    {
        public string TidyBase { get; set; }
        public decimal Quantity { get; set; }
        public decimal TotalGrouped { get; set; }
    }

    public class AdvancedStatisticsSellModel : AdvancedStatisticsModel
    {
    }

    public class AdvancedStatisticsBuyModel : AdvancedStatisticsModel
    {
    }

    /// <summary>
    /// Quantity is QuantityIn less QuantityOut; TotalGrouped sums the amounts in and out.
    /// </summary>
    public class AdvancedStatisticsMovementModel : AdvancedStatisticsModel
    {
        public decimal QuantityIn { get; set; }
        public decimal QuantityOut { get; set; }
    }
}
