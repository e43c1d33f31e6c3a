/*
 * Plain data shapes that the database classes return: one per lookup table carrying its ID and
 * display text, a document header, and the document rows that GetDocument attaches to that header.
 */
namespace Common.Model
{
    public class WarehouseModel
    {
        public int ID { get; set; }
        public string Warehouse { get; set; }
    }

    public class DepartmentModel
    {
        public int ID { get; set; }
        public string Department { get; set; }
    }

    public class SupplierModel
    {
        public int ID { get; set; }
        public string Society { get; set; }
    }

    public class VatModel
    {
        public int ID { get; set; }
        public string VatCode { get; set; }
    }

    public class CashBarrierModel
    {
        public int ID { get; set; }
        public string CashName { get; set; }
    }

    /// <summary>
    /// A document's header; Rows is filled only by IDbDocuments.GetDocument.
    /// </summary>
    public class DocumentModel
    {
        public int ID { get; set; }
        public string DocumentCode { get; set; }
        /// <summary>
        /// Holds the number of a DocumentType value; GetDocuments and GetLines compare this column
        /// against the enum cast to int.
        /// </summary>
        public int DocumentType { get; set; }
        public int Version { get; set; }
        /// <summary>
        /// Ticks
        /// </summary>
        public long Date { get; set; }
        /// <summary>
        /// These ids are nullable, and the statistics treat a null id as its own group whose name
        /// is an empty string.
        /// </summary>
        public int? WarehouseID { get; set; }
        public int? CashBarrierID { get; set; }
        public int? CustomerID { get; set; }
        public int? SupplierID { get; set; }
        public int? PriceGroupID { get; set; }
        public DocumentRowModel[] Rows { get; set; }
    }

    public class DocumentRowModel
    {
        public string ItemCode { get; set; }
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        /// <summary>
        /// Unit price with VAT
        /// </summary>
        public decimal Price { get; set; }
    }
}
