/*
 * Gives the xUnit server tests a common fixture. The constructor points the shared
 * GlobalServerProperty instance at a local PostgreSQL test database and a temporary data folder,
 * creates that database if it is missing, and rebuilds its public schema from Schema.sql. A test
 * seeds rows through Insert or SeedDocuments and writes command files into CommandsFolder. It then
 * calls RunPass, which runs a ScheduledExecutionManager until every .cnerp file is gone, and
 * checks the outcome through Job or PdfText. Dispose deletes the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Common.Enum;
using Common.GlobalProperties;
using DbManager;
using LinqToDB;
using Npgsql;
using Server.SF_ScheduledExecutionManager;
using UglyToad.PdfPig;
using Xunit;

// The tests share the settings and the database: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Server.Tests
{
    /// <summary>
    /// Each test gets a database made fresh from Schema.sql and an empty data folder, with the
    /// maintenance window away from now; RunPass starts a real ScheduledExecutionManager for one pass.
    /// </summary>
    public abstract class ServerTest : IDisposable
    {
        /// <summary>
        /// Instance() hands back one shared object, so each test's constructor overwrites the
        /// values the previous test left in it.
        /// </summary>
        protected readonly GlobalServerProperty Settings = GlobalServerProperty.Instance();
        /// <summary>
        /// Each test gets a new, uniquely named directory under the system temp path, and Dispose
        /// removes it with everything inside.
        /// </summary>
        protected readonly string Folder = Directory.CreateTempSubdirectory("server-test").FullName;
        /// <summary>
        /// Captured once per test, so the maintenance window and the seeded document dates all
        /// derive from the same instant.
        /// </summary>
        protected readonly DateTime Now = DateTime.Now;

        protected ServerTest()
        {
            var connection = new NpgsqlConnectionStringBuilder("Host=127.0.0.1;Port=5432;Database=server_test;Username=postgres;Password=postgres");
            Settings.ConnectionString = connection.ConnectionString;
            Settings.DataFolder = Path.Combine(Folder, "Data");
            // The window opens two hours ahead and lasts 30 minutes, so a pass never falls inside
            // it; for example, a test started at 14:00 gets 16:00 to 16:30.
            Settings.StartTimeMaintenance = Now.TimeOfDay.Add(TimeSpan.FromHours(2));
            Settings.StopTimeMaintenance = Settings.StartTimeMaintenance.Add(TimeSpan.FromMinutes(30));

            // The target name is kept, and the builder is switched to the postgres database,
            // because CREATE DATABASE has to run from a database that already exists.
            var database = connection.Database;
            connection.Database = "postgres";
            using (var admin = new NpgsqlConnection(connection.ConnectionString))
            {
                admin.Open();
                // ExecuteScalar returns null when pg_database has no row with this name. The
                // CREATE statement quotes the name as an identifier, because identifiers cannot be
                // passed as parameters.
                if (new NpgsqlCommand("SELECT 1 FROM pg_database WHERE datname = @name", admin) { Parameters = { new NpgsqlParameter("name", database) } }.ExecuteScalar() == null)
                    new NpgsqlCommand($"CREATE DATABASE \"{database}\"", admin).ExecuteNonQuery();
            }

            // DROP SCHEMA ... CASCADE removes every table and row an earlier test left. Schema.sql
            // is read from the output directory under DbManager, so it must be copied there with
            // the build.
            using (var db = new DatabaseEntities())
                db.Database.ExecuteNonQuery("DROP SCHEMA public CASCADE; CREATE SCHEMA public;" + File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "DbManager", "Schema.sql")));
        }

        public void Dispose()
        {
            // Deletes recursively, so the Data folder and any files the server wrote under it go
            // too.
            Directory.Delete(Folder, true);
        }

        /// <summary>
        /// Computed on each access, so it always follows the current Settings.DataFolder.
        /// </summary>
        protected string CommandsFolder => Path.Combine(Settings.DataFolder, "Commands");

        /// <summary>
        /// Starts the server and stops it once its first pass has executed every command file,
        /// with one unknown command of its own as the last sign of the pass
        /// </summary>
        protected void RunPass()
        {
            // Creating an existing directory does nothing, so command files a test wrote
            // beforehand stay in place.
            Directory.CreateDirectory(CommandsFolder);
            // The wait below ends only once this file has gone as well, so the pass counts as
            // finished only after it has reached this file.
            File.WriteAllText(Path.Combine(CommandsFolder, "zz_pass.cnerp"), "EndOfPass");

            var manager = new ScheduledExecutionManager();
            manager.Start();
            try
            {
                // The finally block calls Stop even when the assertion throws, so no manager keeps
                // running into the next test.
                Assert.True(WaitFor(() => !Directory.EnumerateFiles(CommandsFolder, "*.cnerp").Any()), "the pass did not end");
            }
            finally
            {
                manager.Stop();
            }
        }

        protected static bool WaitFor(Func<bool> condition, int seconds = 60)
        {
            // Checks every 100 ms until the deadline, then checks once more, so a condition that
            // turns true at the last moment still counts; the default 60 seconds allows about 600
            // checks.
            for (var end = DateTime.Now.AddSeconds(seconds); DateTime.Now < end; Thread.Sleep(100))
            {
                if (condition())
                    return true;
            }
            return condition();
        }

        /// <summary>
        /// All rows in one call share the type T, which is why each table is seeded with its own
        /// Insert call.
        /// </summary>
        protected static void Insert<T>(params T[] rows)
        {
            using (var db = new DatabaseEntities())
            {
                foreach (var row in rows)
                    db.Insert(row);
            }
        }

        /// <summary>
        /// Single throws when no row, or more than one row, has this ID.
        /// </summary>
        protected static ScheduledExecution Job(int id)
        {
            using (var db = new DatabaseEntities())
                return db.ScheduledExecution.Single(w => w.ID == id);
        }

        protected static ScheduledExecution NewJob(int id, ExecutionType type, string path, RepeatType repeat = RepeatType.Daily)
        {
            // The enums are stored as their int values. Every job created here is Active and
            // repeats Daily unless told otherwise.
            return new ScheduledExecution { ID = id, Name = "Job" + id, Active = true, ExecutionType = (int)type, RepeatType = (int)repeat, BatchFilePath = path };
        }

        /// <summary>
        /// All the words of a PDF, one space apart
        /// </summary>
        protected static string PdfText(string path)
        {
            // Words are joined in page order and then in the order PdfPig returns them within each
            // page.
            using (var pdf = PdfDocument.Open(path))
                return string.Join(" ", pdf.GetPages().SelectMany(p => p.GetWords()).Select(w => w.Text));
        }

        /// <summary>
        /// Two departments, VAT codes, suppliers, items and cash barriers; today two sales (Centrale,
        /// Cassa 1: 2 x PASTA500 at 1.10 and 6 x ACQUA1L at 0.61; Negozio, Cassa 2: 1 x PASTA500),
        /// a purchase (Centrale, Barilla SpA: 100 x PASTA500 at 0.55) and an expired invoice INV-7
        /// in versions 1 and 2
        /// </summary>
        protected void SeedDocuments()
        {
            Insert(new Warehouses { ID = 1, Warehouse = "Centrale" }, new Warehouses { ID = 2, Warehouse = "Negozio" });
            Insert(new PriceGroups { ID = 1, PriceGroup = "Listino base" });
            Insert(new Departments { ID = 1, Department = "Alimentari" }, new Departments { ID = 2, Department = "Bevande" });
            Insert(new ItemsCategories { ID = 1, Category = "Pasta" }, new ItemsCategories { ID = 2, Category = "Acqua" });
            Insert(new VAT { ID = 1, VatCode = "V10", Rate = 10 }, new VAT { ID = 2, VatCode = "V22", Rate = 22 });
            Insert(new Customers { ID = 1, Customer = "Rossi" });
            Insert(new Suppliers { ID = 1, Society = "Barilla SpA" }, new Suppliers { ID = 2, Society = "Fonti Srl" });
            Insert(new CashBarriers { ID = 1, CashName = "Cassa 1" }, new CashBarriers { ID = 2, CashName = "Cassa 2" });
            Insert(new Items { ID = 1, ItemCode = "PASTA500", Description = "Spaghetti 500g", DepartmentID = 1, CategoryID = 1, VatID = 1, SupplierID = 1 },
                new Items { ID = 2, ItemCode = "ACQUA1L", Description = "Acqua naturale", DepartmentID = 2, CategoryID = 2, VatID = 2, SupplierID = 2 });
            // Dates are stored as ticks of the test's Now, so every document falls on today.
            var today = Now.Ticks;
            // Worked totals are: S-1 is 2 x 1.10 + 6 x 0.61 = 5.86, S-2 is 1.10, and P-1 is 55.00.
            // INV-7 appears twice. ID 4 is version 2 with rows 5 and 6 (3 x 1.00 + 2 x 0.50 =
            // 4.00), and ID 5 is version 1 with row 7 (9 x 1.00 = 9.00).
            Insert(new Documents { ID = 1, DocumentCode = "S-1", DocumentType = (int)DocumentType.Sale, Version = 1, Date = today, WarehouseID = 1, CashBarrierID = 1, CustomerID = 1, PriceGroupID = 1 },
                new Documents { ID = 2, DocumentCode = "S-2", DocumentType = (int)DocumentType.Sale, Version = 1, Date = today, WarehouseID = 2, CashBarrierID = 2, CustomerID = 1, PriceGroupID = 1 },
                new Documents { ID = 3, DocumentCode = "P-1", DocumentType = (int)DocumentType.Purchase, Version = 1, Date = today, WarehouseID = 1, SupplierID = 1 },
                new Documents { ID = 4, DocumentCode = "INV-7", DocumentType = (int)DocumentType.CDL_ExpiredInvoice, Version = 2, Date = today, WarehouseID = 1, CustomerID = 1 },
                new Documents { ID = 5, DocumentCode = "INV-7", DocumentType = (int)DocumentType.CDL_ExpiredInvoice, Version = 1, Date = today, WarehouseID = 1, CustomerID = 1 });
            Insert(new DocumentRows { ID = 1, DocumentID = 1, ItemID = 1, Quantity = 2, Price = 1.10m },
                new DocumentRows { ID = 2, DocumentID = 1, ItemID = 2, Quantity = 6, Price = 0.61m },
                new DocumentRows { ID = 3, DocumentID = 2, ItemID = 1, Quantity = 1, Price = 1.10m },
                new DocumentRows { ID = 4, DocumentID = 3, ItemID = 1, Quantity = 100, Price = 0.55m },
                new DocumentRows { ID = 5, DocumentID = 4, ItemID = 1, Quantity = 3, Price = 1.00m },
                new DocumentRows { ID = 6, DocumentID = 4, ItemID = 2, Quantity = 2, Price = 0.50m },
                new DocumentRows { ID = 7, DocumentID = 5, ItemID = 1, Quantity = 9, Price = 1.00m });
        }
    }
}
