/*
 * Holds the fixed texts that reports print in headers and filter blocks, and the report tests
 * match them word for word.
 */
namespace NerpLabels._Labels
{
    /// <summary>
    /// Texts printed in the reports.
    /// </summary>
    public static class Labels
    {
        /// <summary>
        /// Filter, FromDate and ToDate make up the printed date line, such as a filter label
        /// followed by the two labelled dates.
        /// </summary>
        public const string Filter = "Filtro";
        public const string FromDate = "Dal";
        public const string ToDate = "Al";
        public const string Warehouses = "Magazzini";
        public const string Department = "Reparto";
        public const string Statistic = "Statistica";
        public const string DepartmentExtended = "Reparto esteso";
        public const string Suppliers = "Fornitori";
        public const string SuppliersExtended = "Fornitori esteso";
        public const string Vat = "IVA";
        public const string ItemCode = "Codice articolo";
        public const string Item = "Articolo";
        public const string CashBarrier = "Cassa";
    }
}
