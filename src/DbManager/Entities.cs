using Common.Model;

namespace DbManager
{
    // One class per table, named as the table; its public properties are the columns.

    public class Events
    {
        public int ID { get; set; }
        /// <summary>
        /// Ticks
        /// </summary>
        public long Timestamp { get; set; }
    }

    public class ScheduledExecution
    {
        public int ID { get; set; }
        public string Name { get; set; }
        public bool Active { get; set; }
        public int ExecutionType { get; set; }
        public int RepeatType { get; set; }
        public int? SpecificDay { get; set; }
        public int? SpecificWeekDay { get; set; }
        /// <summary>
        /// Ticks of the time of day
        /// </summary>
        public long? ExecutionTime { get; set; }
        /// <summary>
        /// Ticks
        /// </summary>
        public long? LastExecution { get; set; }
        public string ExecutionResult { get; set; }
        /// <summary>
        /// The batch or SQL file, or the target folder of a report
        /// </summary>
        public string BatchFilePath { get; set; }
        public string MailObject { get; set; }
        public string MailTo { get; set; }
        public string MailCC { get; set; }
        public int? ExportReportType { get; set; }
        public int? Offset { get; set; }
        /// <summary>
        /// The AdvancedStatisticsFilter of a report, as JSON
        /// </summary>
        public string SerializedDetail { get; set; }
    }

    public class Warehouses : WarehouseModel
    {
    }

    public class PriceGroups
    {
        public int ID { get; set; }
        public string PriceGroup { get; set; }
    }

    public class Departments : DepartmentModel
    {
    }

    public class ItemsCategories
    {
        public int ID { get; set; }
        public string Category { get; set; }
    }

    public class VAT : VatModel
    {
        /// <summary>
        /// Percentage, e.g. 22
        /// </summary>
        public decimal Rate { get; set; }
    }

    public class Customers
    {
        public int ID { get; set; }
        public string Customer { get; set; }
    }

    public class Suppliers : SupplierModel
    {
    }

    public class CashBarriers : CashBarrierModel
    {
    }

    public class Items
    {
        public int ID { get; set; }
        public string ItemCode { get; set; }
        public string Description { get; set; }
        public int? DepartmentID { get; set; }
        public int? CategoryID { get; set; }
        public int? VatID { get; set; }
        public int? SupplierID { get; set; }
    }

    public class Documents : DocumentModel
    {
    }

    public class DocumentRows
    {
        public int ID { get; set; }
        public int DocumentID { get; set; }
        public int ItemID { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
    }
}
