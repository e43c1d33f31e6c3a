using StandardHelper.Models.Filter;
using StandardHelper.Models.Statistics;

namespace DbManager.Interfaces
{
    public interface IDbAdvancedStatistics
    {
        /// <summary>
        /// One row per group of the filter's Grouping
        /// </summary>
        AdvancedStatisticsModel[] GetAdvancedStatistics(AdvancedStatisticsFilter filter);
    }
}
