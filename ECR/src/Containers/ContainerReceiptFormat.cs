/*
 * Shows the register's eight receipt-format settings in a two-column grid and moves them between
 * the grid, CSV files and the cash register over the serial port. ReadAll sends a read command,
 * and the asynchronous reply comes back through CommunicationObject_ResponseRecived, which parses
 * it into the Value column. ReadSelected turns the Value column into a write frame, and the
 * register's answer to it is reported by the same handler. The row order set by Localization is
 * what both the reply parser and the write encoder rely on, so row n always means the same
 * setting. Register traffic is only attempted for five models and only while the serial port is
 * open.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;
using System.ComponentModel;

using System.Text;

using EleCasRegCom;
using CommandType = EleCasRegCom.CommandType;
using ECR.Properties;

namespace ECR.Containers
{
    /// <summary>
    /// Receipt-format page built on ContainerBase, whose label, buttons and split buttons it
    /// relabels and wires to CSV import, CSV export and register read and write.
    /// </summary>
    public class ContainerReceiptFormat : ContainerBase
    {
        private IContainer components = null;
        /// <summary>
        /// CRC-16 calculator created once in the constructor and used only by ReadSelected to
        /// finish the write frame.
        /// </summary>
        private CRCalculator crc;
        private DataGridView dataGridView1;
        private SaveFileDialog saveFileDialog1;
        private OpenFileDialog openFileDialog1;
        private DataGridViewTextBoxColumn Description;
        private DataGridViewTextBoxColumn Value;
        /// <summary>
        /// InitializeComponent must run first because it creates dataGridView1, which Localization
        /// then fills and CustomizeButtons does not touch.
        /// </summary>
        public ContainerReceiptFormat()
        {
            this.InitializeComponent();
            this.label1.Text += ECR.Properties.Resources.sRecieptFormat;
            Localization();
            this.CustomizeButtons();
            crc = new CRCalculator(CRCalculator.CRCType.CRC_16);
        }
        /// <summary>
        /// Sets the headers and adds the eight setting rows in a fixed order. Their indices 0 to 7
        /// are the positions used by the reply parser and the write encoder. Callers must clear the
        /// rows first, as the failed-import path does, or a second call leaves sixteen rows.
        /// </summary>
        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = Resources.sDescription;
            dataGridView1.Columns[1].HeaderText = Resources.sVrednost;

            dataGridView1.Rows.Add(Resources.sKvalitetStampe, "");
            dataGridView1.Rows.Add(Resources.sNumberOfTextLinesAtEndOfReceipt, "");
            dataGridView1.Rows.Add(Resources.sPrintNumberOfPurchases, "");
            dataGridView1.Rows.Add(Resources.sReserved, "");
            dataGridView1.Rows.Add(Resources.sKontrolaUneteCene, "");
            dataGridView1.Rows.Add(Resources.sUpozorenjeKodPrekoracenja, "");
            dataGridView1.Rows.Add(Resources.sNumberOfLocalCardPaymentsReceipts, "");
            dataGridView1.Rows.Add(Resources.sNumberOfInternalReceipts, "");
            // Row 6 starts as "0" and is read-only, so the user cannot edit it. A register read
            // can still overwrite it, because code may set a read-only cell.
            dataGridView1.Rows[6].Cells[1].Value = "0";
            dataGridView1.Rows[6].Cells[1].ReadOnly = true;
        }
        private void CustomizeButtons()
        {
            splitButton1.Text = Resources.sFormatIsecka;
            this.readArticlesToolStripMenuItem.Text = Resources.sProcitajFormat;
            this.writeArticlesToolStripMenuItem.Text = Resources.sUpisiFormat;
            this.splitButton2.Visible = false;
            this.splitButton3.Visible = false;
        }

        /// <summary>
        /// Import handler wired to button7. It asks for a CSV file and loads it through
        /// DataExportImport with the ReceiptFormat file type.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            openFileDialog1.Title = Resources.sRecieptFormat;
            openFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            openFileDialog1.FileName = Resources.sFormatIsecka;
            DialogResult result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                // The import writes straight into the grid and label1. The success box is shown
                // only when ImportFromCSV returns true, and row 6 is fixed again; a failed import
                // shows nothing here and puts back the eight fixed rows that the read fills.
                if (DataExportImport.ImportFromCSV(ref dataGridView1, ref label1, Resources.sRecieptFormat, FileType.ReceiptFormat, openFileDialog1.FileName))
                {
                    dataGridView1.Rows[6].Cells[1].ReadOnly = true;
                    MessageBox.Show(Resources.sImportFromCSVOK, Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                {
                    dataGridView1.Rows.Clear();
                    Localization();
                }
            }
        }

        /// <summary>
        /// Export handler wired to button8. It writes the whole grid to the chosen CSV file and
        /// reports success or failure from the returned flag.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = Resources.sSaveRecFormatFile;
            saveFileDialog1.FileName = Resources.sFormatIsecka;
            saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            DialogResult result = saveFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (DataExportImport.ExportToCSVFullGrid(ref dataGridView1, saveFileDialog1.FileName))
                {
                    MessageBox.Show(Resources.sExportToCSVOK, Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
                else
                    MessageBox.Show(Resources.sGreskaExportToCSV, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Sends the read request for the receipt format. The grid is not filled here. It is filled
        /// later when the reply reaches CommunicationObject_ResponseRecived.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D|| Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    // The wait cursor is reset right after the send, because the reply arrives
                    // asynchronously. It only marks the time taken to build and queue the command.
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The read command is InitECR followed by ReadRF in one buffer. The reply
                        // arrives asynchronously as a RecieptFormat_Read response.
                        byte[] send = new byte[Module.Instance.InitECR.Length + Commands.ReadRF.Length];
                        Array.Copy(Module.Instance.InitECR, 0, send, 0, Module.Instance.InitECR.Length);
                        Array.Copy(Commands.ReadRF, 0, send, Module.Instance.InitECR.Length, Commands.ReadRF.Length);
                        Module.Instance.CommunicationObject.SendReadSP(send, CommandType.RecieptFormat_Read);
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaRecFormatRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }
        /// <summary>
        /// This override sends the grid contents to the register as a RecieptFormat_Write command. The
        /// register's reply is handled in CommunicationObject_ResponseRecived.
        /// </summary>
        protected override void ReadSelected()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        // Nothing is sent unless every Value cell is filled. AllowUserToAddRows is
                        // false, so there is no empty new-row placeholder to fail this check.
                        bool valid = true;
                        for (int i = 0; i < dataGridView1.Rows.Count; i++)
                        {
                            // A value can be null, an empty string or DBNull (a cell the user
                            // cleared) depending on how the cell was filled, so all count as missing.
                            if (dataGridView1.Rows[i].Cells[1].Value == null || dataGridView1.Rows[i].Cells[1].Value.ToString() == "")
                                valid = false;
                        }
                        if (valid)
                        {
                            // Three-state encoder for the values. State 2 means the text ends with
                            // ";" or is empty, and state 1 means it ends with a non-zero value. A
                            // value of "0" or ";" is written as "0;", or as ";0;" after a non-zero
                            // value. Any other value is written directly, with a ";" in front when
                            // state 1. For example, "1","0","0","2" gives "1;0;0;2", and "3","0"
                            // gives "3;0;".
                            int stari = 2;
                            string sned = "";
                            for (int i = 0; i < dataGridView1.Rows.Count; i++)
                            {
                                // A cell holding ";" is encoded exactly like "0".
                                if (dataGridView1.Rows[i].Cells[1].Value.ToString() == ";" || dataGridView1.Rows[i].Cells[1].Value.ToString() == "0")
                                {
                                    if (stari == 0)
                                    {
                                        sned += ";0";
                                        stari = 0;
                                    }
                                    else if (stari == 1)
                                    {
                                        sned += ";0;";
                                        stari = 2;
                                    }
                                    else if (stari == 2)
                                    {
                                        sned += "0;";
                                        stari = 2;
                                    }
                                }
                                else
                                {
                                    if (stari == 0)
                                    {
                                        sned += dataGridView1.Rows[i].Cells[1].Value.ToString();
                                        stari = 1;
                                    }
                                    else if (stari == 1)
                                    {
                                        sned += ";";
                                        sned += dataGridView1.Rows[i].Cells[1].Value.ToString();
                                        stari = 1;
                                    }
                                    else if (stari == 2)
                                    {
                                        sned += dataGridView1.Rows[i].Cells[1].Value.ToString();
                                        stari = 1;
                                    }
                                }
                            }
                            // The frame is six leading bytes, then the encoded values, then ";"
                            // and CR. The extra 8 in the size covers those fixed bytes. GetBytes
                            // writes the values starting at index 6.
                            byte[] bts = new byte[Encoding.ASCII.GetByteCount(sned) + 8];
                            bts[0] = 0x0A;
                            bts[1] = 0x57;
                            bts[2] = 0x35;
                            bts[3] = 0x3B; //;
                            bts[4] = 0x31; //1
                            bts[5] = 0x3B; //; 
                            int pom = Encoding.ASCII.GetBytes(sned, 0, sned.Length, bts, 6);
                            bts[bts.Length - 2] = 0x3B;
                            bts[bts.Length - 1] = 0x0D;
                            // The result of BuildCRC, not bts, is what gets sent after the InitECR
                            // prefix.
                            byte[] calcCRC = crc.BuildCRC(bts);
                            byte[] send = new byte[Module.Instance.InitECR.Length + calcCRC.Length];
                            Array.Copy(Module.Instance.InitECR, 0, send, 0, Module.Instance.InitECR.Length);
                            Array.Copy(calcCRC, 0, send, Module.Instance.InitECR.Length, calcCRC.Length);
                            // The full outgoing buffer, including the InitECR prefix, is logged as
                            // ASCII text before sending.
                            EventLogger.WriteInfoToFile("Write ReceiptFormat -> " + Encoding.ASCII.GetString(send), true);
                            // The reply to this write is handled in the RecieptFormat_Write branch
                            // of CommunicationObject_ResponseRecived.
                            Module.Instance.CommunicationObject.SendReadSP(send, CommandType.RecieptFormat_Write);
                        }
                        else
                        {
                            MessageBox.Show(ECR.Properties.Resources.sNisteSveUneliUpozorenje, ECR.Properties.Resources.sUpozorenje, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaRecFormatRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Handles register replies, which may arrive off the UI thread. It acts only on the two
        /// receipt-format command types and ignores all other command types.
        /// </summary>
        protected override void CommunicationObject_ResponseRecived(object sender, RREventArgs e)
        {
            if (e.CommandType == CommandType.RecieptFormat_Read)
            {
                try
                {
                    // Invoke runs the grid and message-box work on the UI thread. The catch
                    // swallows the InvalidOperationException that Invoke throws when the control
                    // has no window handle, for example while closing.
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        // Replies with any status other than Success are ignored silently, so the
                        // grid keeps its current values.
                        if (e.CommandStatus == Status.Success)
                        {
                            String reply = System.Text.Encoding.ASCII.GetString(e.RecievedBytes);
                            // A CR stops the parse, and both LF and CR are dropped. A ";" is only
                            // a separator, but each further ";" directly after another one adds a
                            // '0'. For example, ";;;" yields two zeros, because afterSemicolon
                            // stays true until a non-";" character arrives.
                            bool afterSemicolon = false;
                            List<char> chr = new List<char>();
                            bool keepParsing = true;
                            foreach (char ch in reply)
                            {
                                if (keepParsing)
                                {
                                    if (ch == 0x0D)
                                        keepParsing = false;

                                    if (ch == 0x0A || ch == 0x0D)
                                        continue;

                                    if (ch == ';')
                                    {
                                        if (afterSemicolon)
                                            chr.Add('0');
                                        else
                                            afterSemicolon = true;
                                    }
                                    else
                                    {
                                        afterSemicolon = false;
                                        chr.Add(ch);
                                    }
                                }
                            }
                            // The first two kept characters are not setting values, so row n takes
                            // character n+2. For example, a reply of LF "AB;3;;1" CR yields
                            // A,B,3,0,1, and rows 0..2 become "3","0","1" (text, as an import puts
                            // it, so a cell the user clears reads as empty). A reply with two or
                            // fewer kept characters is treated as a configuration error.
                            if (chr.Count > 2)
                            {
                                for (int i = 2; i < chr.Count; i++)
                                {
                                    // Each setting takes exactly one character, so a value of more
                                    // than one character in the reply is spread across consecutive
                                    // rows.
                                    dataGridView1.Rows[i - 2].Cells[1].Value = chr[i].ToString();
                                }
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
            else if (e.CommandType == CommandType.RecieptFormat_Write)
            {
                // Reports the outcome of a write sent by ReadSelected. Nothing is shown unless the
                // command status is Success.
                try
                {
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        if (e.CommandStatus == Status.Success)
                        {
                            // The second reply byte chooses the message: one value means the
                            // settings were accepted, another means they were rejected, and any
                            // other value is reported as an unknown byte. A reply shorter than two
                            // bytes would throw inside the invoked delegate.
                            if (e.RecievedBytes[1] == 0x44)
                                MessageBox.Show(ECR.Properties.Resources.sInsertOKConfig, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            else if (e.RecievedBytes[1] == 0x45)
                                MessageBox.Show(ECR.Properties.Resources.sGreskaBadInsertConfig, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// Disposes the designer component container, if one was created, then lets ContainerBase
        /// dispose the rest.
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
        /// Builds the grid and the two file dialogs, and hooks button7 and button8 to the import
        /// and export handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.Description = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Value = new System.Windows.Forms.DataGridViewTextBoxColumn();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // button7
            // 
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // 
            // button8
            // 
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Description,
            this.Value});
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 370);
            this.dataGridView1.TabIndex = 9;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // Description
            // 
            this.Description.HeaderText = "Description";
            this.Description.Name = "Description";
            this.Description.ReadOnly = true;
            this.Description.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Description.Width = 250;
            // 
            // Value
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Value.DefaultCellStyle = dataGridViewCellStyle2;
            this.Value.HeaderText = "Value";
            this.Value.Name = "Value";
            this.Value.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ContainerReceiptFormat
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerReceiptFormat";
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.button7, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
