/*
 * Looks up the warehouse models that match a warehouse filter.
 */
using Common.Model;
using Common.Model.Filter;

namespace DbManager.Interfaces
{
    public interface IDbWarehouse
    {
        WarehouseModel[] GetWarehouses(WarehouseFilter filter);
    }
}
