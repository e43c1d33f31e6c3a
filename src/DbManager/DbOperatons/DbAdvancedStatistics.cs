/*
 * Builds the advanced statistics: it loads the dated document rows for the chosen type through
 * DbDocuments.GetLines, filters them by price group in memory, and groups them by one key. For
 * each group it sums incoming (purchase) and outgoing (sale) quantities and the rounded amounts,
 * and it resolves the group's name from a lookup table that is loaded in full. The grouping switch
 * and the model switch are independent: the first picks the key and the name table, the second
 * picks the result shape.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Common.Enum;
using DbManager.Interfaces;
using StandardHelper.Enum;
using StandardHelper.Models.Filter;
using StandardHelper.Models.Statistics;

namespace DbManager.DbOperatons
{
    public class DbAdvancedStatistics : IDbAdvancedStatistics
    {
        /// <summary>
        /// Sell reads sale documents, Buy purchase documents, Movement both: purchases in, sales out.
        /// Warehouses and price group filter on the document.
        /// </summary>
        public AdvancedStatisticsModel[] GetAdvancedStatistics(AdvancedStatisticsFilter filter)
        {
            using (var db = new DatabaseEntities())
            {
                // Sell and Buy read one document type each; any other type reads both, which is
                // what lets Movement compare purchases with sales.
                var documentTypes = filter.Type == AdvancedStatisticsType.Sell ? new[] { DocumentType.Sale }
                    : filter.Type == AdvancedStatisticsType.Buy ? new[] { DocumentType.Purchase }
                    : new[] { DocumentType.Sale, DocumentType.Purchase };
                // A null or empty WarehouseIDs means every warehouse. GetLines returns an array,
                // so this price-group Where and all the grouping below run in memory, not in SQL.
                var lines = DbDocuments.GetLines(db, filter.From, filter.To, documentTypes, filter.WarehouseIDs?.Length > 0 ? filter.WarehouseIDs : null)
                    .Where(w => filter.PriceGroupID == null || w.Document.PriceGroupID == filter.PriceGroupID);

                // Both the key and its name table are set by the same case, so a new grouping has
                // to supply the pair together, or the names will not match the ids.
                Func<DocumentLine, int?> key;
                Dictionary<int, string> names;
                switch (filter.Grouping)
                {
                    case AdvancedStatisticsGrouping.Department:
                        key = l => l.Item.DepartmentID;
                        names = db.Departments.ToDictionary(k => k.ID, v => v.Department);
                        break;
                    case AdvancedStatisticsGrouping.Categories:
                        key = l => l.Item.CategoryID;
                        names = db.ItemsCategories.ToDictionary(k => k.ID, v => v.Category);
                        break;
                    case AdvancedStatisticsGrouping.Vat:
                        key = l => l.Item.VatID;
                        names = db.VAT.ToDictionary(k => k.ID, v => v.VatCode);
                        break;
                    case AdvancedStatisticsGrouping.Customers:
                        key = l => l.Document.CustomerID;
                        names = db.Customers.ToDictionary(k => k.ID, v => v.Customer);
                        break;
                    case AdvancedStatisticsGrouping.Suppliers:
                        key = l => l.Document.SupplierID;
                        names = db.Suppliers.ToDictionary(k => k.ID, v => v.Society);
                        break;
                    case AdvancedStatisticsGrouping.Warehouses:
                        key = l => l.Document.WarehouseID;
                        names = db.Warehouses.ToDictionary(k => k.ID, v => v.Warehouse);
                        break;
                    case AdvancedStatisticsGrouping.Item:
                        key = l => l.Item.ID;
                        names = db.Items.ToDictionary(k => k.ID, v => v.ItemCode);
                        break;
                    default:
                        throw new NotSupportedException($"Grouping '{filter.Grouping}' not supported.");
                }

                // Lines whose key is null form a single group. When GroupingIDs is given, that
                // null group is dropped along with every id that is not listed, and an empty list
                // keeps every group.
                return lines.GroupBy(key)
                    .Where(g => !(filter.GroupingIDs?.Length > 0) || g.Key.HasValue && filter.GroupingIDs.Contains(g.Key.Value))
                    .Select(g =>
                    {
                        // Purchase rows count as quantity in. Every other row in the group is a
                        // sale, so the remainder is the quantity out.
                        var quantityIn = g.Where(w => w.Document.DocumentType == (int)DocumentType.Purchase).Sum(s => s.Row.Quantity);
                        var quantityOut = g.Sum(s => s.Row.Quantity) - quantityIn;
                        AdvancedStatisticsModel model;
                        switch (filter.Type)
                        {
                            case AdvancedStatisticsType.Sell:
                                model = new AdvancedStatisticsSellModel { Quantity = quantityOut };
                                break;
                            case AdvancedStatisticsType.Buy:
                                model = new AdvancedStatisticsBuyModel { Quantity = quantityIn };
                                break;
                            default:
                                // Net movement is in minus out; for example, 10 bought and 4 sold
                                // gives Quantity 6.
                                model = new AdvancedStatisticsMovementModel { QuantityIn = quantityIn, QuantityOut = quantityOut, Quantity = quantityIn - quantityOut };
                                break;
                        }
                        // A null key, or an id missing from the name table, gets an empty name;
                        // the total adds each line's amount, already rounded to cents.
                        model.TidyBase = DbDocuments.name(names, g.Key);
                        model.TotalGrouped = g.Sum(s => s.Amount);
                        return model;
                    }).ToArray();
            }
        }
    }
}
