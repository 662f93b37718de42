/*
 * Serves the GP100 modem screen: one status read, four print commands and three GPRS resets, each
 * mapped from a button or menu item to a single Send call with its command bytes, command type and
 * caption text. Send checks only the serial port, sets the caption and starts the request. The
 * reply comes back through CommunicationObject_ResponseRecived, which on the UI thread fills the
 * grid for a status read, reports that printing finished, or appends the reset verdict to the
 * caption Send left. The two added print items and the extra reset item are created here and
 * placed in the inherited split-button menus.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EleCasRegCom;
using GP100 = EleCasRegCom.GP100;

namespace ECR.Containers
{
    /// <summary>
    /// GP100 modem: reads the modem status into the grid (the ten values the library reports, in
    /// its order), prints the GPRS settings and states on the register and resets the GPRS
    /// connections, showing the register's verdict.
    /// </summary>
    public class ContainerGPRS : ContainerBase
    {
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn Description;
        private DataGridViewTextBoxColumn Value;
        /// <summary>
        /// These three items are added to the inherited split-button menus in InitializeComponent.
        /// </summary>
        private ToolStripMenuItem printSettingsUserToolStripMenuItem;
        private ToolStripMenuItem printStateUserToolStripMenuItem;
        private ToolStripMenuItem resetPUToolStripMenuItem;
        private System.ComponentModel.IContainer components = null;

        public ContainerGPRS()
        {
            InitializeComponent();
            label1.Text += ECR.Properties.Resources.sGprs;
            Localization();
            CustomizeButtons();
        }

        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sDescription;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sVrednost;
        }

        /// <summary>
        /// button1 reads the modem status, splitButton2 holds the four prints and splitButton3
        /// the three resets.
        /// </summary>
        private void CustomizeButtons()
        {
            button1.Text = ECR.Properties.Resources.sProcitaj;
            button1.Visible = true;
            // The read runs from button1, so the first split button is hidden.
            splitButton1.Visible = false;
            splitButton2.Text = ECR.Properties.Resources.sKomandePrint;
            witeAllToolStripMenuItem.Text = ECR.Properties.Resources.sPrintGPRSSettings;
            writeSelToolStripMenuItem.Text = ECR.Properties.Resources.sPrintGPRSState;
            printSettingsUserToolStripMenuItem.Text = ECR.Properties.Resources.sPrintGPRSSettingsUser;
            printStateUserToolStripMenuItem.Text = ECR.Properties.Resources.sPrintGPRSStateUser;
            splitButton3.Text = ECR.Properties.Resources.sResetModema;
            delAllToolStripMenuItem.Text = ECR.Properties.Resources.sGprsReset;
            delSelToolStripMenuItem.Text = ECR.Properties.Resources.sResetUkomande;
            resetPUToolStripMenuItem.Text = ECR.Properties.Resources.sResetPUkomande;
            button7.Visible = false;
            button8.Visible = false;
        }

        /// <summary>
        /// Sends one request; the reply comes back through the response event.
        /// </summary>
        private void Send(byte[] command, CommandType type, string action)
        {
            // Only the port is checked; no register model is checked before sending.
            if (Module.Instance.SerialPort.IsOpen)
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    // Set before sending so that a reset verdict can later be appended with +=,
                    // giving "<sGprs> -> <action>: <verdict>".
                    label1.Text = ECR.Properties.Resources.sGprs + " -> " + action;
                    // Every status except ECRBusy, failures included, marks the request as pending
                    // and shows button9; a busy register leaves button9 hidden.
                    if (Module.Instance.CommunicationObject.SendReadNewSP(command, type) != Status.ECRBusy)
                    {
                        Module.Instance.LastLabelText = ECR.Properties.Resources.sGprs;
                        button9.Visible = true;
                    }
                }
                catch (Exception ex)
                {
                    Cursor = Cursors.Default;
                    MessageBox.Show(ECR.Properties.Resources.sGreskaRead + " " + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Restores the cursor on both the normal and the exception path, while the reply
                // may still be outstanding.
                Cursor = Cursors.Default;
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        protected override void ReadAll()
        {
            Send(GP100.CommandBytes.READ_MODEM_STATUS, CommandType.ReadModemStatus, ECR.Properties.Resources.sCitanje);
        }

        protected override void WriteAll()
        {
            // All four print commands share CommandType.PrintSettingsCommand, so the handler
            // cannot tell their replies apart.
            Send(GP100.CommandBytes.PRINT_GPRS_SETTINGS, CommandType.PrintSettingsCommand, ECR.Properties.Resources.sPrintGPRSSettings);
        }

        protected override void WriteSelected()
        {
            Send(GP100.CommandBytes.PRINT_GPRS_STATE, CommandType.PrintSettingsCommand, ECR.Properties.Resources.sPrintGPRSState);
        }

        private void printSettingsUserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Send(GP100.CommandBytes.PRINT_GPRS_SETTINGS_USER, CommandType.PrintSettingsCommand, ECR.Properties.Resources.sPrintGPRSSettingsUser);
        }

        private void printStateUserToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Send(GP100.CommandBytes.PRINT_GPRS_STATE_USER, CommandType.PrintSettingsCommand, ECR.Properties.Resources.sPrintGPRSStateUser);
        }

        protected override void DeleteAllNo()
        {
            // Opens the reset menu instead of running a reset, so a reset is started only from one
            // of its three items.
            splitButton3.ShowMenu();
        }

        protected override void DeleteAll()
        {
            Send(GP100.CommandBytes.RESET_GPRS, CommandType.GPRSReset, ECR.Properties.Resources.sGprsReset);
        }

        protected override void DeleteSeleted()
        {
            Send(GP100.CommandBytes.RESET_GPRS_U_COMMAND, CommandType.GPRSResetUserCmmand, ECR.Properties.Resources.sResetUkomande);
        }

        private void resetPUToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Send(GP100.CommandBytes.RESET_GPRS_PU_COMMAND, CommandType.GPRSResetPUComand, ECR.Properties.Resources.sResetPUkomande);
        }

        /// <summary>
        /// The library's reset verdict is "OK", "Jumper" (service jumper set) or "NotOK"; it is
        /// added to the caption the reset set.
        /// </summary>
        protected override void CommunicationObject_ResponseRecived(object sender, RREventArgs e)
        {
            // Replies of any other type are ignored by this screen.
            if (e.CommandType == CommandType.ReadModemStatus || e.CommandType == CommandType.PrintSettingsCommand ||
                e.CommandType == CommandType.GPRSReset || e.CommandType == CommandType.GPRSResetUserCmmand || e.CommandType == CommandType.GPRSResetPUComand)
            {
                try
                {
                    // Invoke throws InvalidOperationException when the screen has no window
                    // handle, e.g. after it was closed; the catch below then drops the reply.
                    this.Invoke((MethodInvoker)(() =>
                    {
                        // No CommandStatus check is made in this handler: button9 is hidden for
                        // every handled reply, a read always replaces the grid, and a reset
                        // verdict other than "OK" or "Jumper" shows the error text.
                        button9.Visible = false;
                        if (e.CommandType == CommandType.ReadModemStatus)
                        {
                            // Each status read replaces all rows; every field from splitting on
                            // ';', empty ones included, becomes a row numbered from 1, e.g. "a;b;"
                            // gives rows 1 "a", 2 "b" and 3 "".
                            dataGridView1.Rows.Clear();
                            string[] values = e.RecievedString.Split(';');
                            for (int i = 0; i < values.Length; i++)
                                dataGridView1.Rows.Add((i + 1).ToString(), values[i]);
                            label1.Text = ECR.Properties.Resources.sGprs + " -> " + ECR.Properties.Resources.sCitanjeUspesno;
                        }
                        else if (e.CommandType == CommandType.PrintSettingsCommand)
                            label1.Text = ECR.Properties.Resources.sGprs + " -> " + ECR.Properties.Resources.sPrintingFinished;
                        else if (e.RecievedString == "OK")
                            label1.Text += ": " + ECR.Properties.Resources.sKomadaUspesnoIzvrsena;
                        else if (e.RecievedString == "Jumper")
                            label1.Text += ": " + ECR.Properties.Resources.sServisniJumper;
                        else
                            label1.Text += ": " + ECR.Properties.Resources.sGreska;
                    }));
                }
                catch (InvalidOperationException)
                {
                }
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

        /// <summary>
        /// Adds the two user print items after the inherited items in splitButton2's menu and the
        /// PU reset after those in splitButton3's menu; the grid is read-only and its columns are
        /// non-sortable.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.Description = new DataGridViewTextBoxColumn();
            this.Value = new DataGridViewTextBoxColumn();
            this.printSettingsUserToolStripMenuItem = new ToolStripMenuItem();
            this.printStateUserToolStripMenuItem = new ToolStripMenuItem();
            this.resetPUToolStripMenuItem = new ToolStripMenuItem();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.BackgroundColor = Color.White;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                this.Description,
                this.Value});
            this.dataGridView1.Location = new Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.Size = new Size(730, 370);
            this.dataGridView1.TabIndex = 9;
            // 
            // Description
            // 
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Description.Width = 100;
            // 
            // Value
            // 
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            this.Value.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Value.Width = 300;
            // 
            // print and reset items
            // 
            this.printSettingsUserToolStripMenuItem.Click += new EventHandler(this.printSettingsUserToolStripMenuItem_Click);
            this.printStateUserToolStripMenuItem.Click += new EventHandler(this.printStateUserToolStripMenuItem_Click);
            this.resetPUToolStripMenuItem.Click += new EventHandler(this.resetPUToolStripMenuItem_Click);
            this.splitButton2.Menu.Items.AddRange(new ToolStripItem[] {
                this.printSettingsUserToolStripMenuItem,
                this.printStateUserToolStripMenuItem});
            this.splitButton3.Menu.Items.Add(this.resetPUToolStripMenuItem);
            // 
            // ContainerGPRS
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerGPRS";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
