/*
 * Exercises the configuration screen and four report screens against the simulated line-protocol
 * register, without placing them in a form. Open connects the port, clears the recorded boxes and
 * creates the screen's handle. Read and Configuration click a command and poll until the caption,
 * the grid or a box shows that it ended. Export saves through button8 to a temporary CSV and reads
 * it back in code page 1250. Each test disposes its register and screen through using blocks; the
 * closed-port test instead disposes the register right after connecting.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using ECR.Containers;
using EleCasRegCom;
using Shared;
using Xunit;
using R = ECR.Properties.Resources;

namespace ECR.Tests
{
    /// <summary>
    /// The configuration screen and the four report screens against the simulated line-protocol
    /// register (configuration 1;0;0;1;0;1;1;0;5;4; sales of PLU 1, 2 and 5; groups and stands 1
    /// and 2 with sales).
    /// </summary>
    public class LineReportsTests
    {
        private static T Open<T>(SimulatedRegister register) where T : ContainerBase, new()
        {
            RegisterPort.OpenConnected(register);
            MessageBoxes.Clear();
            T screen = new T();
            // Reading Handle creates the screen's window handle although no form ever shows it.
            IntPtr handle = screen.Handle;
            return screen;
        }

        private static DataGridView Grid(ContainerBase screen)
        {
            return Ui.Get<DataGridView>(screen, "dataGridView1");
        }

        private static string[] Rows(ContainerBase screen)
        {
            // Cells are joined with ';', the same shape as the exported lines, so grid rows and
            // CSV lines can be compared directly.
            return Grid(screen).Rows.Cast<DataGridViewRow>()
                .Select(row => string.Join(";", row.Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)))).ToArray();
        }

        private static string Values(ContainerConfiguration screen)
        {
            // Only the value column is taken. Ten empty configuration rows give nine separators,
            // ";;;;;;;;;", which is what the read waits to change.
            return string.Join(";", Grid(screen).Rows.Cast<DataGridViewRow>().Select(row => Convert.ToString(row.Cells[1].Value)));
        }

        /// <summary>Clicks the report's read button, waits for the caption to tell its end and draws the rows.</summary>
        private static string[] Read(ContainerBase screen)
        {
            Label label = Ui.Get<Label>(screen, "label1");
            Ui.Get<Button>(screen, "button1").PerformClick();
            // The caption is the failure message, so a read that stops early shows where it
            // stopped.
            Assert.True(Wait.Until(() => label.Text.EndsWith(R.sCitanjeUspesno)), label.Text);
            Ui.Draw(screen);
            return Rows(screen);
        }

        /// <summary>Clicks the configuration's read (or write) item and waits for the grid (or a box).</summary>
        private static void Configuration(ContainerConfiguration screen, string item, Func<bool> done)
        {
            Ui.Get<ToolStripMenuItem>(screen, item).PerformClick();
            Assert.True(Wait.Until(done));
        }

        private static string[] Export(ContainerBase screen)
        {
            // GetTempFileName creates the file; finally deletes it even when an assertion fails.
            string file = Path.GetTempFileName();
            try
            {
                FileDialogs.Answer(file, () => Ui.Get<Button>(screen, "button8").PerformClick());
                Assert.Contains(R.sExportToCSVOK, MessageBoxes.Shown);
                return File.ReadAllLines(file, Encoding.GetEncoding(1250));    // the export's code page for Latin
            }
            finally
            {
                File.Delete(file);
            }
        }

        [Fact]
        public void Configuration_reads_writes_back_and_exports()
        {
            using (SimulatedRegister register = new SimulatedRegister("DP500"))
            using (ContainerConfiguration screen = Open<ContainerConfiguration>(register))
            {
                Configuration(screen, "readArticlesToolStripMenuItem", () => Values(screen) != ";;;;;;;;;");
                // Row 8 is the auto-off setting, holding 5 as read.
                Assert.Equal("1;0;0;1;0;1;1;0;5;4", Values(screen));
                Assert.Equal(R.sAutoOff + ";5", Rows(screen)[8]);

                Grid(screen).Rows[1].Cells[1].Value = "1";
                Grid(screen).Rows[8].Cells[1].Value = "7";
                Configuration(screen, "writeArticlesToolStripMenuItem", () => MessageBoxes.Shown.Length > 0);
                Assert.Equal(new[] { R.sInsertOKConfig }, MessageBoxes.Shown);
                // Row 8 is blanked before the second read, so the ";7;4" ending the wait must come
                // from the register and not from the edited cell.
                Grid(screen).Rows[8].Cells[1].Value = "";
                Configuration(screen, "readArticlesToolStripMenuItem", () => Values(screen).EndsWith(";7;4"));
                Assert.Equal("1;1;0;1;0;1;1;0;7;4", Values(screen));

                string[] csv = Export(screen);
                Assert.Equal(new[] { "Description;Value", R.sPrintOperatorsName + ";1" }, csv.Take(2));
                // The header plus the ten configuration rows make 11 lines.
                Assert.Equal(11, csv.Length);
            }
        }

        /// <summary>A value out of its range ('9' scales type): the register answers E and keeps its configuration.</summary>
        [Fact]
        public void Configuration_the_register_refuses_is_told_and_not_kept()
        {
            using (SimulatedRegister register = new SimulatedRegister("MP55"))
            using (ContainerConfiguration screen = Open<ContainerConfiguration>(register))
            {
                Configuration(screen, "readArticlesToolStripMenuItem", () => Values(screen) != ";;;;;;;;;");
                Grid(screen).Rows[7].Cells[1].Value = "9";
                Configuration(screen, "writeArticlesToolStripMenuItem", () => MessageBoxes.Shown.Length > 0);
                Assert.Equal(new[] { R.sGreskaBadInsertConfig }, MessageBoxes.Shown);
                // The wait succeeds only if the register still holds its original ten values,
                // which proves the refused '9' was not kept.
                Configuration(screen, "readArticlesToolStripMenuItem", () => Values(screen) == "1;0;0;1;0;1;1;0;5;4");
            }
        }

        [Fact]
        public void ItemsReport_reads_the_sold_items_and_exports()
        {
            using (SimulatedRegister register = new SimulatedRegister("DP50D"))
            using (ContainerItemsReport screen = Open<ContainerItemsReport>(register))
            {
                // Each row is PLU;quantity;amount, and the export adds only a header.
                Assert.Equal(new[] { "1;3;135.00", "2;2;199.80", "5;1;120.00" }, Read(screen));
                Assert.Equal(new[] { "PLU;Quantity;Amount", "1;3;135.00", "2;2;199.80", "5;1;120.00" }, Export(screen));
            }
        }

        [Fact]
        public void ItemReportDetail_reads_each_item_beside_its_sales_and_exports()
        {
            using (SimulatedRegister register = new SimulatedRegister("DP500"))
            using (ContainerItemReportDetail screen = Open<ContainerItemReportDetail>(register))
            {
                string[] rows = Read(screen);
                // Each row pairs an item's data with its sales quantity and amount. PLU 5 has no
                // barcode, so its field is empty.
                Assert.Equal(new[] { "1;HLEB;1;8600001000010;45.00;0;1;1;3;135.00", "2;MLEKO;1;8600002000026;99.90;0;1;1;2;199.80",
                    "5;SOK;2;;120.00;0;2;2;1;120.00" }, rows);
                Assert.Equal(new[] { "PLU;Item;VAT;Barcode;Price;PriceType;Stand;Group;Quantity;Amount" }.Concat(rows), Export(screen));
            }
        }

        [Fact]
        public void GroupsReport_reads_the_ten_groups_and_exports()
        {
            using (SimulatedRegister register = new SimulatedRegister("DP50"))
            using (ContainerGroupsReport screen = Open<ContainerGroupsReport>(register))
            {
                string[] rows = Read(screen);
                Assert.Equal(10, rows.Length);
                // All ten groups are listed, unsold ones with 0 and 0.00. Group 1 holds PLU 1 and
                // 2 from the detail report: 3 + 2 = 5 items and 135.00 + 199.80 = 334.80. Group 2
                // holds PLU 5 at 120.00.
                Assert.Equal(new[] { "1;5;334.80", "2;1;120.00", "3;0;0.00" }, rows.Take(3));
                Assert.Equal("10;0;0.00", rows[9]);
                Assert.Equal(new[] { "Group;Quantity;Amount" }.Concat(rows), Export(screen));
            }
        }

        /// <summary>Seven stands on DP500 and MP55LD, four on the other models.</summary>
        [Fact]
        public void StandsReport_reads_the_models_stands_and_exports()
        {
            using (SimulatedRegister register = new SimulatedRegister("MP55LD"))
            using (ContainerStandsReport screen = Open<ContainerStandsReport>(register))
            {
                string[] rows = Read(screen);
                // MP55LD lists seven stands and DP50D four; the extra stands carry zeros.
                Assert.Equal(new[] { "1;5;334.80", "2;1;120.00", "3;0;0.00", "4;0;0.00", "5;0;0.00", "6;0;0.00", "7;0;0.00" }, rows);
                Assert.Equal(new[] { "Stand;Quantity;Amount" }.Concat(rows), Export(screen));
            }
            using (SimulatedRegister register = new SimulatedRegister("DP50D"))
            using (ContainerStandsReport screen = Open<ContainerStandsReport>(register))
                Assert.Equal(new[] { "1;5;334.80", "2;1;120.00", "3;0;0.00", "4;0;0.00" }, Read(screen));
        }

        [Fact]
        public void Reads_while_the_port_is_closed_only_tell_so()
        {
            // The using block disposes the register right after connecting, which leaves the port
            // closed, as asserted next.
            using (SimulatedRegister register = new SimulatedRegister("DP500"))
                RegisterPort.OpenConnected(register);
            Assert.False(Module.Instance.SerialPort.IsOpen);
            ContainerBase[] screens = { new ContainerConfiguration(), new ContainerItemsReport(), new ContainerItemReportDetail(), new ContainerGroupsReport(), new ContainerStandsReport() };
            foreach (ContainerBase screen in screens)
            {
                MessageBoxes.Clear();
                if (screen is ContainerConfiguration)
                    Ui.Get<ToolStripMenuItem>(screen, "readArticlesToolStripMenuItem").PerformClick();
                else
                    Ui.Get<Button>(screen, "button1").PerformClick();
                // Each screen's read stops at the closed-port box and shows nothing else.
                Assert.True(Wait.Until(() => MessageBoxes.Shown.Length > 0));
                Assert.Equal(new[] { R.sSerijskiPortZatvoren }, MessageBoxes.Shown);
                screen.Dispose();
            }
        }
    }
}
