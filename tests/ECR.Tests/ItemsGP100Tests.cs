using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ECR.Containers;
using EleCasRegCom;
using Shared;
using Xunit;
using R = ECR.Properties.Resources;

namespace ECR.Tests
{
    /// <summary>
    /// The GP100 articles screen against the simulated GP100 register, in both record layouts:
    /// status word 0x1B0 (printer mode, 48-byte records) and 0x1A0 (ECR mode, 42-byte records).
    /// The register is seeded with 12 articles HLEB, MLEKO 1L, … priced 11.50, 23.00, ….
    /// </summary>
    public class ItemsGP100Tests : IDisposable
    {
        private SimulatedRegister register;
        private Form host;
        private ContainerItemsGP100 screen;
        private DataGridView grid;
        private string dir = Path.Combine(Path.GetTempPath(), "itemsgp100-" + Guid.NewGuid().ToString("N"));

        private void Open(int statusWord)
        {
            register = new SimulatedRegister("GP100", "--status-word", "0x" + statusWord.ToString("X"));
            RegisterPort.OpenConnected(register);
            // As ConnectToECR sets it from the device status word.
            Module.Instance.GPMode = statusWord >= 0x1B0 ? GPMode.PrinterMode : GPMode.ECRMode;
            MessageBoxes.Clear();
            Directory.CreateDirectory(dir);
            host = new Form();
            screen = new ContainerItemsGP100();
            host.Controls.Add(screen);
            host.Show();
            grid = Ui.Get<DataGridView>(screen, "dataGridView1");
        }

        public void Dispose()
        {
            if (host != null)
                host.Dispose();
            if (register != null)
                register.Dispose();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private void Click(string item)
        {
            Ui.Get<ToolStripItem>(screen, item).PerformClick();
            Assert.True(Wait.Until(() => !Ui.Get<Button>(screen, "button9").Visible), Label);
        }

        private void Select(params int[] rows)
        {
            grid.ClearSelection();
            foreach (int i in rows)
                grid.Rows[i].Selected = true;
        }

        private string[] Row(int i)
        {
            return grid.Rows[i].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray();
        }

        private string Label
        {
            get { return Ui.Get<Label>(screen, "label1").Text; }
        }

        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void ReadAllReadsEveryPage(int statusWord)
        {
            Open(statusWord);
            Click("readArticlesToolStripMenuItem");

            Assert.Equal(13, grid.Rows.Count);
            Assert.Equal(new[] { statusWord >= 0x1B0 ? "2" : "", "MLEKO 1L", "8600000000002", "23.00", "3", "1", "2" }, Row(1));
            Assert.Contains(" 12. ", Label);
        }

        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void ReadSelectedRefreshesTheSelectedRows(int statusWord)
        {
            Open(statusWord);
            Click("readArticlesToolStripMenuItem");
            grid.Rows[2].Cells[1].Value = "X";
            grid.Rows[3].Cells[3].Value = "1.00";
            Select(2, 3);
            Click("writeArticlesToolStripMenuItem");

            Assert.Equal("JOGURT", grid.Rows[2].Cells[1].Value);
            Assert.Equal("46.00", grid.Rows[3].Cells[3].Value);
            Assert.Contains(" 2. ", Label);
        }

        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void WriteAllAndWriteSelectedReadBack(int statusWord)
        {
            Open(statusWord);
            Click("readArticlesToolStripMenuItem");
            grid.Rows[0].Cells[1].Value = "HLEB BELI";
            grid.Rows[11].Cells[3].Value = "99.90";
            Click("witeAllToolStripMenuItem");
            Assert.Contains(" 12. ", Label);
            grid.Rows[4].Cells[1].Value = "JAJA 30";
            Select(4);
            Click("writeSelToolStripMenuItem");
            Assert.Contains(" 1. ", Label);

            Click("readArticlesToolStripMenuItem");
            Assert.Equal(13, grid.Rows.Count);
            Assert.Equal("HLEB BELI", grid.Rows[0].Cells[1].Value);
            Assert.Equal("JAJA 30", grid.Rows[4].Cells[1].Value);
            Assert.Equal("99.90", grid.Rows[11].Cells[3].Value);
        }

        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void DeleteSelectedThenDeleteAll(int statusWord)
        {
            Open(statusWord);
            Click("readArticlesToolStripMenuItem");
            Select(0, 5);
            // Its menu item is hidden (CustomizeButtons); the screen offers the job through the handler.
            Ui.Call(screen, "DeleteSeleted");
            Assert.True(Wait.Until(() => !Ui.Get<Button>(screen, "button9").Visible), Label);
            Click("readArticlesToolStripMenuItem");
            Assert.Equal(11, grid.Rows.Count);
            Assert.DoesNotContain(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[1].Value == "HLEB" || (string)r.Cells[1].Value == "KAFA 200G");

            Click("delAllToolStripMenuItem");
            Click("readArticlesToolStripMenuItem");
            Assert.Equal(1, grid.Rows.Count);
        }
    }
}
