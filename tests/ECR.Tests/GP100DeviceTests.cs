/*
 * Drives four GP100 device screens the way a user would. Each test starts a simulated GP100
 * register, connects the port to it and creates the screen, then clicks menu items or buttons and
 * reads the grids back. Click waits for the screen's caption to report that a command ended, then
 * for the library's worker thread to finish, so two commands never overlap. Expected captions are
 * looked up in the application's own resources, so they match whatever language the screens use.
 */
using System;
using System.Linq;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using ECR.Containers;
using EleCasRegCom;
using Shared;
using Xunit;

namespace ECR.Tests
{
    /// <summary>
    /// The GP100 device screens (parameters, advertisement and header, GPRS, memory) against the
    /// simulated GP100 register, clicked as a user does.
    /// </summary>
    public class GP100DeviceTests
    {
        /// <summary>
        /// The application's resources are loaded from ContainerBase's assembly, so the tests
        /// compare against the same texts the screens show.
        /// </summary>
        private static readonly ResourceManager Strings = new ResourceManager("ECR.Properties.Resources", typeof(ContainerBase).Assembly);

        private static string R(string name)
        {
            // Looks the string up by name under the current UI culture.
            return Strings.GetString(name);
        }

        private static T Open<T>(SimulatedRegister register) where T : ContainerBase, new()
        {
            RegisterPort.OpenConnected(register);
            T screen = new T();
            // Reading Handle creates the form's window and controls without showing the screen;
            // the value itself is not used.
            IntPtr handle = screen.Handle;
            return screen;
        }

        /// <summary>Clicks a button or menu item of the screen and waits until its caption ends with
        /// the text and the library's worker has ended.</summary>
        private static void Click(ContainerBase screen, string control, string endsWith)
        {
            // Menu entries are ToolStripItems; any other control name is treated as a Button.
            object item = Ui.Get<object>(screen, control);
            if (item is ToolStripItem)
                ((ToolStripItem)item).PerformClick();
            else
                ((Button)item).PerformClick();
            // label1 is the caption where the screen reports a command's outcome; on timeout the
            // assertion message shows its current text.
            Label caption = Ui.Get<Label>(screen, "label1");
            Assert.True(Wait.Until(() => caption.Text.EndsWith(endsWith)), caption.Text);
            // The command runs on the library's tWorker thread. Waiting for that thread to end
            // keeps the next click from starting while a command is still running. A null field
            // means no worker was started.
            Assert.True(Wait.Until(() =>
            {
                Thread worker = Ui.Get<Thread>(Module.Instance.CommunicationObject, "tWorker");
                return worker == null || !worker.IsAlive;
            }));
        }

        /// <summary>
        /// Rows are read after Ui.Draw, in grid order; a null cell value becomes an empty string
        /// through Convert.ToString.
        /// </summary>
        private static string[] Column(ContainerBase screen, string grid, int column)
        {
            Ui.Draw(screen);
            return Ui.Get<DataGridView>(screen, grid).Rows.Cast<DataGridViewRow>().Select(r => Convert.ToString(r.Cells[column].Value)).ToArray();
        }

