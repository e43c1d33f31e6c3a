/*
 * Looks up the cash barrier models that match a cash barrier filter.
 */
using Common.Model;
using Common.Model.Filter;

namespace DbManager.Interfaces
{
    public interface IDbCashBarrier
    {
        CashBarrierModel[] GetCashBarrierModels(CashBarrierFilter filter);
    }
}
