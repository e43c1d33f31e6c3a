using Common.Enum;

namespace Common.Model.Filter
{
    // The flags of the constructors below are passed by the server's calls; no job reads them.

    /// <summary>
    /// Documents of one type, and of one code when DocumentCode is set.
    /// </summary>
    public class DocumentsFilter
    {
        public DocumentsFilter(bool withDeleted, DocumentType documentType, bool onlyLastVersion, bool withRows)
        {
            DocumentType = documentType;
        }

        public DocumentType DocumentType { get; }

        public string DocumentCode { get; set; }
    }

    public class WarehouseFilter
    {
        public WarehouseFilter(bool onlyActive, bool withDeleted)
        {
        }

        /// <summary>
        /// Every warehouse
        /// </summary>
        public bool All { get; set; }
    }

    public class DepartmentFilter
    {
        public bool All { get; set; }
    }

    public class SuppliersFilter
    {
        public bool All { get; set; }
    }

    public class VatFilter
    {
        public bool All { get; set; }
    }

    public class CashBarrierFilter
    {
        public CashBarrierFilter(bool onlyActive, bool withDeleted)
        {
        }

        public bool All { get; set; }
    }

    /// <summary>
    /// What a statistic is restricted to; a null list restricts nothing.
    /// </summary>
    public class StatisticsFilter
    {
        public int[] Warehouses { get; set; }
        public int[] Departments { get; set; }
        public string Supplier { get; set; }
        public int? SupplierId { get; set; }
        public int[] Vats { get; set; }
        /// <summary>
        /// Item codes
        /// </summary>
        public string[] Items { get; set; }
        public int[] Cashes { get; set; }
    }
}
