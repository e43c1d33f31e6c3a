/*
 * Reads documents and turns their rows into statistics. GetDocuments and GetDocument return
 * headers, and GetDocument also joins rows with items when asked. SendSell writes a filled
 * document to a text file under the data folder. GetLines is the shared query: it joins rows,
 * documents and items for a date range, document types and warehouses, then materialises them as
 * DocumentLine objects. GetStatistics and DbAdvancedStatistics filter and group those lines in
 * memory. The helpers taxableOf and name turn VAT rates and ids into figures and names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Common.Enum;
using Common.Helper;
using Common.Model;
using Common.Model.Filter;
using Common.Model.Statistics;
using DbManager.Interfaces;
using LinqToDB;

namespace DbManager.DbOperatons
{
    /// <summary>
    /// A document row with its document and item, as the statistics read it.
    /// </summary>
    public class DocumentLine
    {
        public Documents Document { get; set; }
        public DocumentRows Row { get; set; }
        public Items Item { get; set; }

        /// <summary>
        /// Each line's amount is rounded to cents before any sum, using the default
        /// midpoint-to-even rounding: quantity 3 at price 1.255 gives 3.765, which becomes 3.76.
        /// </summary>
        public decimal Amount => Math.Round(Row.Quantity * Row.Price, 2);
    }

    public class DbDocuments : IDbDocuments
    {
        public DocumentModel[] GetDocuments(DocumentsFilter filter)
        {
            using (var db = new DatabaseEntities())
            {
                var documentType = (int)filter.DocumentType;
                var query = db.Documents.Where(w => w.DocumentType == documentType);
                // A null DocumentCode leaves every code of the type; any other value, including an
                // empty string, must match exactly.
                if (filter.DocumentCode != null)
                    query = query.Where(w => w.DocumentCode == filter.DocumentCode);

                // Ordering by Version first lists every version of a code in sequence, and ID
                // breaks ties.
                return query.OrderBy(o => o.Version).ThenBy(o => o.ID).ToArray();
            }
        }

        public DocumentModel GetDocument(int id, bool withRows)
        {
            using (var db = new DatabaseEntities())
            {
                // First fails when no document has this id, so callers need an existing id.
                var document = db.Documents.First(w => w.ID == id);
                if (withRows)
                {
                    // The inner join with Items leaves out any row whose item is missing. Rows
                    // come back in row ID order; without withRows, Rows stays unset.
                    document.Rows = (from r in db.DocumentRows
                                     join i in db.Items on r.ItemID equals i.ID
                                     where r.DocumentID == id
                                     orderby r.ID
                                     select new DocumentRowModel { ItemCode = i.ItemCode, Description = i.Description, Quantity = r.Quantity, Price = r.Price }).ToArray();
                }
                return document;
            }
        }

        /// <summary>
        /// Writes Sell/DOCUMENTCODE.txt: a header line (code, version, date, customer) and a line per row
        /// (item code, description, quantity, price), fields split by '|'
        /// </summary>
        public void SendSell(DocumentModel document, bool send)
        {
            // CreateDirectory does nothing when Sell already exists, so the file can always be
            // written.
            var folder = Path.Combine(FolderHelper.Current.Path, "Sell");
            Directory.CreateDirectory(folder);

            // Invariant formatting keeps '.' as the decimal mark whatever the machine culture;
            // Date is read as ticks, and a null CustomerID prints as an empty field.
            var lines = new List<string> { FormattableString.Invariant($"{document.DocumentCode}|{document.Version}|{new DateTime(document.Date):yyyy-MM-dd HH:mm:ss}|{document.CustomerID}") };
            // Rows must already be filled, as GetDocument with withRows does, because Select needs
            // a non-null array.
            lines.AddRange(document.Rows.Select(r => FormattableString.Invariant($"{r.ItemCode}|{r.Description}|{r.Quantity}|{r.Price}")));
            // A file of the same document code is overwritten, so a later version replaces an
            // earlier one.
            File.WriteAllLines(Path.Combine(folder, document.DocumentCode + ".txt"), lines);
        }

        /// <summary>
        /// Rows of the documents of the given types dated from..to, in the warehouses given (null: all)
        /// </summary>
        internal static DocumentLine[] GetLines(DatabaseEntities db, DateTime from, DateTime to, DocumentType[] documentTypes, int[] warehouses)
        {
            // The enum values become ints up front, because the Documents column stores the
            // number.
            var types = documentTypes.Select(s => (int)s).ToArray();
            // Both bounds are inclusive and compared as ticks, so a document dated exactly at 'to'
            // is included.
            var fromTicks = from.Ticks;
            var toTicks = to.Ticks;
            var query = from r in db.DocumentRows
                        join d in db.Documents on r.DocumentID equals d.ID
                        join i in db.Items on r.ItemID equals i.ID
                        where d.Date >= fromTicks && d.Date <= toTicks && types.Contains(d.DocumentType)
                        select new DocumentLine { Document = d, Row = r, Item = i };
            // Only a non-null array restricts warehouses.
            if (warehouses != null)
                query = query.Where(w => warehouses.Contains(w.Document.WarehouseID.Value));

            // The query runs here, so every filter the callers apply afterwards works on objects
            // in memory.
            return query.ToArray();
        }

        /// <summary>
        /// Only sale documents are read. The filters apply in sequence, and a null list skips its
        /// filter. A null department, VAT or cash id is compared as 0, so it matches only when 0 is
        /// in the list. Every case returns boxed rows of the type named after the StatisticType.
        /// </summary>
        public object[] GetStatistics(StatisticType type, DateTime from, DateTime to, StatisticsFilter filter)
        {
            using (var db = new DatabaseEntities())
            {
                // Warehouses filter on the document, the other ids on what they name.
                var lines = GetLines(db, from, to, new[] { DocumentType.Sale }, filter.Warehouses)
                    .Where(w => filter.Departments == null || filter.Departments.Contains(w.Item.DepartmentID ?? 0))
                    .Where(w => filter.SupplierId == null || w.Item.SupplierID == filter.SupplierId)
                    .Where(w => filter.Vats == null || filter.Vats.Contains(w.Item.VatID ?? 0))
                    .Where(w => filter.Items == null || filter.Items.Contains(w.Item.ItemCode))
                    .Where(w => filter.Cashes == null || filter.Cashes.Contains(w.Document.CashBarrierID ?? 0))
                    .ToArray();

                var departments = db.Departments.ToDictionary(k => k.ID, v => v.Department);
                var vats = db.VAT.ToDictionary(k => k.ID);

                switch (type)
                {
                    case StatisticType.Departments:
                        // Groups are sorted by department id, and the null group comes first.
                        return lines.GroupBy(g => g.Item.DepartmentID).OrderBy(o => o.Key)
                            .Select(g => new StatisticsDepartments { Department = name(departments, g.Key), Quantity = g.Sum(s => s.Row.Quantity), Total = g.Sum(s => s.Amount) }).ToArray<object>();
                    case StatisticType.DepartmentsExtended:
                        return lines.GroupBy(g => new { g.Item.DepartmentID, g.Item.VatID }).OrderBy(o => o.Key.DepartmentID).ThenBy(o => o.Key.VatID)
                            .Select(g =>
                            {
                                var total = g.Sum(s => s.Amount);
                                // Both the taxable part and the VAT are derived from the group's
                                // total with VAT, so Taxable plus Tax always equals Total.
                                var taxable = taxableOf(vats, g.Key.VatID, total);
                                return new StatisticsDepartmentsExtended { Department = name(departments, g.Key.DepartmentID), VatCode = g.Key.VatID.HasValue ? vats[g.Key.VatID.Value].VatCode : "", Quantity = g.Sum(s => s.Row.Quantity), Taxable = taxable, Tax = total - taxable, Total = total };
                            }).ToArray<object>();
                    case StatisticType.Vats:
                        return lines.GroupBy(g => g.Item.VatID).OrderBy(o => o.Key)
                            .Select(g =>
                            {
                                var total = g.Sum(s => s.Amount);
                                var taxable = taxableOf(vats, g.Key, total);
                                return new StatisticsVat { VatCode = g.Key.HasValue ? vats[g.Key.Value].VatCode : "", Taxable = taxable, Tax = total - taxable, Total = total };
                            }).ToArray<object>();
                    case StatisticType.SuppliersExtended:
                    case StatisticType.Items:
                        return lines.GroupBy(g => g.Item.ID).OrderBy(o => o.Key)
                            .Select(g =>
                            {
                                // SuppliersExtended and Items share one grouping by item; only the
                                // row type differs, and the supplier restriction comes from
                                // SupplierId above.
                                var stat = type == StatisticType.Items ? new StatisticsItems() : new StatisticsSuppliersExtended();
                                stat.ItemCode = g.First().Item.ItemCode;
                                stat.Description = g.First().Item.Description;
                                stat.Quantity = g.Sum(s => s.Row.Quantity);
                                stat.Total = g.Sum(s => s.Amount);
                                return stat;
                            }).ToArray<object>();
                    case StatisticType.CashBarrier:
                        var cashes = db.CashBarriers.ToDictionary(k => k.ID, v => v.CashName);
                        // A document has many rows, so counting distinct document ids gives the
                        // number of receipts per cash.
                        return lines.GroupBy(g => g.Document.CashBarrierID).OrderBy(o => o.Key)
                            .Select(g => new StatisticsCash { CashName = name(cashes, g.Key), Documents = g.Select(s => s.Document.ID).Distinct().Count(), Total = g.Sum(s => s.Amount) }).ToArray<object>();
                    default:
                        throw new NotSupportedException($"StatisticType '{type}' not supported.");
                }
            }
        }

        /// <summary>
        /// The amount without VAT of a total with VAT
        /// </summary>
        private static decimal taxableOf(Dictionary<int, VAT> vats, int? vatId, decimal total)
        {
            // The rate is read as a percentage: a total of 122.00 at rate 22 gives 122.00 × 100 /
            // 122 = 100.00 taxable and 22.00 tax. Lines with no VAT id count as fully taxable.
            return vatId.HasValue ? Math.Round(total * 100 / (100 + vats[vatId.Value].Rate), 2) : total;
        }

        internal static string name(Dictionary<int, string> names, int? id)
        {
            // A null id, or one that is not in the table, yields an empty string instead of
            // throwing.
            return id.HasValue && names.TryGetValue(id.Value, out var value) ? value : "";
        }
    }
}
