/*
 * Lookup reads for departments, warehouses, suppliers, VAT codes and cash registers. Each opens
 * its own connection, returns the whole table in ID order and does not narrow the result by the
 * filter argument.
 */
using System.Linq;
using Common.Model;
using Common.Model.Filter;
using DbManager.Interfaces;

namespace DbManager.DbOperatons
{
    // The lookup tables, every row by ID: the server asks only for all of them.

    public class DbDepartment : IDbDepartment
    {
        /// <summary>
        /// The array of table rows is returned as the model array, which the language allows only
        /// because the table type derives from the model type.
        /// </summary>
        public DepartmentModel[] GetDepartments(DepartmentFilter filter)
        {
            using (var db = new DatabaseEntities())
                return db.Departments.OrderBy(o => o.ID).ToArray();
        }
    }

    public class DbWarehouse : IDbWarehouse
    {
        public WarehouseModel[] GetWarehouses(WarehouseFilter filter)
        {
            using (var db = new DatabaseEntities())
                return db.Warehouses.OrderBy(o => o.ID).ToArray();
        }
    }

    public class DbSuppliers : IDbSuppliers
    {
        public SupplierModel[] GetSuppliers(SuppliersFilter filter)
        {
            using (var db = new DatabaseEntities())
                return db.Suppliers.OrderBy(o => o.ID).ToArray();
        }
    }

    public class DbVat : IDbVat
    {
        public VatModel[] GetVats(VatFilter filter)
        {
            using (var db = new DatabaseEntities())
                return db.VAT.OrderBy(o => o.ID).ToArray();
        }
    }

    public class DbCashBarrier : IDbCashBarrier
    {
        public CashBarrierModel[] GetCashBarrierModels(CashBarrierFilter filter)
        {
            using (var db = new DatabaseEntities())
                return db.CashBarriers.OrderBy(o => o.ID).ToArray();
        }
    }
}
