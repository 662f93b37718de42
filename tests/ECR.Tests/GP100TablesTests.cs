/*
 * Checks the GP100 cashier, department and journal screens by clicking their menu items and
 * buttons against a simulated GP100 register. Rows are compared as their cells joined with ';'.
 * Open connects the port, clears the recorded message boxes and creates the screen's handle. Run
 * blanks the caption before clicking, so its wait ends only on the new command's text. The CSV
 * tests answer the save or open dialog through FileDialogs with a temporary file, which finally
 * deletes.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ECR.Containers;
using EleCasRegCom;
using Shared;
using Xunit;
using R = ECR.Properties.Resources;

namespace ECR.Tests
{
    /// <summary>
    /// The GP100 cashier, department and journal screens against the simulated GP100 register
    /// (cashiers PERA/MIKA/ZIKA and seven unused, departments HRANA..OSTALO priced 10.00..80.00,
    /// journal bills 101..108 in 30 records, three pages).
    /// </summary>
    public class GP100TablesTests
    {
        private static T Open<T>(SimulatedRegister register) where T : ContainerBase, new()
        {
            RegisterPort.OpenConnected(register);
            // Clearing here leaves MessageBoxes.Shown with only the messages from this test's own
            // clicks.
            MessageBoxes.Clear();
            T screen = new T();
            // Reading Handle creates the form's window and controls without showing the screen.
            IntPtr handle = screen.Handle;
            return screen;
        }

        /// <summary>
        /// Clicks without waiting, for commands that stop at a message box or need a confirmation
        /// first.
        /// </summary>
        private static void Click(ContainerBase screen, string item)
        {
            Ui.Get<ToolStripMenuItem>(screen, item).PerformClick();
        }

        private static DataGridView Grid(ContainerBase screen)
        {
            return Ui.Get<DataGridView>(screen, "dataGridView1");
        }

        /// <summary>Runs a command from a menu item and waits for the caption to tell its end.</summary>
        private static void Run(ContainerBase screen, string item, string end)
        {
            Label label = Ui.Get<Label>(screen, "label1");
            // If the caption were not blanked, text left by an earlier command that already
            // contains end would satisfy the wait at once.
            label.Text = "";
            Click(screen, item);
            Assert.True(Wait.Until(() => label.Text.Contains(end)), label.Text);
        }

        /// <summary>
        /// Draws the row's grid, then joins every cell as text with ';'. A null cell becomes empty,
        /// so an unused cashier reads 'NN;;0'.
        /// </summary>
        private static string Cells(DataGridViewRow row)
        {
            Ui.Draw(row.DataGridView);
            string[] s = new string[row.Cells.Count];
            for (int i = 0; i < s.Length; i++)
                s[i] = Convert.ToString(row.Cells[i].Value);
            return string.Join(";", s);
        }

        [Fact]
        public void Cashiers_read_the_ten_cashiers()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerCashiers screen = Open<ContainerCashiers>(register))
            {
                Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                DataGridView grid = Grid(screen);
                Assert.Equal(11, grid.Rows.Count);      // ten and the new-row line
                Assert.Equal("1;PERA;1", Cells(grid.Rows[0]));
                Assert.Equal("3;ZIKA;3", Cells(grid.Rows[2]));
                // Row 9 is an unused cashier: NN, an empty name and level 0.
                Assert.Equal("NN;;0", Cells(grid.Rows[9]));
            }
        }

        [Fact]
        public void Cashiers_write_back_what_the_grid_holds()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerCashiers screen = Open<ContainerCashiers>(register))
            {
                Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                Grid(screen).Rows[1].Cells[1].Value = "MIŠA ČEDA";    // the GP100 character table's letters
                Grid(screen).Rows[1].Cells[2].Value = "4";
                // The write is awaited through its caption, and the cashier-write message must be
                // among the boxes shown.
                Run(screen, "writeArticlesToolStripMenuItem", R.sUpisUspesan);
                Assert.Contains(R.sUpisOperatera, MessageBoxes.Shown);
                // The read-back proves the register stored the new name and level, while row 9
                // stays unused.
                Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                Assert.Equal("2;MIŠA ČEDA;4", Cells(Grid(screen).Rows[1]));
                Assert.Equal("NN;;0", Cells(Grid(screen).Rows[9]));
            }
        }

        [Fact]
        public void Cashiers_export_and_import_csv()
        {
            // GetTempFileName creates an empty file; the finally deletes it even when an assertion
            // fails.
            string file = Path.GetTempFileName();
            try
            {
                using (SimulatedRegister register = new SimulatedRegister("GP100"))
                using (ContainerCashiers screen = Open<ContainerCashiers>(register))
                {
                    Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                    // button8 exports. Its save dialog is answered with the temp file, which then
                    // holds a header line and one line per cashier.
                    FileDialogs.Answer(file, () => Ui.Get<Button>(screen, "button8").PerformClick());
                    string[] lines = File.ReadAllLines(file);
                    Assert.Equal(new[] { "CashierNumber;CashierName;CashierLevel", "1;PERA;1" }, new[] { lines[0], lines[1] });
                    // One header line plus ten cashiers gives 11 lines.
                    Assert.Equal(11, lines.Length);

                    // The file is replaced by a header and two cashiers; button7 imports it, and
                    // those two fill the grid's first two rows.
                    File.WriteAllLines(file, new[] { "CashierNumber;CashierName;CashierLevel", "4;LAZA;2", "5;STEVA;1" });
                    FileDialogs.Answer(file, () => Ui.Get<Button>(screen, "button7").PerformClick());
                    Assert.Contains(R.sImportFromCSVOK, MessageBoxes.Shown);
                    Assert.Equal("4;LAZA;2", Cells(Grid(screen).Rows[0]));
                    Assert.Equal("5;STEVA;1", Cells(Grid(screen).Rows[1]));
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Departments_read_names_and_prices()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerDepartments screen = Open<ContainerDepartments>(register))
            {
                Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                DataGridView grid = Grid(screen);
                // Eight rows, with no extra new-row line as the cashier grid has.
                Assert.Equal(8, grid.Rows.Count);
                Assert.Equal("1;HRANA;10.00", Cells(grid.Rows[0]));
                Assert.Equal("8;OSTALO;80.00", Cells(grid.Rows[7]));
            }
        }

        /// <summary>The names go back; a name over 18 characters stops the write with a message.</summary>
        [Fact]
        public void Departments_write_names_back()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerDepartments screen = Open<ContainerDepartments>(register))
            {
                Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                Grid(screen).Rows[0].Cells[1].Value = "PEČENJE";
                // 'SLATKISI I GRICKALICE' has 21 characters, over the 18 allowed.
                Grid(screen).Rows[7].Cells[1].Value = "SLATKISI I GRICKALICE";
                // Click is used instead of Run, because this write stops at the length message and
                // no caption is awaited.
                Click(screen, "writeArticlesToolStripMenuItem");
                // The length message is the only box shown; no write message follows it.
                Assert.Equal(new[] { R.sGreskaDuzinaOdeljenja }, MessageBoxes.Shown);

                Grid(screen).Rows[7].Cells[1].Value = "SLATKISI";
                Run(screen, "writeArticlesToolStripMenuItem", R.sUpisUspesan);
                Assert.Contains(R.sUpisOdeljenja, MessageBoxes.Shown);
                Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                // Row 0 keeps its price of 10.00 under the new name, and untouched row 1 reads as
                // before.
                Assert.Equal("1;PEČENJE;10.00", Cells(Grid(screen).Rows[0]));
                Assert.Equal("2;PICE;20.00", Cells(Grid(screen).Rows[1]));
                Assert.Equal("8;SLATKISI;80.00", Cells(Grid(screen).Rows[7]));
            }
        }

        [Fact]
        public void Departments_export_csv()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (SimulatedRegister register = new SimulatedRegister("GP100"))
                using (ContainerDepartments screen = Open<ContainerDepartments>(register))
                {
                    Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                    FileDialogs.Answer(file, () => Ui.Get<Button>(screen, "button8").PerformClick());
                    string[] lines = File.ReadAllLines(file);
                    // One header line plus eight departments gives 9 lines.
                    Assert.Equal(9, lines.Length);
                    Assert.Equal("Row;DepartmentName;Price", lines[0]);
                    Assert.Equal("8;OSTALO;80.00", lines[8]);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Journal_info_gives_the_receipt_range()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerJournal screen = Open<ContainerJournal>(register))
            {
                // The info command's caption contains the bill-to text. The two numeric boxes then
                // hold the register's first and last bill, 101 and 108.
                Run(screen, "writeArticlesToolStripMenuItem", R.sBrojRacunaDo);
                Assert.Equal(101, Ui.Get<NumericUpDown>(screen, "numericUpDown1").Value);
                Assert.Equal(108, Ui.Get<NumericUpDown>(screen, "numericUpDown2").Value);
            }
        }

        /// <summary>Every page of bills 101..108, items with their price and quantity, payments and
        /// cashier logs; a second read starts again at the first page.</summary>
        [Fact]
        public void Journal_reads_receipts_from_to()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerJournal screen = Open<ContainerJournal>(register))
            {
                Ui.Get<NumericUpDown>(screen, "numericUpDown1").Value = 101;
                Ui.Get<NumericUpDown>(screen, "numericUpDown2").Value = 108;
                // The read runs twice on the same screen; the second must start again at the first
                // page and give the same 30 rows.
                for (int read = 0; read < 2; read++)
                {
                    Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                    DataGridView grid = Grid(screen);
                    Assert.Equal(30, grid.Rows.Count);
                    Assert.StartsWith("PRIJAVA", Convert.ToString(grid.Rows[0].Cells[3].Value));
                    // Row 0 is the login record; its column 2 holds the cashier number.
                    Assert.Equal("1", Convert.ToString(grid.Rows[0].Cells[2].Value));     // the cashier who logged in
                    Assert.Equal("101;;;8600000000001;1;11.50;11.50;А", Cells(grid.Rows[1]));
                    // The rows read: bill, two empty cells, code, quantity, price, amount and a
                    // final letter. For 2.5 × 24.01 = 60.025 the amount is 60.02.
                    Assert.Equal("101;;;8600000000002;2.5;24.01;60.02;А", Cells(grid.Rows[2]));
                    // The payment line of bill 101 is paid by card, 71.52 = 11.50 + 60.02.
                    Assert.EndsWith(";;Kartica;;;71.52;", Cells(grid.Rows[3]));
                    // A storno of the first item appears in bill 104, on one of the later pages.
                    Assert.Contains(grid.Rows.Cast<DataGridViewRow>(), row => Cells(row) == "104;;;STORNO 8600000000001;1;11.50;11.50;А");
                }
            }
        }

        [Fact]
        public void Journal_export()
        {
            string file = Path.GetTempFileName();
            try
            {
                using (SimulatedRegister register = new SimulatedRegister("GP100"))
                using (ContainerJournal screen = Open<ContainerJournal>(register))
                {
                    Ui.Get<NumericUpDown>(screen, "numericUpDown1").Value = 101;
                    Ui.Get<NumericUpDown>(screen, "numericUpDown2").Value = 108;
                    Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                    // The export runs after a read, and the save dialog is answered with the temp
                    // file.
                    FileDialogs.Answer(file, () => Ui.Get<Button>(screen, "button8").PerformClick());
                    Assert.Contains(R.sExportToCSVOK, MessageBoxes.Shown);
                    string text = File.ReadAllText(file);
                    // The file holds text lines rather than grid cells: quantity x price, two
                    // tabs, then the amount; the last bill appears as 'BI: 108'.
                    Assert.Contains("2.5x 24.01\t\t60.02", text);
                    Assert.Contains("BI: 108", text);
                }
            }
            finally
            {
                File.Delete(file);
            }
        }

        /// <summary>Deletes only when the confirmation is answered Yes.</summary>
        [Fact]
        public void Journal_delete_after_confirmation()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerJournal screen = Open<ContainerJournal>(register))
            {
                Ui.Get<NumericUpDown>(screen, "numericUpDown1").Value = 101;
                Ui.Get<NumericUpDown>(screen, "numericUpDown2").Value = 108;
                // The reply answers the confirmation box. With No the delete stops there, so the
                // next read still finds all 30 rows.
                MessageBoxes.Reply = DialogResult.No;
                Click(screen, "delAllToolStripMenuItem");
                Assert.Equal(new[] { R.sPotvrdaSvihBrisanja }, MessageBoxes.Shown);
                Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                Assert.Equal(30, Grid(screen).Rows.Count);

                MessageBoxes.Reply = DialogResult.Yes;
                // With Yes the delete runs, and the read that follows finds no rows.
                Run(screen, "delAllToolStripMenuItem", R.sBrisanjeUspesano);
                Run(screen, "readArticlesToolStripMenuItem", R.sCitanjeUspesno);
                Assert.Equal(0, Grid(screen).Rows.Count);
            }
        }

        [Fact]
        public void Commands_while_the_port_is_closed_only_tell_so()
        {
            // No register is connected here. Instead of Open, the port is closed, a Communication
            // object is created if none exists and the model is set to GP100.
            RegisterPort.Close();
            if (Module.Instance.CommunicationObject == null)
                Module.Instance.CommunicationObject = new Communication();
            Module.Instance.ECRModel = ECRModel.GP100;
            MessageBoxes.Clear();
            using (ContainerCashiers cashiers = new ContainerCashiers())
            using (ContainerDepartments departments = new ContainerDepartments())
            using (ContainerJournal journal = new ContainerJournal())
            {
                Click(cashiers, "readArticlesToolStripMenuItem");
                Click(departments, "writeArticlesToolStripMenuItem");
                Click(journal, "readArticlesToolStripMenuItem");
                // Each of the three clicks shows the closed-port message once, and nothing else is
                // shown.
                Assert.Equal(new[] { R.sSerijskiPortZatvoren, R.sSerijskiPortZatvoren, R.sSerijskiPortZatvoren }, MessageBoxes.Shown);
            }
        }
    }
}
