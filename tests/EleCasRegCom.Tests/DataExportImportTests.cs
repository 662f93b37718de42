/*
 * Round-trips an article list through the library's CSV and GP100 XML exporters and importers by
 * way of a DataGridView, and checks the CSV import's failure path. Each test fixes the thread
 * culture and the Module.Instance modes the code reads, works on a temporary file and deletes it
 * at the end.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Shared;
using Xunit;

namespace EleCasRegCom.Tests
{
    public class DataExportImportTests
    {
        [Fact]
        public void ItemsCsvExportAndImportBack()
        {
            // Fixes '.' as the decimal point so that "45.5" and the "45.50" the test expects do
            // not depend on the machine's culture.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            // Set here because Module.Instance is shared, so a value left by an earlier test would
            // otherwise apply.
            Module.Instance.EncodingType = CodeType.SerbianLatin;
            string path = Path.GetTempFileName();
            var grid = new DataGridView();
            foreach (var name in new[] { "PLU", "Naziv", "PDV", "Barkod", "Cena", "TipCene", "Stopa", "Grupa" })
                grid.Columns.Add(name, name);
            // The first row has an empty Barkod, and the prices are given with and without
            // decimals so that the import's normalisation shows.
            grid.Rows.Add("1", "Čaj", "2", "", "45.5", "0", "1", "3");
            grid.Rows.Add("2", "Hleb", "1", "12345670", "60", "1", "0", "99");

            Assert.True(DataExportImport.ExportToCSV(ref grid, path));
            // Code page 1250, the grid's new-row line left out.
            Assert.Equal(new[] { "PLU;Naziv;PDV;Barkod;Cena;TipCene;Stopa;Grupa", "1;Čaj;2;;45.5;0;1;3", "2;Hleb;1;12345670;60;1;0;99" },
                File.ReadAllLines(path, Encoding.GetEncoding(1250)));

            var back = new DataGridView();
            foreach (DataGridViewColumn c in grid.Columns)
                back.Columns.Add(c.Name, c.Name);
            var label = new Label();
            Assert.True(DataExportImport.ImportFromCSV(ref back, ref label, "Artikli", FileType.Items, path));
            // Three rows: the two imported ones plus the grid's new-row line. The import
            // uppercases Naziv and writes Cena with two decimals, so 45.5 becomes 45.50 and 60
            // becomes 60.00.
            Assert.Equal(3, back.Rows.Count);
            Assert.Equal("ČAJ", back.Rows[0].Cells[1].Value);
            Assert.Equal("45.50", back.Rows[0].Cells[4].Value);
            Assert.Equal("12345670", back.Rows[1].Cells[3].Value);
            Assert.Equal("60.00", back.Rows[1].Cells[4].Value);

            // A price that is not a number, with the error display off: the wrong-format warning.
            File.WriteAllLines(path, new[] { "PLU;Naziv;PDV;Barkod;Cena;TipCene;Stopa;Grupa", "3;Sir;1;;abc;0;1;3" }, Encoding.GetEncoding(1250));
            // The box is still expected with the display off, as the assertion below shows.
            Module.Instance.StatusErrorsVisible = false;
            MessageBoxes.Clear();
            Assert.False(DataExportImport.ImportFromCSV(ref back, ref label, "Artikli", FileType.Items, path));
            // Restored before the assertion, so a failing assertion cannot leave the shared
            // setting off for later tests.
            Module.Instance.StatusErrorsVisible = true;
            // The expected text comes from the library's non-public Resources class by reflection,
            // so it matches whatever language the resources hold.
            Assert.Equal(new[] { (string)typeof(Module).Assembly.GetType("EleCasRegCom.Properties.Resources")
                .GetProperty("sFilePogresanFormat", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null) }, MessageBoxes.Shown);
            File.Delete(path);
        }

        /// <summary>GP100 printer mode: a name with &amp; and " reads back, and an article without IK
        /// (as the other mode writes it) keeps none.</summary>
        [Fact]
        public void Gp100XmlExportAndImportBack()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Module.Instance.GPMode = GPMode.PrinterMode;
            // Both lists are cleared so that the entry checked at the end can only have come from
            // this import.
            Module.Instance.CurrentArticleList.Clear();
            Module.Instance.CurrentArticleInternList.Clear();
            string path = Path.GetTempFileName();
            var grid = new DataGridView();
            foreach (var name in new[] { "IK", "Naziv", "Barkod", "Cena", "PDV", "Mera", "Odeljenje" })
                grid.Columns.Add(name, name);
            string[] sir = { "5", "SIR & \"MLEKO\"", "8600000000017", "12.50", "1", "0", "2" };
            grid.Rows.Add(sir);
            grid.Rows.Add("", "HLEB", "8600000000024", "45.00", "1", "0", "1");
            Assert.True(DataExportImport.ExportToXMLGP100(ref grid, path));
            // Removes the empty IK attribute that the export wrote for the second row.
            File.WriteAllText(path, File.ReadAllText(path).Replace(" IK=\"\"", ""));

            grid.Rows.Clear();
            var label = new Label();
            MessageBoxes.Clear();
            // The invariant NumberFormat lets "12.50" parse with its '.' decimal point.
            Assert.True(DataExportImport.ImportFromXMLGP100(ref grid, ref label, "Artikli", FileType.Items, path, CultureInfo.InvariantCulture.NumberFormat));
            // Every cell of the first row, including the name with & and quotes, reads back
            // unchanged, so the XML escaping round-trips.
            Assert.Equal(sir, grid.Rows[0].Cells.Cast<DataGridViewCell>().Select(c => c.Value));
            Assert.Equal("", grid.Rows[1].Cells[0].Value);
            // The import also enters the article into CurrentArticleInternList under its IK "5",
            // keeping the full name.
            Assert.Equal(sir[1], Module.Instance.CurrentArticleInternList["5"].Description);
            File.Delete(path);
        }
    }
}
