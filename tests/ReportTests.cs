/*
 * Seeds documents, stores report jobs with an export type and a JSON filter in SerializedDetail,
 * runs one pass, and reads back the PDF text or the received mail. Folder jobs must leave exactly
 * one PDF in their own out folder, named after the job. Mail jobs send that PDF to every recipient
 * and leave no temporary file behind. The tests pin the printed sums, the filter names, the date
 * ranges derived from TemporaryGrouping and Offset, and the cases that end KO.
 */
using System;
using System.IO;
using System.Linq;
using Common.Enum;
using DbManager;
using netDumbster.smtp;
using Xunit;

namespace Server.Tests
{
    public class ReportTests : ServerTest
    {
        /// <summary>
        /// Each job writes into its own out folder under Folder. A null kind leaves
        /// ExportReportType null, which one test expects to fail.
        /// </summary>
        private ScheduledExecution report(int id, ExportReportType? kind, string detail, int? offset = null)
        {
            var job = NewJob(id, ExecutionType.ReportToFolder, Path.Combine(Folder, "out" + id));
            job.ExportReportType = (int?)kind;
            job.SerializedDetail = detail;
            job.Offset = offset;
            return job;
        }

        /// <summary>
        /// The text of the one PDF that job id left in its folder
        /// </summary>
        private string reportText(int id)
        {
            var file = Assert.Single(Directory.GetFiles(Path.Combine(Folder, "out" + id)));
            // The name is the job's name followed by six two-digit fields, in groups of three
            // split by a double underscore.
            Assert.Matches($@"/Job{id}_\d\d_\d\d_\d\d__\d\d_\d\d_\d\d\.pdf$", file);
            Assert.Equal("OK", Job(id).ExecutionResult);
            return PdfText(file);
        }

        /// <summary>
        /// A CUSTOM range with no offset is today to today. The statistics reports separate the two
        /// dates with " - ", unlike the advanced statistic header.
        /// </summary>
        private string today => $"Dal: {Now:d} - Al: {Now:d}";

        [Fact]
        public void ReportToFolder_EachStatistic_PrintsItsSumsAndFilter()
        {
            SeedDocuments();
            // Job 1 keeps warehouses 1 and 2 and department 1, so only Alimentari remains, and the
            // chosen warehouses and department print by name.
            Insert(report(1, ExportReportType.Department, "{\"TemporaryGrouping\":\"CUSTOM\",\"WarehouseIDs\":[1,2],\"GroupingIDs\":[1]}"),
                report(2, ExportReportType.DepartmentExtended, "{\"TemporaryGrouping\":\"CUSTOM\"}"),
                report(3, ExportReportType.SupplierExtended, "{\"TemporaryGrouping\":\"CUSTOM\",\"SupplierID\":[2]}"),
                report(4, ExportReportType.Vat, "{\"TemporaryGrouping\":\"CUSTOM\",\"GroupingIDs\":[2]}"),
                report(5, ExportReportType.Item, "{\"TemporaryGrouping\":\"CUSTOM\",\"ItemsCode\":\"PASTA500\"}"),
                report(6, ExportReportType.CashBarrier, "{\"TemporaryGrouping\":\"CUSTOM\",\"WarehouseIDs\":[2],\"GroupingIDs\":[2]}"));

            RunPass();

            var text = reportText(1);
            Assert.Contains($"StatisticsDepartmentReport Header: Statistica Reparto Filter: Filtro: {today} Magazzini: Centrale,Negozio Reparto: Alimentari", text);
            Assert.EndsWith("Department | Quantity | Total Alimentari | 3.000 | 3.30", text);
            // With no filter both departments appear, each with its VAT code: 3 taxable plus 0.30
            // tax gives 3.30, and 3 plus 0.66 gives 3.66.
            Assert.EndsWith("Alimentari | V10 | 3.000 | 3 | 0.30 | 3.30 Bevande | V22 | 6.000 | 3 | 0.66 | 3.66", reportText(2));
            text = reportText(3);
            // Supplier 2 prints by name, and only its item remains.
            Assert.Contains($"Filtro: {today} Fornitori: Fonti Srl", text);
            Assert.EndsWith("Total ACQUA1L | Acqua naturale | 6.000 | 3.66", text);
            text = reportText(4);
            Assert.Contains($"Filtro: {today} IVA: V22", text);
            Assert.EndsWith("Total V22 | 3 | 0.66 | 3.66", text);
            text = reportText(5);
            Assert.Contains($"Filtro: {today} Codice articolo: PASTA500", text);
            Assert.EndsWith("Total PASTA500 | Spaghetti 500g | 3.000 | 3.30", text);
            text = reportText(6);
            // Warehouse 2 with cash barrier 2 leaves one document worth 1.10.
            Assert.Contains($"Filtro: {today} Magazzini: Negozio Cassa: Cassa 2", text);
            Assert.EndsWith("Total Cassa 2 | 1 | 1.10", text);
        }

