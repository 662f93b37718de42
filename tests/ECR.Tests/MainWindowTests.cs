/*
 * Drives the main form as a user would, against a simulated register. Each test writes a full
 * settings set with Store before Start builds the form, because the menus come from the stored
 * model. Click presses a toolbar item found by its designer field name. Start and Click both pump
 * the message loop, so queued handlers finish before the asserts. Module.Instance and the recorded
 * MessageBoxes are shared by every test. The constructor and Dispose reset them, along with
 * RegisterPort, so no test sees an earlier test's open port or replies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ECR.Containers;
using EleCasRegCom;
using Shared;
using Xunit;

namespace ECR.Tests
{
    /// <summary>
    /// The main window as Program starts it: settings from the registry, its toolbar buttons and
    /// menus, against the simulated register.
    /// </summary>
    public class MainWindowTests : IDisposable
    {
        /// <summary>
        /// Holds the last form Start built, so Dispose can release it. A test that starts several
        /// forms disposes each earlier one itself before Start overwrites this field.
        /// </summary>
        private fMainForm form;

        /// <summary>
        /// Runs before every test. It empties the list of shown messages and closes any port left
        /// open. It creates a Communication object only when none is set yet.
        /// </summary>
        public MainWindowTests()
        {
            MessageBoxes.Clear();
            RegisterPort.Close();
            if (Module.Instance.CommunicationObject == null)
                Module.Instance.CommunicationObject = new Communication();
        }

        /// <summary>
        /// xUnit calls this after each test, even a failing one, so the port and form are released
        /// no matter how the asserts went.
        /// </summary>
        public void Dispose()
        {
            RegisterPort.Close();
            if (form != null)
                form.Dispose();
            // A second click drops the new screen without disposing it (AddContainer), so it stays
            // subscribed; the next tests' screens get a Communication object of their own.
            Module.Instance.CommunicationObject = new Communication();
        }

        /// <summary>
        /// Writes every serial, display and logging value, so the form never reads one left over
        /// from an earlier test or from the settings dialog. For example, the baud rate is always
        /// 9600 and the read wait is always 20. Only the model, port, register number and language
        /// vary between calls.
        /// </summary>
        private static void Store(string model, string port, string number = "1", string lang = "SerCyr")
        {
            RegistryEditor settings = new RegistryEditor();
            settings.WriteSettings(RegistryKeyName.ECRModel, model);
            settings.WriteSettings(RegistryKeyName.NumECR, number);
            settings.WriteSettings(RegistryKeyName.VAT, "0");
            settings.WriteSettings(RegistryKeyName.PortName, port);
            settings.WriteSettings(RegistryKeyName.BaudRate, "9600");
            settings.WriteSettings(RegistryKeyName.DataBits, "8");
            settings.WriteSettings(RegistryKeyName.StopBits, "One");
            settings.WriteSettings(RegistryKeyName.Parity, "None");
            settings.WriteSettings(RegistryKeyName.Handshake, "None");
            settings.WriteSettings(RegistryKeyName.SleepPeriod, "10");
            settings.WriteSettings(RegistryKeyName.ReadLoopWaitPeriod, "20");
            settings.WriteSettings(RegistryKeyName.Lang, lang);
            settings.WriteSettings(RegistryKeyName.Log, "0");
            settings.WriteSettings(RegistryKeyName.StatusVisible, "1");
            settings.CloseSettings();
        }

        /// <summary>
        /// Shows the form and pumps once so its startup handlers run. It replaces the form field,
        /// so the caller must dispose any earlier form first.
        /// </summary>
        private fMainForm Start()
        {
            form = new fMainForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        /// <summary>
        /// The item is a private designer field, reached by name through reflection. The pump
        /// afterwards lets the work the click queued reach the form before the test checks it.
        /// </summary>
        private void Click(string toolStripItem)
        {
            Ui.Get<ToolStripItem>(form, toolStripItem).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void StartsWithTheMenusOfTheStoredModel()
        {
            // The port need not exist, because this test only reads the menus built from the
            // stored model.
            Store("DP500", "/dev/ttyS0");
            Start();
            Assert.True(Ui.Get<ToolStripMenuItem>(form, "zaglaToolStripMenuItem").Available);
            Assert.False(Ui.Get<ToolStripMenuItem>(form, "odeljToolStripMenuItem").Available);
            Assert.Equal(Properties.Resources.sIzvestajArtikli, Ui.Get<ToolStripMenuItem>(form, "promeToolStripMenuItem").Text);
            // Disposed here because the next Start overwrites the field. The second form is
            // released by Dispose.
            form.Dispose();

            Store("GP100", "/dev/ttyS0");
            Start();
            Assert.False(Ui.Get<ToolStripMenuItem>(form, "zaglaToolStripMenuItem").Available);
            Assert.True(Ui.Get<ToolStripMenuItem>(form, "odeljToolStripMenuItem").Available);
            Assert.Equal(Properties.Resources.sJournalRacuni, Ui.Get<ToolStripMenuItem>(form, "promeToolStripMenuItem").Text);
        }

        [Fact]
        public void PortSettingsAreSavedAndUsedByTheNextConnect()
        {
            // The stored model MP55 and the unused port differ from what the dialog enters. So the
            // asserts below can only pass if the dialog's saved values, not Store's, reach the
            // connect.
            using (SimulatedRegister register = new SimulatedRegister("DP50D"))
            {
                Store("MP55", "/dev/ttyS0");
                Start();
                using (fPortSettings settings = new fPortSettings(true))
                {
                    settings.Show();
                    Ui.Get<ComboBox>(settings, "cbModel").Text = "DP50D";
                    Ui.Get<TextBox>(settings, "tbECRNumber").Text = "12";
                    Ui.Get<ComboBox>(settings, "cbPortName").Text = register.PortName;
                    Ui.Get<NumericUpDown>(settings, "nudReadLoopWaitPeriod").Value = 30;
                    Ui.Get<Button>(settings, "btnSave").PerformClick();
                }
                // The save reports success through a message box, recorded rather than shown.
                Assert.Contains(Properties.Resources.sParametriUspesnoSacuvani, MessageBoxes.Shown);

                Click("toolStripButton1");
                Assert.True(Module.Instance.SerialPort.IsOpen);
                Assert.Equal(register.PortName, Module.Instance.PortName);
                Assert.Equal("12", Module.Instance.ECRNumber);
                Assert.Equal(30, Module.Instance.ReadLoopWaitPeriod);
                // The register number "12" appears in the initialisation frame as the ASCII
                // characters '1' and '2' at bytes 4 and 5.
                Assert.Equal((byte)'1', Module.Instance.InitECR[4]);
                Assert.Equal((byte)'2', Module.Instance.InitECR[5]);
            }
        }

        [Fact]
        public void ConnectsAndDisconnectsLineProtocol()
        {
            using (SimulatedRegister register = new SimulatedRegister("DP500"))
            {
                Store("MP55", register.PortName);
                Start();
                // Set to an impossible value so the later check for 0 proves the connect wrote the
                // database size.
                Module.Instance.PluSize = -1;
                Click("toolStripButton1");
                // The title carries BaudRate 38400 although Store wrote 9600. The register also
                // reports DP500 while MP55 was stored, so the model in use comes from the
                // register.
                Assert.Equal("v2.8 Model: DP500 IBFM: АД012345 PIB: 101234567 Port: " + register.PortName + " BaudRate: 38400", form.Text);
                Assert.Equal(ECRModel.DP500, Module.Instance.ECRModel);
                Assert.Equal(Properties.Resources.sDisconnectECR, Ui.Get<ToolStripButton>(form, "toolStripButton1").Text);
                Assert.Equal(0, Module.Instance.PluSize);

                // The same button toggles between connecting and disconnecting. A second press
                // closes the port and restores the default title and the button text.
                Click("toolStripButton1");
                Assert.False(Module.Instance.SerialPort.IsOpen);
                Assert.Equal(Properties.Resources.sERKCOMMANDER, form.Text);
                Assert.Equal(Properties.Resources.sConnectECR, Ui.Get<ToolStripButton>(form, "toolStripButton1").Text);
            }
        }

        /// <summary>A register that leaves the receipt-format (database size) or the IBFM letters
        /// request unanswered: the connect completes, with database size 2, or with the title
        /// and the stored model as they were.</summary>
        [Theory]
        [InlineData("R5", 2, "v2.8 Model: DP500 IBFM: АД012345 PIB: 101234567 Port: ")]
        [InlineData("R18", 0, null)]
        public void ConnectsThoughAnIdentityRequestGoesUnanswered(string silent, int pluSize, string title)
        {
            // The options after the model name tell the simulator which single request to leave
            // unanswered.
            using (SimulatedRegister register = new SimulatedRegister("DP500", "--silent", silent))
            {
                Store("DP500", register.PortName);
                Start();
                Click("toolStripButton1");
                Assert.Equal(Properties.Resources.sDisconnectECR, Ui.Get<ToolStripButton>(form, "toolStripButton1").Text);
                Assert.Equal(pluSize, Module.Instance.PluSize);
                // A null title stands for the default caption. StartsWith is used because the port
                // name follows the text.
                Assert.StartsWith(title ?? Properties.Resources.sERKCOMMANDER, form.Text);
                Assert.Equal(ECRModel.DP500, Module.Instance.ECRModel);
            }
        }

        [Fact]
        public void ConnectsGP100AndFollowsItsStatusWord()
        {
            // Each status word is paired with the mode it must produce: 0x1B0 gives PrinterMode
            // and 0x100 gives ECRMode.
            foreach (KeyValuePair<string, GPMode> mode in new Dictionary<string, GPMode> { { "0x1B0", GPMode.PrinterMode }, { "0x100", GPMode.ECRMode } })
            {
                // A PIB shorter than nine characters is shown whole.
                string pib = mode.Value == GPMode.PrinterMode ? "101234567" : "1234";
                using (SimulatedRegister register = new SimulatedRegister("GP100", "--status-word", mode.Key, "--pib", pib))
                {
                    Store("GP100", register.PortName);
                    Start();
                    Click("toolStripButton1");
                    Assert.Contains("IBFM: ", form.Text);
                    Assert.Contains(" PIB: " + pib + " Port: ", form.Text);
                    Assert.Equal(mode.Value, Module.Instance.GPMode);
                    // Disconnects and disposes inside the loop, so the next register starts
                    // against a fresh form.
                    Click("toolStripButton1");
                    form.Dispose();
                }
            }
        }

        [Fact]
        public void EveryVisibleMenuItemOpensItsScreenOnce()
        {
            foreach (string model in new[] { "DP500", "GP100" })
            {
                Store(model, "/dev/ttyS0");
                Start();
                Panel screens = Ui.Get<SplitContainer>(form, "splitContainer1").Panel2;
                // ToList takes a snapshot of the available items from every drop-down button
                // before any click changes the window.
                foreach (ToolStripMenuItem item in Ui.Get<ToolStrip>(form, "toolStrip1").Items.OfType<ToolStripDropDownButton>()
                    .SelectMany(b => b.DropDownItems.OfType<ToolStripMenuItem>()).Where(i => i.Available).ToList())
                {
                    item.PerformClick();
                    // The test takes the first ContainerBase in Panel2 to be the screen this item
                    // just opened.
                    ContainerBase opened = screens.Controls.OfType<ContainerBase>().First();
                    int count = screens.Controls.Count;
                    item.PerformClick();
                    // The repeated click must keep both the same screen in front and the same
                    // number of controls.
                    Assert.Same(opened, screens.Controls.OfType<ContainerBase>().First());
                    Assert.Equal(count, screens.Controls.Count);
                }
                // The two models together must open more than five distinct screen types, so the
                // items don't all lead to one screen.
                Assert.True(screens.Controls.OfType<ContainerBase>().Select(c => c.GetType()).Distinct().Count() > 5);
                form.Dispose();
            }
        }

        [Fact]
        public void MissingPortOffersTheSettingsDialog()
        {
            Store("DP500", "/dev/ttyS_missing");
            Start();
            // Answers "No" when the form offers the port settings dialog, so the test stays on the
            // main window.
            MessageBoxes.Reply = DialogResult.No;
            Click("toolStripButton1");
            Assert.Contains(Properties.Resources.sGreskaParametriPortaNisuPodeseni, MessageBoxes.Shown);
            Assert.False(Module.Instance.SerialPort.IsOpen);
        }
    }
}
