using System;
using Common.Enum;
using Common.Model;
using Common.Model.Filter;

namespace DbManager.Interfaces
{
    public interface IDbDocuments
    {
        /// <summary>
        /// Documents of the filter, by ascending version: the last is the newest
        /// </summary>
        DocumentModel[] GetDocuments(DocumentsFilter filter);

        /// <summary>
        /// The document, with its rows when withRows
        /// </summary>
        DocumentModel GetDocument(int id, bool withRows);

        /// <summary>
        /// Writes the document's sell file into the data folder's Sell folder
        /// </summary>
        void SendSell(DocumentModel document, bool send);

        /// <summary>
        /// Sums of the sale documents dated from..to; the rows' type follows the statistic
        /// </summary>
        object[] GetStatistics(StatisticType type, DateTime from, DateTime to, StatisticsFilter filter);
    }
}