        [Fact]
        public void ReportToMail_SendsThePdfToEveryAddress_AndDeletesIt()
        {
            SeedDocuments();
            using var smtp = SimpleSmtpServer.Start();
            // The mail goes to the local test SMTP server on its port.
            Settings.SmtpPort = smtp.Configuration.Port;
            var job = report(1, ExportReportType.Department, "{\"TemporaryGrouping\":\"CUSTOM\"}");
            job.ExecutionType = (int)ExecutionType.ReportToMail;
            job.MailObject = "Vendite di oggi";
            // The addresses are separated by "; " and must arrive as two distinct recipients.
            job.MailTo = "a@example.com; b@example.com";
            job.MailCC = "c@example.com";
            Insert(job);
            // The count is taken before the pass because mail reports are rendered into the
            // temporary folder, and the PDF must be deleted afterwards.
            var temporary = Directory.GetFiles(Path.GetTempPath(), "StatisticsDepartmentReport_*").Length;

            RunPass();

            Assert.Equal("OK", Job(1).ExecutionResult);
            var mail = Assert.Single(smtp.ReceivedEmail);
            Assert.Equal("Vendite di oggi", mail.Subject);
            Assert.Equal(new[] { "a@example.com", "b@example.com" }, mail.ToAddresses.Select(a => a.Address).Order());
            Assert.Contains("c@example.com", mail.Headers["Cc"]);
            Assert.Contains("Report in allegato per 'Job1'.", mail.MessageParts[0].BodyData);
            // The base64 lines run from the line after Content-Disposition up to the next MIME
            // boundary starting with "--". FromBase64String ignores the line breaks.
            var base64 = mail.Data.Substring(mail.Data.IndexOf("Content-Disposition: attachment")).Split('\n').Skip(1).TakeWhile(l => !l.StartsWith("--"));
            var attachment = Path.Combine(Folder, "attachment.pdf");
            File.WriteAllBytes(attachment, Convert.FromBase64String(string.Concat(base64).Trim()));
            Assert.EndsWith("Alimentari | 3.000 | 3.30 Bevande | 6.000 | 3.66", PdfText(attachment));
            Assert.Equal(temporary, Directory.GetFiles(Path.GetTempPath(), "StatisticsDepartmentReport_*").Length);
        }

        [Fact]
        public void DateRange_FollowsTemporaryGroupingAndOffset()
        {
            SeedDocuments();
            var day = Now.Date;
            // Each case pairs a grouping and an offset with the From and To the report must print.
            // For example, NONE with -3 covers the three days before today, and CUSTOM with -1
            // covers yesterday alone.
            var cases = new (string grouping, int? offset, DateTime from, DateTime to)[]
            {
                ("YEAR", -1, day.AddYears(-2), day.AddYears(-1)),
                ("MONTH", null, day.AddMonths(-1), day),
                ("WEEK", 2, day.AddDays(-4), day.AddDays(2)),
                ("CUSTOM", -1, day.AddDays(-1), day.AddDays(-1)),
                ("NONE", -3, day.AddDays(-3), day.AddDays(-1)),
                ("NONE", null, day, day),
            };
            Insert(cases.Select((c, i) => report(i + 1, ExportReportType.Department, $"{{\"TemporaryGrouping\":\"{c.grouping}\"}}", c.offset)).ToArray());

            RunPass();

            for (var i = 0; i < cases.Length; i++)
            {
                var text = reportText(i + 1);
                Assert.Contains($"Filtro: Dal: {cases[i].from:d} - Al: {cases[i].to:d}", text);
                // Today's documents count only where the range reaches today.
                Assert.Equal(cases[i].to == day || cases[i].grouping == "WEEK", text.Contains("Alimentari | 3.000 | 3.30"));
            }
        }

