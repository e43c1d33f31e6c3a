/*
 * Checks one pass over the commands folder. Files ending .cnerp in any letter case are read, and
 * each is moved to Backup. Those that cannot run get a .err suffix, and files with other
 * extensions stay where they are.
 */
using System.IO;
using System.Linq;
using Xunit;

namespace Server.Tests
{
    public class CommandTests : ServerTest
    {
        [Fact]
        public void GenerateSellFile_WritesTheNewestVersion_AndMovesEachFileToBackup()
        {
            SeedDocuments();
            Directory.CreateDirectory(CommandsFolder);
            File.WriteAllText(Path.Combine(CommandsFolder, "sell.cnerp"), "GenerateSellFile|INV-7");
            // The upper-case extension is still read. INV-404 yields no sell file, yet the command
            // moves to Backup without the .err suffix.
            File.WriteAllText(Path.Combine(CommandsFolder, "nomatch.CNERP"), "GenerateSellFile|INV-404");
            File.WriteAllText(Path.Combine(CommandsFolder, "unknown.cnerp"), "Unknown|INV-7");
            File.WriteAllText(Path.Combine(CommandsFolder, "empty.cnerp"), "");
            // An unknown verb, an empty file and a verb with no code all end up as .err.
            File.WriteAllText(Path.Combine(CommandsFolder, "nocode.cnerp"), "GenerateSellFile");
            File.WriteAllText(Path.Combine(CommandsFolder, "other.txt"), "GenerateSellFile|INV-7");

            RunPass();

            var sell = File.ReadAllLines(Path.Combine(Settings.DataFolder, "Sell", "INV-7.txt"));
            Assert.StartsWith("INV-7|2|", sell[0]);
            Assert.Equal(new[] { "PASTA500|Spaghetti 500g|3.000|1.00", "ACQUA1L|Acqua naturale|2.000|0.50" }, sell[1..]);
            Assert.False(File.Exists(Path.Combine(Settings.DataFolder, "Sell", "INV-404.txt")));

            var backup = Path.Combine(CommandsFolder, "Backup");
            // GetFiles returns no set order, so the names are sorted before they are compared.
            Assert.Equal(new[] { "empty.cnerp.err", "nocode.cnerp.err", "nomatch.CNERP", "sell.cnerp", "unknown.cnerp.err", "zz_pass.cnerp.err" },
                Directory.GetFiles(backup).Select(Path.GetFileName).Order().ToArray());
            Assert.Equal("GenerateSellFile|INV-7", File.ReadAllText(Path.Combine(backup, "sell.cnerp")));
            Assert.True(File.Exists(Path.Combine(CommandsFolder, "other.txt")));
        }
    }
}
