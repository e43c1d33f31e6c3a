using System;
using Common.GlobalProperties;
using LinqToDB;
using LinqToDB.Data;

namespace DbManager
{
    /// <summary>
    /// Connection to the server's PostgreSQL database, with one table property per table.
    /// </summary>
    public class DatabaseEntities : DataConnection
    {
        /// <param name="lazyLoading">kept for the callers; nothing is loaded lazily</param>
        /// <param name="timeOutSeconds">timeout of each command</param>
        public DatabaseEntities(bool lazyLoading = false, int timeOutSeconds = 30)
            : base(new DataOptions().UsePostgreSQL(GlobalServerProperty.Instance().ConnectionString))
        {
            CommandTimeout = timeOutSeconds;
        }

        public ITable<Events> Events => this.GetTable<Events>();
        public ITable<ScheduledExecution> ScheduledExecution => this.GetTable<ScheduledExecution>();
        public ITable<Warehouses> Warehouses => this.GetTable<Warehouses>();
        public ITable<PriceGroups> PriceGroups => this.GetTable<PriceGroups>();
        public ITable<Departments> Departments => this.GetTable<Departments>();
        public ITable<ItemsCategories> ItemsCategories => this.GetTable<ItemsCategories>();
        public ITable<VAT> VAT => this.GetTable<VAT>();
        public ITable<Customers> Customers => this.GetTable<Customers>();
        public ITable<Suppliers> Suppliers => this.GetTable<Suppliers>();
        public ITable<CashBarriers> CashBarriers => this.GetTable<CashBarriers>();
        public ITable<Items> Items => this.GetTable<Items>();
        public ITable<Documents> Documents => this.GetTable<Documents>();
        public ITable<DocumentRows> DocumentRows => this.GetTable<DocumentRows>();

        /// <summary>
        /// Raw SQL access, as Database.ExecuteNonQuery(sql)
        /// </summary>
        public DatabaseEntities Database => this;

        /// <summary>
        /// Hands the whole text to the server as one command
        /// </summary>
        public int ExecuteNonQuery(string sql)
        {
            return this.Execute(sql);
        }

        /// <summary>
        /// Rebuilds every index of the schema; runs outside a transaction
        /// </summary>
        public void RiorganizeRebuildIndex()
        {
            this.Execute("REINDEX SCHEMA public");
        }
    }
}
