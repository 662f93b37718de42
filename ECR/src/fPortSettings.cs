/*
 * Dialog that loads the stored register and port settings into a two-column table of labelled
 * inputs, checks the required fields and writes all of them back through RegistryEditor. The
 * constructor fills the port list from the ports present at that moment, can lock the six port
 * controls, and then loads the stored values. Every choice is a fixed list except the register
 * number and the two timings. The language and the two check boxes are kept as short codes, which
 * load and save translate in both directions.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using EleCasRegCom;

namespace ECR
{
    /// <summary>
    /// Shows and saves the register and serial port settings that fMainForm.ReadParameters reads.
    /// Every key is written on save, because a missing key makes the next read fail.
    /// </summary>
    public class fPortSettings : BaseForm
    {
        private System.ComponentModel.IContainer components = null;
        private TableLayoutPanel tableLayoutPanel1;
        private ComboBox cbModel;
        private TextBox tbECRNumber;
        private ComboBox cbVAT;
        private ComboBox cbPortName;
        private ComboBox cbBaudRate;
        private ComboBox cbDataBits;
        private ComboBox cbStopBits;
        private ComboBox cbParity;
        private ComboBox cbHandshake;
        private NumericUpDown nudSleepPeriod;
        private NumericUpDown nudReadLoopWaitPeriod;
        private ComboBox cbLang;
        private CheckBox chbLog;
        private CheckBox chbStatusVisible;
        private Button btnSave;
        private Button btnCancel;

        /// <param name="portSettingsEnabled">Whether the serial port settings can be changed.</param>
        public fPortSettings(bool portSettingsEnabled)
        {
            InitializeComponent();
            Text = ECR.Properties.Resources.sPodesavanjePorta;
            cbPortName.Items.AddRange(SerialPort.GetPortNames());
            // Locking only disables the controls: they are still loaded, and their values are
            // still written on save.
            foreach (Control c in new Control[] { cbPortName, cbBaudRate, cbDataBits, cbStopBits, cbParity, cbHandshake })
                c.Enabled = portSettingsEnabled;
            LoadSettings();
        }

        private void LoadSettings()
        {
            try
            {
                RegistryEditor registryEditor = new RegistryEditor();
                cbModel.Text = registryEditor.ReadSettings(RegistryKeyName.ECRModel);
                tbECRNumber.Text = registryEditor.ReadSettings(RegistryKeyName.NumECR);
                cbVAT.Text = registryEditor.ReadSettings(RegistryKeyName.VAT);
                cbPortName.Text = registryEditor.ReadSettings(RegistryKeyName.PortName);
                cbBaudRate.Text = registryEditor.ReadSettings(RegistryKeyName.BaudRate);
                cbDataBits.Text = registryEditor.ReadSettings(RegistryKeyName.DataBits);
                cbStopBits.Text = registryEditor.ReadSettings(RegistryKeyName.StopBits);
                cbParity.Text = registryEditor.ReadSettings(RegistryKeyName.Parity);
                cbHandshake.Text = registryEditor.ReadSettings(RegistryKeyName.Handshake);
                // A stored timing that is not an integer falls back to 10 or 50. NumericUpDown
                // throws on values outside 0 to 10000, which ends loading through the catch below.
                nudSleepPeriod.Value = ToNumber(registryEditor.ReadSettings(RegistryKeyName.SleepPeriod), 10);
                nudReadLoopWaitPeriod.Value = ToNumber(registryEditor.ReadSettings(RegistryKeyName.ReadLoopWaitPeriod), 50);
                // Only "SerCyr" selects Cyrillic. Any other stored value selects Latin, which is
                // saved back as "SerLat".
                cbLang.SelectedIndex = registryEditor.ReadSettings(RegistryKeyName.Lang) == "SerCyr" ? 0 : 1;
                chbLog.Checked = registryEditor.ReadSettings(RegistryKeyName.Log) == "1";
                // Logging is on only for "1", while the status option is on for every value except
                // "0", so an empty value shows the status option checked.
                chbStatusVisible.Checked = registryEditor.ReadSettings(RegistryKeyName.StatusVisible) != "0";
                registryEditor.CloseSettings();
            }
            catch (Exception ex)
            {
                // Any failed read ends loading here. Controls filled before it keep their values,
                // and the rest keep their initial state.
                MessageBox.Show(ECR.Properties.Resources.sGreskaPrilikomCitanjaReg, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                EventLogger.WriteInfoToFile(ECR.Properties.Resources.sGreskaPrilikomCitanjaReg + "  " + ex.Message, true);
            }
        }

        private static decimal ToNumber(string value, decimal defaultValue)
        {
            int number;
            // Text that is not an integer, including empty or null, gives the default: "25" gives
            // 25, and "abc" gives defaultValue.
            return int.TryParse(value, out number) ? number : defaultValue;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            // The VAT list, the timings, the language and the check boxes are not checked here, so
            // VAT may be saved empty.
            if (cbModel.Text == "" || tbECRNumber.Text == "" || cbPortName.Text == "" || cbBaudRate.Text == "" || cbDataBits.Text == "" ||
                cbStopBits.Text == "" || cbParity.Text == "" || cbHandshake.Text == "")
            {
                MessageBox.Show(ECR.Properties.Resources.sPoljaNeSmejuBitiPrazna, ECR.Properties.Resources.sUpozorenje, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            try
            {
                RegistryEditor registryEditor = new RegistryEditor();
                registryEditor.WriteSettings(RegistryKeyName.ECRModel, cbModel.Text);
                registryEditor.WriteSettings(RegistryKeyName.NumECR, tbECRNumber.Text);
                registryEditor.WriteSettings(RegistryKeyName.VAT, cbVAT.Text);
                registryEditor.WriteSettings(RegistryKeyName.PortName, cbPortName.Text);
                registryEditor.WriteSettings(RegistryKeyName.BaudRate, cbBaudRate.Text);
                registryEditor.WriteSettings(RegistryKeyName.DataBits, cbDataBits.Text);
                registryEditor.WriteSettings(RegistryKeyName.StopBits, cbStopBits.Text);
                registryEditor.WriteSettings(RegistryKeyName.Parity, cbParity.Text);
                registryEditor.WriteSettings(RegistryKeyName.Handshake, cbHandshake.Text);
                registryEditor.WriteSettings(RegistryKeyName.SleepPeriod, nudSleepPeriod.Value.ToString());
                registryEditor.WriteSettings(RegistryKeyName.ReadLoopWaitPeriod, nudReadLoopWaitPeriod.Value.ToString());
                // Writes the same codes that LoadSettings tests: index 0 becomes "SerCyr" and the
                // other index "SerLat", and each check box becomes "1" or "0".
                registryEditor.WriteSettings(RegistryKeyName.Lang, cbLang.SelectedIndex == 0 ? "SerCyr" : "SerLat");
                registryEditor.WriteSettings(RegistryKeyName.Log, chbLog.Checked ? "1" : "0");
                registryEditor.WriteSettings(RegistryKeyName.StatusVisible, chbStatusVisible.Checked ? "1" : "0");
                registryEditor.CloseSettings();
                MessageBox.Show(ECR.Properties.Resources.sParametriUspesnoSacuvani, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                // The dialog closes with OK only after every write has succeeded. On an exception
                // it stays open with the entered values.
                DialogResult = DialogResult.OK;
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ECR.Properties.Resources.sGreskaPrilikomSnimanjaReg, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                EventLogger.WriteInfoToFile(ECR.Properties.Resources.sGreskaPrilikomSnimanjaReg + "  " + ex.Message, true);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// DropDownList lets the user pick only listed items, so Text stays empty until an item is
        /// chosen, and the empty-field check on save catches that.
        /// </summary>
        private ComboBox NewList(params object[] items)
        {
            ComboBox comboBox = new ComboBox();
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.Items.AddRange(items);
            comboBox.Dock = DockStyle.Fill;
            return comboBox;
        }

        /// <summary>
        /// The panel has two columns and places controls in the order they are added, so each label
        /// and its control fill one row. The two buttons added last share the final row.
        /// </summary>
        private void AddRow(string caption, Control control)
        {
            Label label = new Label();
            label.Text = caption;
            label.AutoSize = true;
            label.Anchor = AnchorStyles.Left;
            tableLayoutPanel1.Controls.Add(label);
            tableLayoutPanel1.Controls.Add(control);
        }

        /// <summary>
        /// The on-screen row order follows the AddRow calls. cbPortName starts empty and is filled
        /// by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.cbModel = NewList("DP500", "DP50D", "MP55LD", "MP55", "GP100");
            this.tbECRNumber = new TextBox();
            this.cbVAT = NewList("0", "1", "2", "3", "4", "5", "6", "7", "8");
            this.cbPortName = NewList();
            this.cbBaudRate = NewList("2400", "4800", "9600", "19200", "38400", "57600", "115200");
            this.cbDataBits = NewList("7", "8");
            this.cbStopBits = NewList("One", "OnePointFive", "Two");
            this.cbParity = NewList(Enum.GetNames(typeof(Parity)));
            this.cbHandshake = NewList(Enum.GetNames(typeof(Handshake)));
            this.nudSleepPeriod = new NumericUpDown();
            this.nudReadLoopWaitPeriod = new NumericUpDown();
            this.cbLang = NewList("Ćirilica", "Latinica");
            this.chbLog = new CheckBox();
            this.chbStatusVisible = new CheckBox();
            this.btnSave = new Button();
            this.btnCancel = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Padding = new Padding(8);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tbECRNumber.Dock = DockStyle.Fill;
            this.nudSleepPeriod.Maximum = 10000;
            this.nudReadLoopWaitPeriod.Maximum = 10000;
            this.chbLog.Text = "";
            this.chbStatusVisible.Text = "";
            AddRow(ECR.Properties.Resources.sTipUredjaja, cbModel);
            AddRow(ECR.Properties.Resources.sECRnum, tbECRNumber);
            AddRow(ECR.Properties.Resources.sVAT, cbVAT);
            AddRow(ECR.Properties.Resources.sPortNameT, cbPortName);
            AddRow(ECR.Properties.Resources.sBaudRateT, cbBaudRate);
            AddRow(ECR.Properties.Resources.sDataBitsT, cbDataBits);
            AddRow(ECR.Properties.Resources.sStopBitsT, cbStopBits);
            AddRow(ECR.Properties.Resources.sParityT, cbParity);
            AddRow(ECR.Properties.Resources.sHandshakeT, cbHandshake);
            AddRow("Pauza petlje čitanja (ms)", nudSleepPeriod);
            AddRow("Čekanje odgovora (ms)", nudReadLoopWaitPeriod);
            AddRow("Pismo kase", cbLang);
            AddRow("Vođenje dnevnika", chbLog);
            AddRow("Prikaz grešaka pri čitanju", chbStatusVisible);
            // 
            // btnSave
            // 
            this.btnSave.Name = "btnSave";
            this.btnSave.Text = ECR.Properties.Resources.sSacuvaj;
            this.btnSave.Click += new EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = ECR.Properties.Resources.sOdustani;
            this.tableLayoutPanel1.Controls.Add(this.btnSave);
            this.tableLayoutPanel1.Controls.Add(this.btnCancel);
            // 
            // fPortSettings
            // 
            this.AcceptButton = this.btnSave;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(400, 420);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "fPortSettings";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
