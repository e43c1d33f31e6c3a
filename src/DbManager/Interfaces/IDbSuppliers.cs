/*
 * Looks up the supplier models that match a suppliers filter.
 */
using Common.Model;
using Common.Model.Filter;

namespace DbManager.Interfaces
{
    public interface IDbSuppliers
    {
        SupplierModel[] GetSuppliers(SuppliersFilter filter);
    }
}
