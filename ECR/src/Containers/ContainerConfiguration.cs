/*
 * Edits the register's ten configuration settings in a fixed two-column grid, exports the grid to
 * CSV, and reads the settings from or writes them to DP500, DP50D, MP55LD, MP55 and DP50 registers
 * over the open serial port. ReadAll and ReadSelected only send a request. The matching reply
 * arrives later in CommunicationObject_ResponseRecived, which tells the two apart by CommandType
 * and, on the UI thread, either fills the Value column or reports the write verdict. The row order
 * that Localization sets, and that the non-sortable columns keep, is the field order in both
 * directions, so rows must not be added, removed or reordered unless the parsing and building of
 * fields change with them.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using EleCasRegCom;
using ECR.Properties;

namespace ECR.Containers
{
    /// <summary>
    /// Screen that reads the register's configuration (R1) into a Description/Value grid and writes
    /// it back (W1). The register's reply to a write is handled in CommunicationObject_ResponseRecived.
    /// </summary>
    public class ContainerConfiguration : ContainerBase
    {
        private IContainer components = null;
        /// <summary>
        /// CRC-16 calculator, created once in the constructor and used only to frame the write
        /// command in ReadSelected.
        /// </summary>
        private CRCalculator crc;
        private DataGridView dataGridView1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn Description;
        private DataGridViewTextBoxColumn Value;

        public ContainerConfiguration()
        {
            // Must run first, because the grid and its two columns, which Localization indexes and
            // fills, exist only after this call.
            InitializeComponent();
            // Appends to the caption the base screen set rather than replacing it.
            label1.Text += Resources.sConfiguration;
            Localization();
            CustomizeButtons();
            crc = new CRCalculator(CRCalculator.CRCType.CRC_16);
        }

        /// <summary>
        /// Sets the header texts and adds the ten rows, each with an empty value, that ReadAll
        /// fills and ReadSelected sends.
        /// </summary>
        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = Resources.sDescription;
            dataGridView1.Columns[1].HeaderText = Resources.sVrednost;

            // Row order is the field order on the wire: row n is the n-th value after "R1;1;" in the
            // reply and after "W1;1;" in the write.
            dataGridView1.Rows.Add(Resources.sPrintOperatorsName, "");
            dataGridView1.Rows.Add(Resources.sOpenDrawerAtEveryTotal, "");
            dataGridView1.Rows.Add(Resources.sRequierToEnterSubmittedMoney, "");
            dataGridView1.Rows.Add(Resources.sDiscountAllowed, "");
            dataGridView1.Rows.Add(Resources.sDontClearPLUturnoverInZReport, "");
            dataGridView1.Rows.Add(Resources.sTonTasteri, "");
            dataGridView1.Rows.Add(Resources.sDayLightSave, "");
            dataGridView1.Rows.Add(Resources.sTypeOfConnectedScales, "");
            dataGridView1.Rows.Add(Resources.sAutoOff, "");
            dataGridView1.Rows.Add(Resources.sSpeedOfCommunication, "");
        }

        /// <summary>
        /// Relabels the first split button's read and write items and hides the controls this
        /// screen does not use.
        /// </summary>
        private void CustomizeButtons()
        {
            splitButton1.Text = Resources.sConfiguration;
            readArticlesToolStripMenuItem.Text = Resources.sProcitajConfig;
            writeArticlesToolStripMenuItem.Text = Resources.sUpisiConfig;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
            button7.Visible = false;
        }

        /// <summary>
        /// Exports every grid row, descriptions included, to a CSV file the user picks; cancelling
        /// the dialog does nothing.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = Resources.sSaveConfigFile;
            saveFileDialog1.FileName = Resources.sConfiguration;
            saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            DialogResult result = saveFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (DataExportImport.ExportToCSVFullGrid(ref dataGridView1, saveFileDialog1.FileName))
                    MessageBox.Show(Resources.sExportToCSVOK, Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(Resources.sGreskaExportToCSV, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Sends the read request only; the grid keeps its old values until a successful reply
        /// reaches the response handler.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                // Only these five models are served; any other model gets a not-supported notice
                // and nothing is sent.
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The request is InitECR followed directly by Commands.ReadConfiguration;
                        // e.g. a 3-byte InitECR and a 5-byte command give an 8-byte buffer with
                        // the command starting at index 3.
                        byte[] send = new byte[Module.Instance.InitECR.Length + Commands.ReadConfiguration.Length];
                        Array.Copy(Module.Instance.InitECR, 0, send, 0, Module.Instance.InitECR.Length);
                        Array.Copy(Commands.ReadConfiguration, 0, send, Module.Instance.InitECR.Length, Commands.ReadConfiguration.Length);
                        // Tagged Configuration_Read so the response handler routes the reply to
                        // its grid-filling branch.
                        Module.Instance.CommunicationObject.SendReadSP(send, CommandType.Configuration_Read);
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + ex.Message, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // Runs after both the try and the catch, so the cursor is restored whether or
                    // not sending threw.
                    Cursor = Cursors.Default;
                }
                else
                    MessageBox.Show(Resources.sInterfejsNijePodrzan, Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                MessageBox.Show(Resources.sSerijskiPortZatvoren, Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Writes the grid's values to the register as "W1;1;v1;...;v10;". Every row must hold a
        /// value, else nothing is sent.
        /// </summary>
        protected override void ReadSelected()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // Starts the frame; each non-empty value is then appended followed by ';'.
                        string sned = "\nW1;1;";
                        bool valid = true;
                        // Visits all rows without stopping at the first empty one; a single empty
                        // cell is enough to block the send.
                        for (int i = 0; i < dataGridView1.Rows.Count; i++)
                        {
                            // Both null and empty text count as a missing value.
                            if (dataGridView1.Rows[i].Cells[1].Value == null || dataGridView1.Rows[i].Cells[1].Value.ToString() == "")
                                valid = false;
                            else
                                sned += dataGridView1.Rows[i].Cells[1].Value.ToString() + ";";
                        }
                        if (valid)
                        {
                            // A '\r' is added before framing; e.g. the values 1,0,1,0,0,1,0,2,1,3
                            // give "\nW1;1;1;0;1;0;0;1;0;2;1;3;\r", whose ASCII bytes go to
                            // BuildCRC, and the bytes it returns are sent after InitECR.
                            // Characters outside ASCII are encoded as '?'.
                            byte[] calcCRC = crc.BuildCRC(Encoding.ASCII.GetBytes(sned + "\r"));
                            byte[] send = new byte[Module.Instance.InitECR.Length + calcCRC.Length];
                            Array.Copy(Module.Instance.InitECR, 0, send, 0, Module.Instance.InitECR.Length);
                            Array.Copy(calcCRC, 0, send, Module.Instance.InitECR.Length, calcCRC.Length);
                            // Logs the whole outgoing buffer as ASCII text, InitECR prefix
                            // included.
                            EventLogger.WriteInfoToFile("Write Configuration -> " + Encoding.ASCII.GetString(send), true);
                            // Tagged Configuration_Write so the reply is handled as the write
                            // verdict.
                            Module.Instance.CommunicationObject.SendReadSP(send, CommandType.Configuration_Write);
                        }
                        else
                            MessageBox.Show(Resources.sNisteSveUneliUpozorenje, Resources.sUpozorenje, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + ex.Message, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    // Restores the cursor on every path, including a blocked send and a caught
                    // exception.
                    Cursor = Cursors.Default;
                }
                else
                    MessageBox.Show(Resources.sInterfejsNijePodrzan, Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                MessageBox.Show(Resources.sSerijskiPortZatvoren, Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Runs on the communication thread, so every grid and message-box access goes through
        /// Invoke; replies of any other command type are ignored.
        /// </summary>
        protected override void CommunicationObject_ResponseRecived(object sender, RREventArgs e)
        {
            if (e.CommandType == CommandType.Configuration_Read)
            {
                try
                {
                    // Invoke throws InvalidOperationException when the screen has no window
                    // handle, e.g. after it was closed; that case is caught below and the reply is
                    // dropped.
                    Invoke(new MethodInvoker(delegate ()
                    {
                        // A failed status leaves the grid unchanged and shows nothing.
                        if (e.CommandStatus == Status.Success)
                        {
                            // "\nR1" and "1" come first; row n takes field n + 2.
                            string[] pom = Encoding.ASCII.GetString(e.RecievedBytes).Split(';');
                            // More than 12 fields are needed to fill ten rows. A reply of
                            // "\nR1;1;" plus ten values, each ending in ';', splits into 13 parts
                            // (the last one empty) and passes. A reply with only nine such values,
                            // or with ten values and no final ';', gives 12 parts and is rejected.
                            if (pom.Length > dataGridView1.Rows.Count + 2)
                            {
                                // Field i + 2 goes to row i, so the two leading fields are skipped
                                // and any fields after the tenth value are ignored.
                                for (int i = 0; i < dataGridView1.Rows.Count; i++)
                                    dataGridView1.Rows[i].Cells[1].Value = pom[i + 2];
                            }
                            else
                                MessageBox.Show(Resources.sGreskaConfigECR, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
            else if (e.CommandType == CommandType.Configuration_Write)
            {
                try
                {
                    Invoke(new MethodInvoker(delegate ()
                    {
                        if (e.CommandStatus == Status.Success)
                        {
                            // The second byte of the reply picks the message: 0x44 is reported as
                            // stored, 0x45 as rejected, and any other value as unknown.
                            if (e.RecievedBytes[1] == 0x44)
                                MessageBox.Show(Resources.sInsertOKConfig, Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            else if (e.RecievedBytes[1] == 0x45)
                                MessageBox.Show(Resources.sGreskaBadInsertConfig, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            else
                                MessageBox.Show(Resources.sGreskaUnknownByte, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Disposes components only when disposing and it is non-null, then always calls the base
        /// Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the grid with user row adding, deleting and resizing turned off, so Rows.Count
        /// stays at the ten rows Localization adds. Both columns are non-sortable, so row order
        /// stays the field order, and only the Value column can be edited. button8 is wired to the
        /// CSV export here.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.saveFileDialog1 = new SaveFileDialog();
            this.Description = new DataGridViewTextBoxColumn();
            this.Value = new DataGridViewTextBoxColumn();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // button8
            // 
            this.button8.Click += new EventHandler(this.button8_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.Description,
            this.Value});
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 370);
            this.dataGridView1.TabIndex = 9;
            // 
            // Description
            // 
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            this.Description.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Description.Width = 250;
            // 
            // Value
            // 
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.Value.DefaultCellStyle = dataGridViewCellStyle2;
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            this.Value.SortMode = DataGridViewColumnSortMode.NotSortable;
            // 
            // ContainerConfiguration
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerConfiguration";
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