        /// <summary>
        /// Reads the sixteen parameters, changes the first and the last, writes them, clears the
        /// grid and reads them again; then prints and reads the register's clock.
        /// </summary>
        [Fact]
        public void ParametersReadWritePrintAndClock()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerParameters screen = Open<ContainerParameters>(register))
            {
                Click(screen, "readArticlesToolStripMenuItem", R("sCitanjeUspesno"));
                // These are the values the simulated GP100 starts with, taken from column 1 of the
                // sixteen rows.
                Assert.Equal(new[] { "1", "2", "0", "0", "3", "1", "0", "5", "0", "0", "1", "0", "0", "15", "0", "1" }, Column(screen, "dataGridView1", 1));

                DataGridView grid = Ui.Get<DataGridView>(screen, "dataGridView1");
                grid.Rows[0].Cells[1].Value = "4";
                grid.Rows[15].Cells[1].Value = "9";
                Click(screen, "writeArticlesToolStripMenuItem", R("sParametriUspesnoSacuvani"));
                // With the grid emptied, the values after the second read can only have come from
                // the register.
                grid.Rows.Clear();
                Click(screen, "readArticlesToolStripMenuItem", R("sCitanjeUspesno"));
                // Only rows 0 and 15 differ from the first read, now 4 and 9, so the write changed
                // nothing else.
                Assert.Equal(new[] { "4", "2", "0", "0", "3", "1", "0", "5", "0", "0", "1", "0", "0", "15", "0", "9" }, Column(screen, "dataGridView1", 1));

                Click(screen, "button5", R("sPrintingFinished"));
                // After button6 the caption ends with the parameters text, and label2 holds the
                // register's date and time as day.month.year hours:minutes:seconds.
                Click(screen, "button6", R("sParameters"));
                Assert.Equal(R("sDateTimeECR") + ": 15.03.2024 10:30:00", Ui.Get<Label>(screen, "label2").Text);
            }
        }

        /// <summary>
        /// Reads the advertisement and header lines, edits both grids, runs both write commands,
        /// then reads back.
        /// </summary>
        [Fact]
        public void AdvertisementAndHeaderReadAndWrite()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerAdvertisement screen = Open<ContainerAdvertisement>(register))
            {
                Click(screen, "readArticlesToolStripMenuItem", R("sCitanjeUspesno"));
                // Both read commands end with the read-success caption before the two grids are
                // checked.
                Click(screen, "writeArticlesToolStripMenuItem", R("sCitanjeUspesno"));
                // Each grid has eight lines: column 0 holds a one-letter attribute and column 1
                // holds the text.
                Assert.Equal(new[] { "F", "B", "F", "F", "F", "F", "F", "F" }, Column(screen, "dataGridView1", 0));
                Assert.Equal(new[] { "HVALA NA POSETI", "DOBRODOSLI", "", "", "", "", "", "" }, Column(screen, "dataGridView1", 1));
                Assert.Equal(new[] { "B", "R", "F", "F", "F", "F", "F", "F" }, Column(screen, "dataGridView2", 0));
                Assert.Equal("PRODAVNICA PRIMER", Column(screen, "dataGridView2", 1)[0]);

                DataGridView advertisement = Ui.Get<DataGridView>(screen, "dataGridView1");
                DataGridView header = Ui.Get<DataGridView>(screen, "dataGridView2");
                advertisement.Rows[7].Cells[0].Value = "R";
                advertisement.Rows[7].Cells[1].Value = "AKCIJA SVAKI DAN DO 20H";
                header.Rows[0].Cells[0].Value = "F";
                header.Rows[3].Cells[1].Value = "NOVI SAD";
                Click(screen, "witeAllToolStripMenuItem", R("sUpisUspesan"));
                Click(screen, "writeSelToolStripMenuItem", R("sUpisUspesan"));
                // The edited texts are blanked, so the reads that follow must fill them in again
                // from the register.
                advertisement.Rows[7].Cells[1].Value = header.Rows[3].Cells[1].Value = "";
                Click(screen, "readArticlesToolStripMenuItem", R("sCitanjeUspesno"));
                Click(screen, "writeArticlesToolStripMenuItem", R("sCitanjeUspesno"));
                Assert.Equal("R", Column(screen, "dataGridView1", 0)[7]);
                // The text comes back cut to 18 characters: 'AKCIJA SVAKI DAN DO 20H' has 23, and
                // the first 18 end after 'D'.
                Assert.Equal("AKCIJA SVAKI DAN D", Column(screen, "dataGridView1", 1)[7]);
                Assert.Equal("HVALA NA POSETI", Column(screen, "dataGridView1", 1)[0]);
                Assert.Equal(new[] { "F", "R", "F", "F", "F", "F", "F", "F" }, Column(screen, "dataGridView2", 0));
                Assert.Equal(new[] { "PRODAVNICA PRIMER", "BULEVAR 1", "11000 BEOGRAD", "NOVI SAD", "", "", "", "" }, Column(screen, "dataGridView2", 1));
            }
        }

        /// <summary>
        /// Reads the modem status, then runs the four print commands and the three reset commands;
        /// each reset's caption joins the reset's name and the success text with ': '.
        /// </summary>
        [Fact]
        public void GprsModemStatusPrintsAndResets()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerGPRS screen = Open<ContainerGPRS>(register))
            {
                Click(screen, "button1", R("sCitanjeUspesno"));
                // Ten status values of the simulated modem, taken from column 1 in row order.
                Assert.Equal(new[] { "356938035643809", "MTS", "10.0.0.15", "GPRS ONLINE", "23", "160", "1", "0", "1", "1" }, Column(screen, "dataGridView1", 1));

                foreach (string print in new[] { "witeAllToolStripMenuItem", "writeSelToolStripMenuItem", "printSettingsUserToolStripMenuItem", "printStateUserToolStripMenuItem" })
                    Click(screen, print, R("sPrintingFinished"));
                Click(screen, "delAllToolStripMenuItem", R("sGprsReset") + ": " + R("sKomadaUspesnoIzvrsena"));
                Click(screen, "delSelToolStripMenuItem", R("sResetUkomande") + ": " + R("sKomadaUspesnoIzvrsena"));
                Click(screen, "resetPUToolStripMenuItem", R("sResetPUkomande") + ": " + R("sKomadaUspesnoIzvrsena"));
            }
        }

        /// <summary>
        /// Reads both memory grids, then runs the two resets behind button5 and button6.
        /// </summary>
        [Fact]
        public void MemoryStatusesAndResets()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerMemory screen = Open<ContainerMemory>(register))
            {
                Click(screen, "readArticlesToolStripMenuItem", R("sCitanjeUspesno"));
                Assert.Equal(new[] { "0", "1", "0", "0", "01.02.2024 08:00:00", "14.03.2024 21:00:00", "AB123456", "101234567" }, Column(screen, "dataGridView1", 1));
                // The last two rows are named IBFM and PIB and hold AB123456 and 101234567.
                Assert.Equal(new[] { "IBFM", "PIB" }, Column(screen, "dataGridView1", 0).Skip(6));
                Click(screen, "writeArticlesToolStripMenuItem", R("sCitanjeUspesno"));
                // The second read fills dataGridView2 with nine counters in column 1.
                Assert.Equal(new[] { "432", "0", "0", "0", "0", "0", "0", "108", "42" }, Column(screen, "dataGridView2", 1));

                Click(screen, "button5", R("sResetP") + ": " + R("sKomadaUspesnoIzvrsena"));
                Click(screen, "button6", R("sResetC") + ": " + R("sKomadaUspesnoIzvrsena"));
            }
        }

        /// <summary>A command while the port is closed only tells so; a register without advertisement
        /// lines answers ADVERTISEMENT_NOT_DEFINED, which the screen shows.</summary>
        [Fact]
        public void PortClosedAndNoAdvertisement()
        {
            using (SimulatedRegister register = new SimulatedRegister("GP100"))
            using (ContainerAdvertisement screen = Open<ContainerAdvertisement>(register))
            {
                // With the port closed the click is made directly, because no command runs and no
                // caption is awaited; the only message shown is the closed-port one.
                RegisterPort.Close();
                MessageBoxes.Clear();
                Ui.Get<ToolStripItem>(screen, "readArticlesToolStripMenuItem").PerformClick();
                Assert.Equal(new[] { R("sSerijskiPortZatvoren") }, MessageBoxes.Shown);

                // The write-all runs before any successful read in this test, so the grid it sends
                // was never filled; the read that follows ends with the advertisement caption and
                // AdvertisementNotDefined.
                RegisterPort.OpenConnected(register);
                Click(screen, "witeAllToolStripMenuItem", R("sUpisUspesan"));
                Click(screen, "readArticlesToolStripMenuItem", R("sReklamnePoruke") + " -> AdvertisementNotDefined");
            }
        }
    }
}
