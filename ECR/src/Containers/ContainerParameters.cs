/*
 * Shows the register's 16 device settings in a two-column grid and moves them between the grid and
 * the register. Requests go out through Send, which only hands a command to
 * Module.Instance.CommunicationObject. The reply arrives later in
 * CommunicationObject_ResponseRecived, which fills the grid, updates the labels and hides button9
 * again. ReadSelected works on a grid already filled by a read, because it packs the rows by
 * position back into the 8-byte payload. Printing the settings and reading the clock go through
 * the same send-then-reply path with fixed commands.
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
    /// GP100 device settings: the register keeps 16 values in 8 bytes, two 4-bit values per byte,
    /// high half first. The screen reads them into the grid, writes the grid back in the same
    /// layout, prints them on the register and reads the register's clock.
    /// </summary>
    public class ContainerParameters : ContainerBase
    {
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn Row;
        private DataGridViewTextBoxColumn Value;
        private Button button5;
        private Button button6;
        private Label label2;
        private System.ComponentModel.IContainer components = null;

        public ContainerParameters()
        {
            InitializeComponent();
            // Appends the screen name to label1's existing text. Send and the response handler
            // later replace the whole text with the name and a status.
            label1.Text += ECR.Properties.Resources.sParameters;
            Localization();
            CustomizeButtons();
        }

        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sRed;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sVrednost;
            button5.Text = ECR.Properties.Resources.sPrintDviceSettings;
            button6.Text = ECR.Properties.Resources.sDateTimeECR;
        }

        private void CustomizeButtons()
        {
            splitButton1.Text = ECR.Properties.Resources.sParameters;
            readArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sReadParameters;
            writeArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sWriteParameters;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
            button7.Visible = false;
            button8.Visible = false;
        }

        /// <summary>
        /// Sends one request; the reply comes back through the response event.
        /// </summary>
        private void Send(byte[] command, CommandType type, string action)
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    label1.Text = ECR.Properties.Resources.sParameters + " -> " + action;
                    // When the register reports busy, the label still shows the action, but
                    // button9 and LastLabelText stay unchanged. Otherwise button9 stays visible
                    // until a reply for one of this screen's commands arrives.
                    if (Module.Instance.CommunicationObject.SendReadNewSP(command, type) != Status.ECRBusy)
                    {
                        Module.Instance.LastLabelText = ECR.Properties.Resources.sParameters;
                        button9.Visible = true;
                    }
                }
                catch (Exception ex)
                {
                    // The cursor goes back to default whether the send returned or threw.
                    Cursor = Cursors.Default;
                    MessageBox.Show(ECR.Properties.Resources.sGreskaParametriCitanje + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Cursor = Cursors.Default;
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        protected override void ReadAll()
        {
            Send(GP100.CommandBytes.READ_DEVICE_SETTINGS, CommandType.ReadDeviceSettings, ECR.Properties.Resources.sReadParameters);
        }

        /// <summary>
        /// Writes the grid back as command 0x2C with the 8 bytes the read returned: rows 1 and 2
        /// are the high and low half of the first byte, and so on.
        /// </summary>
        protected override void ReadSelected()
        {
            // The 16 rows are two per payload byte. Any other count, including the empty grid
            // before the first read, stops here.
            if (dataGridView1.Rows.Count != 16)
            {
                MessageBox.Show(ECR.Properties.Resources.sGreskaPrvoProcitati, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                return;
            }
            byte[] frame = new byte[13];
            try
            {
                // Bytes 1 and 2 are set before the CRC call. frame[0] and bytes 11 and 12 are
                // still 0 during that call and are filled only after it.
                frame[1] = 9;
                frame[2] = 0x2C;
                // Each payload byte takes row 2i as its high four bits and row 2i+1 as its low
                // four bits: rows holding 3 and 10 give (3 << 4) | 10 = 58, or 0x3A, in frame[3].
                // A cell that Convert.ToInt32 cannot read throws into the catch below, so nothing
                // is sent.
                for (int i = 0; i < 8; i++)
                    frame[3 + i] = (byte)((Convert.ToInt32(dataGridView1.Rows[2 * i].Cells[1].Value) << 4) | Convert.ToInt32(dataGridView1.Rows[2 * i + 1].Cells[1].Value));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ECR.Properties.Resources.sGreskaParametriUpis + " " + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }
            byte[] crcc = CRCalculator.GetGP100CRC(frame);
            frame[0] = 2;
            frame[11] = crcc[0];
            frame[12] = crcc[1];
            Send(frame, CommandType.WriteDeviceSettings, ECR.Properties.Resources.sWriteParameters);
        }

        private void button5_Click(object sender, EventArgs e)
        {
            Send(GP100.CommandBytes.PRINT_DEVICE_SETTINGS, CommandType.PrintSettingsCommand, ECR.Properties.Resources.sPrinting);
        }

        private void button6_Click(object sender, EventArgs e)
        {
            Send(GP100.CommandBytes.TIME_READ, CommandType.TimeRead, ECR.Properties.Resources.sDateTimeECR);
        }

        protected override void CommunicationObject_ResponseRecived(object sender, RREventArgs e)
        {
            // Replies for any other command type are ignored by this screen.
            if (e.CommandType == CommandType.ReadDeviceSettings || e.CommandType == CommandType.WriteDeviceSettings ||
                e.CommandType == CommandType.PrintSettingsCommand || e.CommandType == CommandType.TimeRead)
            {
                // Control.Invoke throws InvalidOperationException when the control has no window
                // handle, for instance once the screen is closed. Such a reply is dropped by the
                // empty catch.
                try
                {
                    // All control updates are marshalled to the UI thread through Invoke.
                    this.Invoke((MethodInvoker)(() =>
                    {
                        button9.Visible = false;
                        if (e.CommandType == CommandType.ReadDeviceSettings)
                        {
                            // A read replaces the grid: old rows are cleared, then each
                            // ';'-separated field becomes one row numbered from 1. A reply with 16
                            // fields gives the 16 rows that ReadSelected packs.
                            dataGridView1.Rows.Clear();
                            string[] values = e.RecievedString.Split(';');
                            for (int i = 0; i < values.Length; i++)
                                dataGridView1.Rows.Add((i + 1).ToString(), values[i]);
                            label1.Text = ECR.Properties.Resources.sParameters + " -> " + ECR.Properties.Resources.sCitanjeUspesno;
                        }
                        else if (e.CommandType == CommandType.WriteDeviceSettings)
                            label1.Text = ECR.Properties.Resources.sParameters + " -> " + ECR.Properties.Resources.sParametriUspesnoSacuvani;
                        else if (e.CommandType == CommandType.PrintSettingsCommand)
                            label1.Text = ECR.Properties.Resources.sParameters + " -> " + ECR.Properties.Resources.sPrintingFinished;
                        else
                        {
                            // The clock reply is shown as received, without parsing.
                            label2.Text = ECR.Properties.Resources.sDateTimeECR + ": " + e.RecievedString;
                            label1.Text = ECR.Properties.Resources.sParameters;
                        }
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
        /// Only the Value column is editable, and it is the column ReadSelected reads. Neither
        /// column can be sorted, which keeps the rows in the order the packing depends on.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.Row = new DataGridViewTextBoxColumn();
            this.Value = new DataGridViewTextBoxColumn();
            this.button5 = new Button();
            this.button6 = new Button();
            this.label2 = new Label();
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
                this.Row,
                this.Value});
            this.dataGridView1.Location = new Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.Size = new Size(360, 370);
            this.dataGridView1.TabIndex = 9;
            // 
            // Row
            // 
            this.Row.HeaderText = "Row";
            this.Row.Name = "Row";
            this.Row.ReadOnly = true;
            this.Row.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Row.Width = 50;
            // 
            // Value
            // 
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            this.Value.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Value.Width = 200;
            // 
            // button5
            // 
            this.button5.Bounds = new Rectangle(133, 402, 225, 28);
            this.button5.Name = "button5";
            this.button5.Click += new EventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.Bounds = new Rectangle(400, 402, 200, 28);
            this.button6.Name = "button6";
            this.button6.Click += new EventHandler(this.button6_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(380, 30);
            this.label2.Name = "label2";
            // 
            // ContainerParameters
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button6);
            this.Controls.Add(this.label2);
            this.Name = "ContainerParameters";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
