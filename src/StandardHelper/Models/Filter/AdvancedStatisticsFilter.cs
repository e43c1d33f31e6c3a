using System;
using StandardHelper.Enum;

namespace StandardHelper.Models.Filter
{
    /// <summary>
    /// Filter of a scheduled statistic, stored as JSON in ScheduledExecution.SerializedDetail.
    /// From and To are set when the job runs.
    /// </summary>
    public class AdvancedStatisticsFilter
    {
        public DateTime From { get; set; }
        public DateTime To { get; set; }
        public AdvancedStatisticsTemporaryGrouping TemporaryGrouping { get; set; }
        public int[] WarehouseIDs { get; set; }
        public int? PriceGroupID { get; set; }
        /// <summary>
        /// Ids of the groups to keep (departments, VAT codes, cash barriers...); none: all
        /// </summary>
        public int[] GroupingIDs { get; set; }
        public AdvancedStatisticsGrouping Grouping { get; set; }
        public AdvancedStatisticsType Type { get; set; }
        public int[] SupplierID { get; set; }
        /// <summary>
        /// Item codes separated by ','
        /// </summary>
        public string ItemsCode { get; set; }
    }
}