        [Fact]
        public void ReportsWithNothingToRender_AreKO()
        {
            SeedDocuments();
            // The first two jobs have type None or no type. The Advanced job, shifted ten days
            // back, finds no documents. All three must end KO and write no file.
            Insert(report(1, ExportReportType.None, "{}"), report(2, null, "{}"),
                report(3, ExportReportType.Advanced, "{\"TemporaryGrouping\":\"CUSTOM\",\"Type\":\"Sell\",\"Grouping\":\"Department\"}", -10));

            RunPass();

            foreach (var id in new[] { 1, 2, 3 })
            {
                Assert.Equal("KO", Job(id).ExecutionResult);
                Assert.Empty(Directory.GetFiles(Path.Combine(Folder, "out" + id)));
            }
        }

        [Fact]
        public void Advanced_SellBuyAndMovement_GroupAndTotal()
        {
            SeedDocuments();
            Insert(report(1, ExportReportType.Advanced, "{\"TemporaryGrouping\":\"CUSTOM\",\"Type\":\"Sell\",\"Grouping\":\"Department\"}"),
                report(2, ExportReportType.Advanced, "{\"TemporaryGrouping\":\"CUSTOM\",\"Type\":\"Buy\",\"Grouping\":\"Suppliers\"}"),
                report(3, ExportReportType.Advanced, "{\"TemporaryGrouping\":\"CUSTOM\",\"Type\":\"Movement\",\"Grouping\":\"Item\",\"WarehouseIDs\":[1]}"),
                report(4, ExportReportType.Advanced, "{\"TemporaryGrouping\":\"CUSTOM\",\"Type\":\"Sell\",\"Grouping\":\"Warehouses\",\"GroupingIDs\":[2],\"PriceGroupID\":1}"));

            RunPass();

            var range = $"Dal: {Now:d} Al: {Now:d}";
            var text = reportText(1);
            Assert.StartsWith($"AdvanceStatisticSell Header: Statistica Sell - Department - {range}", text);
            // The shares are 3.30 and 3.66 of 6.96, which round to 47.41 and 52.59.
            Assert.EndsWith("Alimentari | 3.000 | 3.30 | 47.41 Bevande | 6.000 | 3.66 | 52.59", text);
            // A single supplier carries the whole purchase total, so its share is 100.
            Assert.EndsWith("Barilla SpA | 100.000 | 55.00 | 100", reportText(2));
            text = reportText(3);
            Assert.Contains($"Statistica Movement - Item - {range} | Centrale |", text);
            // In warehouse 1, PASTA500 has 100 in and 2 out for 98, and ACQUA1L has 0 in and 6 out
            // for -6. Their shares are 57.20 and 3.66 of 60.86. The movement row prints its own
            // quantities before the inherited columns.
            Assert.EndsWith("100.000 | 2.000 | PASTA500 | 98.000 | 57.20 | 93.99 0 | 6.000 | ACQUA1L | -6.000 | 3.66 | 6.01", text);
            text = reportText(4);
            // Price group 1 prints by name. Keeping warehouse 2 alone leaves one sale of 1.10,
            // which is 100 percent.
            Assert.Contains("| Listino base | Negozio", text);
            Assert.EndsWith("Negozio | 1.000 | 1.10 | 100", text);
        }
    }
}
