/*
 * Drives the line-protocol articles, operators, cliches, receipt-format and register-total screens
 * against a simulated DP500. The constructor connects the register and clears the recorded boxes;
 * Dispose closes the window, the register and the test's CSV file and restores the thread culture.
 * Screens are added to one shared form through Show. Click starts a command and then WaitFor polls
 * a predicate, either Idle (button9 hidden) or Shown (a box text). Export and Import move data
 * through the single per-test file in code page 1250. Later tests check the closed-port refusals,
 * Escape handling in the grids and the amount box's formatting.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ECR.Containers;
using EleCasRegCom;
using Shared;
using Xunit;
using Module = EleCasRegCom.Module;
using R = ECR.Properties.Resources;

namespace ECR.Tests
{
    /// <summary>
    /// The six line-protocol screens against the simulated register (a DP500), driven through their
    /// own menu items and buttons; each test starts with a fresh register and an empty window.
    /// </summary>
    public class LineScreensTests : IDisposable
    {
        private readonly SimulatedRegister register = new SimulatedRegister("DP500");
        private readonly Form form = new Form();
        /// <summary>
        /// One file per test instance, shared by Export and Import and deleted in Dispose.
        /// </summary>
        private readonly string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".csv");
        /// <summary>
        /// Captured at construction, before any screen or test can change the thread's culture.
        /// </summary>
        private readonly CultureInfo culture = Thread.CurrentThread.CurrentCulture;

        public LineScreensTests()
        {
            RegisterPort.OpenConnected(register);
            MessageBoxes.Clear();
        }

        public void Dispose()
        {
            form.Dispose();
            register.Dispose();
            File.Delete(file);
            Thread.CurrentThread.CurrentCulture = culture; // ContainerItems sets its own
        }

        private T Show<T>(T screen) where T : ContainerBase
        {
            // Every screen goes into the same form, so a test that shows several keeps them all
            // until Dispose.
            form.Controls.Add(screen);
            form.Show();
            return screen;
        }

        private static DataGridView Grid(Control screen)
        {
            return Ui.Get<DataGridView>(screen, "dataGridView1");
        }

        /// <summary>Column <paramref name="column"/> of the grid's rows (the new-row line left out), drawn first.</summary>
        private static string[] Column(Control screen, int column)
        {
            Ui.Draw(screen);
            // The new-row line is skipped, and null cells become "" through Convert.ToString.
            return Grid(screen).Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow)
                .Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();
        }

        /// <summary>Clicks a menu item or button and waits until <paramref name="done"/> holds.</summary>
        private static void Click(Control screen, string item, Func<bool> done)
        {
            object control = Ui.Get<object>(screen, item);
            // A menu item is a ToolStripItem, not a Control, so the two kinds of control need
            // different casts; anything else fails the Button cast.
            if (control is ToolStripItem)
                ((ToolStripItem)control).PerformClick();
            else
                ((Button)control).PerformClick();
            WaitFor(done, item);
        }

        private static void WaitFor(Func<bool> done, string what)
        {
            // The timeout is 60 seconds. The failure message lists every box shown, which often
            // names the cause.
            Assert.True(Wait.Until(done, 60000), what + " did not finish; boxes: " + string.Join(" | ", MessageBoxes.Shown));
        }

        /// <summary>The screen's command has ended: its cancel button is hidden again.</summary>
        private static Func<bool> Idle(Control screen)
        {
            return () => !Ui.Get<Button>(screen, "button9").Visible;
        }

        private static Func<bool> Shown(string text)
        {
            // True once the text is among the recorded boxes. A second wait for the same text
            // therefore needs MessageBoxes.Clear first, as the tests do before a repeated command.
            return () => MessageBoxes.Shown.Contains(text);
        }

        private static void Edit(Control screen, int row, int column, string text)
        {
            // Sets the cell value directly, without an editing session, so the grid's typed-text
            // validation does not run.
            Grid(screen).Rows[row].Cells[column].Value = text;
        }

        /// <summary>Clicks the button; ContainerCliches hides its import/export buttons, so there
        /// their handlers are called as the click would.</summary>
        private static void Press(Control screen, string button)
        {
            Button control = Ui.Get<Button>(screen, button);
            if (control.Visible)
                control.PerformClick();
            else
                Ui.Call(screen, button + "_Click", control, EventArgs.Empty);
        }

        /// <summary>Exports (button8), answering the save dialog with the test's file; its lines.</summary>
        private string[] Export(Control screen)
        {
            FileDialogs.Answer(file, () => Press(screen, "button8"));
            WaitFor(Shown(R.sExportToCSVOK), "export");
            // Read in the same code page the export writes, so Latin letters compare correctly.
            return File.ReadAllLines(file, System.Text.Encoding.GetEncoding(1250));
        }

        /// <summary>Writes <paramref name="lines"/> to the test's file and imports it (button7).</summary>
        private void Import(Control screen, params string[] lines)
        {
            // Written in that code page too, so the import reads the lines as the export wrote
            // them.
            File.WriteAllLines(file, lines, System.Text.Encoding.GetEncoding(1250));
            FileDialogs.Answer(file, () => Press(screen, "button7"));
            WaitFor(Shown(R.sImportFromCSVOK), "import");
        }

        private static void Select(Control screen, params int[] rows)
        {
            Grid(screen).ClearSelection();
            foreach (int row in rows)
                Grid(screen).Rows[row].Selected = true;
        }

        // ---- articles

        private static void ReadArticles(ContainerItems screen)
        {
            // With the grid emptied first, the rows asserted afterwards all come from this read.
            Grid(screen).Rows.Clear();
            Click(screen, "readArticlesToolStripMenuItem", Idle(screen));
        }

        [Fact]
        public void ItemsReadAllAndSelected()
        {
            ContainerItems screen = Show(new ContainerItems());
            ReadArticles(screen);
            Assert.Equal(new[] { "1", "2", "5", "12" }, Column(screen, 0));
            Assert.Equal(new[] { "2", "MLEKO", "1", "8600002000026", "99.90", "0", "1", "1" },
                Enumerable.Range(0, 8).Select(c => Column(screen, c)[1]));

            // The selected-row item refreshes row 1 from the register, so both local edits give
            // way to MLEKO and 99.90.
            Edit(screen, 1, 1, "X");
            Edit(screen, 1, 4, "1.00");
            Select(screen, 1);
            Click(screen, "writeArticlesToolStripMenuItem", Idle(screen));
            Assert.Equal(new[] { "MLEKO", "99.90" }, new[] { Column(screen, 1)[1], Column(screen, 4)[1] });
        }

        /// <summary>A price typed over a filled row's price is the one checked, kept ("77,5" as 77.5) and written.</summary>
        [Fact]
        public void ItemsPriceTypedIntoAFilledRow()
        {
            ContainerItems screen = Show(new ContainerItems());
            ReadArticles(screen);
            Assert.False(Ui.Type(Grid(screen), 0, 4, "12a"));
            Assert.Equal(string.Format(R.sGreskaPrice, "12a", R.sCena), MessageBoxes.Shown.Single());
            // "77,5" with a comma is accepted and kept as 77.5; the register returns it with two
            // decimals.
            Assert.True(Ui.Type(Grid(screen), 0, 4, "77,5"));
            Assert.Equal("77.5", Column(screen, 4)[0]);
            Select(screen, 0);
            Click(screen, "writeSelToolStripMenuItem", Shown(R.sUpisArtikala));
            ReadArticles(screen);
            Assert.Equal("77.50", Column(screen, 4)[0]);
        }

        [Fact]
        public void ItemsWriteAllAndSelected()
        {
            ContainerItems screen = Show(new ContainerItems());
            ReadArticles(screen);
            Edit(screen, 0, 1, "HLEB BELI");
            // PLU 7 is typed as a new row, and writing all sends it along with the edited HLEB
            // row.
            Grid(screen).Rows.Add("7", "VODA", "1", "", "30.00", "0", "1", "1");
            Click(screen, "witeAllToolStripMenuItem", Shown(R.sUpisArtikala));

            // Both rows are edited, but only row 3 (PLU 12) is selected. KAFA is saved at 260.00,
            // while SOK keeps 120.00 after the re-read.
            Edit(screen, 3, 4, "260.00");
            Edit(screen, 2, 4, "1.00");
            Select(screen, 3);
            // Cleared so that the wait needs a new write box, not the one left by the previous
            // command.
            MessageBoxes.Clear();
            Click(screen, "writeSelToolStripMenuItem", Shown(R.sUpisArtikala));

            ReadArticles(screen);
            // PLU 7 comes back from the register in its numbered place between 5 and 12.
            Assert.Equal(new[] { "1", "2", "5", "7", "12" }, Column(screen, 0));
            Assert.Equal(new[] { "HLEB BELI", "MLEKO", "SOK", "VODA", "KAFA" }, Column(screen, 1));
            Assert.Equal(new[] { "45.00", "99.90", "120.00", "30.00", "260.00" }, Column(screen, 4));
        }

        [Fact]
        public void ItemsDeleteSelectedAndAll()
        {
            ContainerItems screen = Show(new ContainerItems());
            ReadArticles(screen);
            Select(screen, 1);
            // The delete removes PLU 2 from both the grid and the register, as the re-read shows.
            Click(screen, "delSelToolStripMenuItem", Shown(R.sBrisanjeArtikala));
            Assert.Equal(new[] { "1", "5", "12" }, Column(screen, 0));
            ReadArticles(screen);
            Assert.Equal(new[] { "1", "5", "12" }, Column(screen, 0));

            // Delete-all acts on the grid's rows: PLU 1 is taken off the grid first, so it
            // survives in the register and is the only row read back.
            Grid(screen).Rows.RemoveAt(0);
            MessageBoxes.Clear();
            Click(screen, "delAllToolStripMenuItem", Shown(R.sBrisanjeArtikala));
            ReadArticles(screen);
            Assert.Equal(new[] { "1" }, Column(screen, 0));
        }

        /// <summary>A second click while the delete runs gets the busy answer; the first ends with its count.</summary>
        [Fact]
        public void ItemsDeleteOneToPluSize()
        {
            ContainerItems screen = Show(new ContainerItems());
            // With PLU size 0 the command counts through all 2100 numbers. A "5" is left in
            // CustomList before it starts.
            Module.Instance.PluSize = 0;
            Module.Instance.ReadLoopWaitPeriod = 3;
            Module.Instance.CustomList.Add("5"); // left from an earlier command
            // The first click waits only until the caption shows a deleted count, so the second
            // click arrives while the delete runs.
            Click(screen, "splitButton3", () => Ui.Get<Label>(screen, "label1").Text.Contains(R.sBrojIzbrisanih));
            Click(screen, "splitButton3", Shown(R.sBrisanjeArtikala));
            // The caption ends with 2100 deleted, the full range, and the re-read finds nothing
            // left.
            Assert.Equal(R.sArtikli + " -> " + R.sBrojIzbrisanih + " 2100. " + R.sBrisanjeUspesano, Ui.Get<Label>(screen, "label1").Text);
            ReadArticles(screen);
            Assert.Empty(Column(screen, 0));
        }

        [Fact]
        public void ItemsCsvExportAndImport()
        {
            ContainerItems screen = Show(new ContainerItems());
            ReadArticles(screen);
            string[] lines = Export(screen);
            Assert.Equal(new[] { "PLU;Item;VAT;Barcode;Price;PriceType;Stand;Group", "1;HLEB;1;8600001000010;45.00;0;1;1" }, lines.Take(2));
            // The header plus four articles make five lines.
            Assert.Equal(5, lines.Length);

            // The imported rows replace the grid in file order. The name is upper-cased to JAJA,
            // and 12.5 is shown as 12.50.
            Import(screen, lines[0], "3;Jaja;1;;12.5;0;1;4", lines[2]);
            Assert.Equal(new[] { "3", "JAJA", "1", "", "12.50", "0", "1", "4" }, Enumerable.Range(0, 8).Select(c => Column(screen, c)[0]));
            Assert.Equal(new[] { "3", "2" }, Column(screen, 0));
        }

        // ---- operators

        private static void ReadOperators(ContainerOperators screen)
        {
            Click(screen, "readArticlesToolStripMenuItem", Idle(screen));
        }

        [Fact]
        public void OperatorsRead()
        {
            ContainerOperators screen = Show(new ContainerOperators());
            ReadOperators(screen);
            // All 30 operator slots are listed; unused slots have empty names and passwords.
            Assert.Equal(Enumerable.Range(1, 30).Select(i => i.ToString()), Column(screen, 0));
            Assert.Equal(new[] { "MARKO", "JELENA", "PETAR", "" }, Column(screen, 1).Take(4));
            Assert.Equal(new[] { "1111", "2222", "", "" }, Column(screen, 2).Take(4));
        }

        [Fact]
        public void OperatorsWrite()
        {
            ContainerOperators screen = Show(new ContainerOperators());
            ReadOperators(screen);
            Edit(screen, 3, 1, "ana");
            Edit(screen, 3, 2, "4444");
            Ui.Get<ToolStripMenuItem>(screen, "writeArticlesToolStripMenuItem").PerformClick();
            // The caption changes as soon as the item is clicked, before the write ends.
            Assert.Equal(R.sOperatori + " -> " + R.sUpis, Ui.Get<Label>(screen, "label1").Text);
            WaitFor(Shown(R.sUpisOperatera), "write");
            // The typed name is upper-cased in the grid when the write finishes.
            Assert.Equal("ANA", Column(screen, 1)[3]);

            // Emptying the grid before the re-read shows that ANA and 4444 come from the register.
            Grid(screen).Rows.Clear();
            ReadOperators(screen);
            Assert.Equal(new[] { "4", "ANA", "4444" }, Enumerable.Range(0, 3).Select(c => Column(screen, c)[3]));
        }

        [Fact]
        public void OperatorsCsvExportAndImport()
        {
            ContainerOperators screen = Show(new ContainerOperators());
            ReadOperators(screen);
            string[] lines = Export(screen);
            // The header plus the 30 operator rows make 31 lines.
            Assert.Equal(31, lines.Length);
            Assert.Equal(new[] { "OperatorNumber;OperatorName;OperatorPassword", "1;MARKO;1111" }, lines.Take(2));

            // Importing replaces the grid with the two file rows; IVA has an empty password.
            Import(screen, lines[0], "4;ANA;4444", "5;IVA;");
            Assert.Equal(new[] { "4", "5" }, Column(screen, 0));
            Assert.Equal(new[] { "ANA", "IVA" }, Column(screen, 1));
        }

        // ---- cliches

        [Fact]
        public void ClichesRead()
        {
            ContainerCliches screen = Show(new ContainerCliches());
            Click(screen, "readArticlesToolStripMenuItem", Idle(screen));
            Assert.Equal(Enumerable.Range(1, 12).Select(i => i.ToString()), Column(screen, 0));
            // The read keeps each line's leading spaces.
            Assert.Equal(new[] { "   PRODAVNICA 1", "  GLAVNA ULICA 1", "     BEOGRAD", "" }, Column(screen, 1).Take(4));
        }

        [Fact]
        public void ClichesWriteAligned()
        {
            ContainerCliches screen = Show(new ContainerCliches());
            Click(screen, "readArticlesToolStripMenuItem", Idle(screen));
            string[] align = { "button2", "button3", "button4" }; // right, centre, left
            for (int row = 0; row < 3; row++)
            {
                // Each text has spaces around it; button2, button3 and button4 act on the current
                // cell.
                Edit(screen, row, 1, " abc ");
                Grid(screen).CurrentCell = Grid(screen).Rows[row].Cells[1];
                Ui.Get<Button>(screen, align[row]).PerformClick();
            }
            Ui.Get<ToolStripMenuItem>(screen, "writeArticlesToolStripMenuItem").PerformClick();
            Assert.Equal(R.sKlisei + " -> " + R.sUpis, Ui.Get<Label>(screen, "label1").Text);
            WaitFor(Shown(R.sUpisKlisea), "write");

            Grid(screen).Rows.Clear();
            Click(screen, "readArticlesToolStripMenuItem", Idle(screen));
            // The texts are trimmed and upper-cased. Right alignment pads ABC with 15 spaces to 18
            // characters, centring gives 8 spaces, and left alignment gives none.
            Assert.Equal(new[] { new string(' ', 15) + "ABC", new string(' ', 8) + "ABC", "ABC", "" }, Column(screen, 1).Take(4));
        }

        [Fact]
        public void ClichesCsvExportAndImport()
        {
            ContainerCliches screen = Show(new ContainerCliches());
            Click(screen, "readArticlesToolStripMenuItem", Idle(screen));
            string[] lines = Export(screen);
            // The header plus the 12 lines make 13.
            Assert.Equal(13, lines.Length);
            Assert.Equal(new[] { "Line;Text", "1;   PRODAVNICA 1" }, lines.Take(2));

            // The import replaces all rows with the file's two lines.
            Import(screen, lines[0], "1;DOBRO DOSLI", "2;HVALA");
            Assert.Equal(new[] { "DOBRO DOSLI", "HVALA" }, Column(screen, 1));
        }

        [Fact]
        public void ClichesRefuseADuplicateLineAndAnOverlongText()
        {
            ContainerCliches screen = Show(new ContainerCliches());
            Click(screen, "readArticlesToolStripMenuItem", Idle(screen));
            DataGridView grid = Grid(screen);
            // The first edit gives row 1 line number "1", which row 0 already has. The second puts
            // 19 characters into row 0's text. The grid refuses each edit, and CancelEdit restores
            // the cell.
            foreach (var edit in new[] { Tuple.Create(1, 0, "1"), Tuple.Create(0, 1, new string('A', 19)) })
            {
                grid.CurrentCell = grid.Rows[edit.Item1].Cells[edit.Item2];
                grid.BeginEdit(true);
                grid.EditingControl.Text = edit.Item3;
                Assert.False(grid.EndEdit());
                grid.CancelEdit();
            }
            // The boxes appear in edit order, and the line numbers stay 1 and 2.
            Assert.Equal(new[] { string.Format(R.sGreskaDupliranIndeks, "1", R.sRed), R.sGreskaDuzinaKlisea }, MessageBoxes.Shown);
            Assert.Equal(new[] { "1", "2" }, Column(screen, 0).Take(2));
        }

        // ---- receipt format

        private static void ReadFormat(ContainerReceiptFormat screen)
        {
            // Row 0's value is blanked, so the wait ends only when the read has filled it again.
            Edit(screen, 0, 1, "");
            Click(screen, "readArticlesToolStripMenuItem", () => Column(screen, 1)[0] != "");
        }

        [Fact]
        public void ReceiptFormatReadAndWrite()
        {
            ContainerReceiptFormat screen = Show(new ContainerReceiptFormat());
            ReadFormat(screen);
            Assert.Equal(new[] { "2", "3", "1", "0", "1", "0", "0", "0" }, Column(screen, 1));

            Edit(screen, 1, 1, "5");
            Click(screen, "writeArticlesToolStripMenuItem", Shown(R.sInsertOKConfig));
            ReadFormat(screen);
            Assert.Equal(new[] { "2", "5", "1", "0", "1", "0", "0", "0" }, Column(screen, 1));

            // A value the user clears is missing: the write is refused before anything is sent.
            DataGridView grid = Grid(screen);
            grid.CurrentCell = grid.Rows[2].Cells[1];
            grid.BeginEdit(true);
            grid.EditingControl.Text = "";
            // The value is cleared through the editing control as a user would clear it; Clear
            // below leaves only the refusal box.
            grid.EndEdit();
            MessageBoxes.Clear();
            Ui.Get<ToolStripMenuItem>(screen, "writeArticlesToolStripMenuItem").PerformClick();
            Assert.Equal(new[] { R.sNisteSveUneliUpozorenje }, MessageBoxes.Shown);
        }

        [Fact]
        public void ReceiptFormatCsvExportAndImport()
        {
            ContainerReceiptFormat screen = Show(new ContainerReceiptFormat());
            ReadFormat(screen);
            string[] lines = Export(screen);
            // The header plus the eight setting rows make nine lines.
            Assert.Equal(9, lines.Length);
            Assert.Equal("Description;Value", lines[0]);
            Assert.EndsWith(";0", lines[8]);

            // lines[2] is the second setting; its value changes from 3 to 7 before the file is
            // imported.
            lines[2] = lines[2].Replace(";3", ";7");
            Import(screen, lines);
            Assert.Equal(new[] { "2", "7", "1", "0", "1", "0", "0", "0" }, Column(screen, 1));
            // The first column keeps its resource descriptions after the import, and row 6's value
            // cell stays read-only.
            Assert.Equal(R.sKvalitetStampe, Column(screen, 0)[0]);
            Assert.True(Grid(screen).Rows[6].Cells[1].ReadOnly);
            Assert.StartsWith(R.sRecieptFormat + " -> ", Ui.Get<Label>(screen, "label1").Text);
        }

        /// <summary>A line with no ';', or a file that is not the eight rows, is refused; the screen keeps its eight rows for the next read.</summary>
        [Theory]
        [InlineData("3")]
        [InlineData("Broj redova teksta;3")]
        public void ReceiptFormatReadAfterARefusedImport(string line)
        {
            ContainerReceiptFormat screen = Show(new ContainerReceiptFormat());
            // Only two lines follow the header, not eight rows.
            File.WriteAllLines(file, new[] { "Description;Value", R.sKvalitetStampe + ";2", line }, System.Text.Encoding.GetEncoding(1250));
            FileDialogs.Answer(file, () => Press(screen, "button7"));
            WaitFor(() => MessageBoxes.Shown.Length > 0, "refused import");   // the library's wrong-format warning
            Assert.DoesNotContain(R.sImportFromCSVOK, MessageBoxes.Shown);
            ReadFormat(screen);
            // The next read still fills all eight values, so the refused import left the rows in
            // place.
            Assert.Equal(new[] { "2", "3", "1", "0", "1", "0", "0", "0" }, Column(screen, 1));
        }

        // ---- operator registers and register totals

        [Fact]
        public void OperatorRegistersReadAndExport()
        {
            ContainerOperatorRegisters screen = Show(new ContainerOperatorRegisters());
            // The wait needs both operator rows and the command's end.
            Click(screen, "button1", () => Column(screen, 0).Length == 2 && Idle(screen)());
            Assert.Equal(new[] { "1", "1", "4", "334.80", "300.00", "34.80", "0.00" }, Enumerable.Range(0, 7).Select(c => Column(screen, c)[0]));
            string[] lines = Export(screen);
            // The header plus the two operator rows make three lines.
            Assert.Equal(3, lines.Length);
            Assert.Equal("2;2;1;120.00;0.00;0.00;120.00", lines[2]);
        }

        [Fact]
        public void ECRRegistersReadAndExport()
        {
            ContainerECRRegisters screen = Show(new ContainerECRRegisters());
            // The register totals come as one row; the export adds a header.
            Click(screen, "button1", () => Column(screen, 0).Length == 1);
            string[] lines = Export(screen);
            Assert.Equal(2, lines.Length);
            Assert.Equal("1;15;1334.40;1100.00;34.40;200.00;2;1000.00;300.00;34.40;0.00;0.00;0.00;0.00;0.00;0.00", lines[1]);
        }

        // ---- mistakes and the amount box

        [Fact]
        public void CommandsWhileThePortIsClosedAreRefused()
        {
            // The port is closed before any screen is shown, so every read below hits a closed
            // port.
            Module.Instance.SerialPort.Close();
            foreach (ContainerBase screen in new ContainerBase[] { new ContainerItems(), new ContainerOperators(), new ContainerCliches(), new ContainerReceiptFormat() })
                Ui.Get<ToolStripMenuItem>(Show(screen), "readArticlesToolStripMenuItem").PerformClick();
            foreach (ContainerBase screen in new ContainerBase[] { new ContainerOperatorRegisters(), new ContainerECRRegisters() })
                Ui.Get<Button>(Show(screen), "button1").PerformClick(); // their read button
            // One box per screen: four started from their menu item, two from button1.
            WaitFor(() => MessageBoxes.Shown.Length == 6, "six refusals");
            Assert.All(MessageBoxes.Shown, text => Assert.Equal(R.sSerijskiPortZatvoren, text));
        }

        /// <summary>Escape keeps a last row filled but for its optional cells (barcode, password,
        /// internal code), and clears the grid from the first row only once the user says yes.</summary>
        [Theory]
        [InlineData(typeof(ContainerItems), "7;VODA;1;;30.00;0;1;1")]
        [InlineData(typeof(ContainerOperators), "4;ANA;")]
        [InlineData(typeof(ContainerCliches), "4;HVALA")]
        [InlineData(typeof(ContainerItemsGP100), ";BUREK;;250.00;3;0;2")]
        public void EscapeKeepsFilledRowsAndAsksBeforeClearing(Type type, string row)
        {
            ContainerBase screen = Show((ContainerBase)Activator.CreateInstance(type));
            DataGridView grid = Grid(screen);
            for (int i = 0; i < 3; i++)
                grid.Rows.Add(row.Split(';').Select(v => v == "" ? null : v).ToArray());
            // Escape on the last row keeps all three filled rows.
            Escape(grid, 2);
            Assert.Equal(3, Column(screen, 1).Length);
            // Escape on the first row asks before clearing; with the reply set to No, all three
            // rows stay.
            MessageBoxes.Reply = DialogResult.No;
            Escape(grid, 0);
            Assert.Equal(new[] { R.sPotvrdaSvihBrisanja }, MessageBoxes.Shown);
            Assert.Equal(3, Column(screen, 1).Length);
            MessageBoxes.Clear();
            // The third escape on the first row empties the grid.
            Escape(grid, 0);
            Assert.Empty(Column(screen, 1));
        }

        private static void Escape(DataGridView grid, int row)
        {
            grid.CurrentCell = grid.Rows[row].Cells[1];
            // The key goes straight to the grid's OnKeyDown, with the given row's name cell
            // current.
            Ui.Call(grid, "OnKeyDown", new KeyEventArgs(Keys.Escape));
        }

        [Fact]
        public void MaskedTextBoxFormatsTheAmountAsTyped()
        {
            // Invariant culture fixes the separators: ',' groups thousands and '.' marks decimals.
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            MaskedTextBox box = new MaskedTextBox();
            form.Controls.Add(box);
            form.Show();
            box.Text = "1234.5";
            Ui.Call(box, "OnKeyUp", new KeyEventArgs(Keys.D5));
            // The shown text is grouped, while TextValue holds the plain amount with two decimals.
            Assert.Equal("1,234.50", box.Text);
            Assert.Equal("1234.50", box.TextValue);
            // "12a" is refused: the box returns to the last good amount and shows one box.
            box.Text = "12a";
            Ui.Call(box, "OnKeyUp", new KeyEventArgs(Keys.A));
            Assert.Equal("1,234.50", box.Text);
            Assert.Single(MessageBoxes.Shown);
            // The decimals deleted from "1,234.00", then the whole amount: no error, an empty box is 0.
            foreach (string typed in new[] { "1234", "1,234", "" })
            {
                box.Text = typed;
                box.SelectionStart = typed.Length;
                Ui.Call(box, "OnKeyUp", new KeyEventArgs(Keys.Back));
            }
            Assert.Equal("0.00", box.Text);
            // Still only the one box from "12a", so the Backspace steps raised no error.
            Assert.Single(MessageBoxes.Shown);
        }
    }
}
