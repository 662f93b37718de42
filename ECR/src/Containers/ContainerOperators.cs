/*
 * Edits a grid of cash-register operators (number, name, optional password), checks each cell and
 * row as it is entered, and copies the grid to and from CSV files. It also exchanges the grid with
 * the device over the serial link. For reading, ReadAll sends a read command and clears the grid,
 * and the rows arrive later in CommunicationObject_ResponseListRecived, which parses
 * semicolon-separated records. For writing, ReadSelected packs grid rows into
 * Module.Instance.CustomList as "number;name;password" and sends a write command, and
 * CommunicationObject_ResponseCustomListRecieved walks that same list to refresh the matching
 * rows. The response handlers make every grid and label change through Invoke.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using EleCasRegCom;
using GP100 = EleCasRegCom.GP100;

namespace ECR.Containers
{
    /// <summary>
    /// Uses button7, button8, button9, label1, toolTip1, the split buttons and the menu items from
    /// ContainerBase, and fills in the base class's read/write methods and device response handlers
    /// for operator data.
    /// </summary>
    public class ContainerOperators : ContainerBase
    {
        private DataGridView dataGridView1;
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn OperatorNumber;
        private DataGridViewTextBoxColumn OperatorName;
        private DataGridViewTextBoxColumn OperatorPassword;
        /// <summary>
        /// Built in the constructor as a CRC16 calculator.
        /// </summary>
        private CRCalculator crc;

        /// <summary>
        /// Disposes the designer components container, when there is one, before handing off to the
        /// base class.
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
        /// Builds the grid with three columns in the fixed order number, name, password.
        /// Validation, the Escape handling and all device read/write code address these columns by
        /// index 0, 1 and 2, so reordering them would break those methods. It also wires button7 to
        /// import, button8 to export, and the grid's validation and key events. Localization
        /// replaces the header texts set here.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.OperatorNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OperatorName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OperatorPassword = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.openFileDialog1 = new OpenFileDialog();
            this.saveFileDialog1 = new SaveFileDialog();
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
            // button9
            // 
            this.toolTip1.SetToolTip(this.button9, "Prekini operaciju");
            // 
            // button2
            // 
            this.toolTip1.SetToolTip(this.button2, "Poravnjaj desno");
            // 
            // button3
            // 
            this.toolTip1.SetToolTip(this.button3, "Poravnja po sredini");
            // 
            // button4
            // 
            this.toolTip1.SetToolTip(this.button4, "Poravnjaj levo");
            // 
            // dataGridView1
            // 
            dataGridViewCellStyle1.BackColor = Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.OperatorNumber,
            this.OperatorName,
            this.OperatorPassword});
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 370);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellValidating += new DataGridViewCellValidatingEventHandler(dataGridView1_CellValidating);
            this.dataGridView1.RowValidating += new DataGridViewCellCancelEventHandler(dataGridView1_RowValidating);
            this.dataGridView1.KeyDown += new KeyEventHandler(dataGridView1_KeyDown);
            // 
            // OperatorNumber
            // 
            this.OperatorNumber.HeaderText = "Num";
            this.OperatorNumber.Name = "OperatorNumber";
            this.OperatorNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // OperatorName
            // 
            this.OperatorName.HeaderText = "Nam";
            this.OperatorName.Name = "OperatorName";
            this.OperatorName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.OperatorName.Width = 170;
            // 
            // OperatorPassword
            // 
            this.OperatorPassword.HeaderText = "Pass";
            this.OperatorPassword.Name = "OperatorPassword";
            this.OperatorPassword.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ContainerOperators
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerOperators";
            this.Controls.SetChildIndex(this.splitButton3, 0);
            this.Controls.SetChildIndex(this.splitButton2, 0);
            this.Controls.SetChildIndex(this.button1, 0);
            this.Controls.SetChildIndex(this.splitButton1, 0);
            this.Controls.SetChildIndex(this.button2, 0);
            this.Controls.SetChildIndex(this.button3, 0);
            this.Controls.SetChildIndex(this.button4, 0);
            this.Controls.SetChildIndex(this.button9, 0);
            this.Controls.SetChildIndex(this.button7, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Stays null unless something assigns it, so Dispose skips it in that case.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// InitializeComponent must run first, because Localization indexes grid columns that only
        /// exist after it runs.
        /// </summary>
        public ContainerOperators()
        {
            InitializeComponent();
            // Appends to the label text already set by the base class instead of replacing it.
            label1.Text += global::ECR.Properties.Resources.sOperatori;
            Localization();
            CustomizeButtons();
            crc = new CRCalculator(CRCalculator.CRCType.CRC16);
        }

        private void Localization()
        {
            // Columns are addressed by position, matching the order in which InitializeComponent
            // adds them.
            dataGridView1.Columns[0].HeaderText = global::ECR.Properties.Resources.sBroj;
            dataGridView1.Columns[1].HeaderText = global::ECR.Properties.Resources.sIme;
            dataGridView1.Columns[2].HeaderText = global::ECR.Properties.Resources.sLozinka;
        }

        private void CustomizeButtons()
        {
            splitButton1.Text = global::ECR.Properties.Resources.sOperatori;
            readArticlesToolStripMenuItem.Text = global::ECR.Properties.Resources.sProcitajOperatere;
            writeArticlesToolStripMenuItem.Text = global::ECR.Properties.Resources.sUpisiOperatere;

            // The stop button stays hidden until a device transfer is accepted. ReadAll and
            // ReadSelected then show it, and the response handlers hide it again.
            button9.Visible = false; //--Stop
            splitButton2.Visible = false;
            splitButton3.Visible = false;
        }

        /// <summary>
        /// Imports operators from a chosen CSV file. ImportFromCSV receives the grid and label by
        /// reference and fills them itself. Only a true result shows a confirmation, and a false
        /// result shows nothing here.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {//Import
            openFileDialog1.Title = global::ECR.Properties.Resources.sOpenOperateriFile;
            openFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            openFileDialog1.FileName = global::ECR.Properties.Resources.sOperatori;
            DialogResult result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (DataExportImport.ImportFromCSV(ref dataGridView1, ref label1, global::ECR.Properties.Resources.sOperatori, FileType.Operators, openFileDialog1.FileName))
                    MessageBox.Show(global::ECR.Properties.Resources.sImportFromCSVOK, global::ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        /// <summary>
        /// Exports the grid to a chosen CSV file and reports success or failure in a message box.
        /// Cancelling the dialog does nothing.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {//Export
            saveFileDialog1.Title = global::ECR.Properties.Resources.sSaveOperateriFile;
            saveFileDialog1.FileName = global::ECR.Properties.Resources.sOperatori;
            saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            DialogResult result = saveFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (DataExportImport.ExportToCSV(ref dataGridView1, saveFileDialog1.FileName))
                    MessageBox.Show(global::ECR.Properties.Resources.sExportToCSVOK, global::ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else MessageBox.Show(global::ECR.Properties.Resources.sGreskaExportToCSV, global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        //------------------------------
        //  GridView Events
        //------------------------------
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Rows.Count includes the new-row placeholder at the bottom, so this skips validation
            // only for that last row. Example: three real rows plus the placeholder give Count 4,
            // so rows 0 to 2 are checked and row 3 is not.
            if (e.RowIndex + 1 < dataGridView1.Rows.Count)
            {
                switch (dataGridView1.Columns[e.ColumnIndex].Name)
                {
                    case "OperatorNumber":
                        // Compares the typed text with column 0 of every other committed row as a
                        // string, so "07" and "7" do not count as duplicates. The loop does not
                        // stop after a match, and the number check below still runs, so one edit
                        // can produce more than one error message.
                        if (dataGridView1.Rows.Count > 1)
                            for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                                if (i != e.RowIndex)
                                    if (dataGridView1.Rows[i].Cells[0].Value.ToString() == e.FormattedValue.ToString())
                                    {
                                        e.Cancel = true;
                                        MessageBox.Show(string.Format(global::ECR.Properties.Resources.sGreskaDupliranIndeks, e.FormattedValue.ToString(), global::ECR.Properties.Resources.sBroj), global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                        try
                        {
                            // The result is discarded and the call only tests parsing.
                            // Convert.ToInt32 throws on empty or non-numeric text such as "abc",
                            // and on values outside the int range such as "2147483648", and either
                            // case cancels the edit.
                            int result = Convert.ToInt32(e.FormattedValue);
                        }
                        catch (Exception ex)
                        {
                            e.Cancel = true;
                            MessageBox.Show(string.Format(global::ECR.Properties.Resources.sGreskaFormatBroj, e.FormattedValue.ToString(), global::ECR.Properties.Resources.sBroj), global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "OperatorName":
                        // A name must have 1 to 10 characters. For example, an empty name or an
                        // 11-character name is rejected.
                        if (!(e.FormattedValue.ToString().Length <= 10 && e.FormattedValue.ToString().Length > 0))
                        {
                            e.Cancel = true;
                            MessageBox.Show(global::ECR.Properties.Resources.sGreskaOperatorDuzinaTeksta, global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "OperatorPassword":
                        try
                        {
                            // An empty password is accepted as "no password". Any other text must
                            // parse as an int, so "-5" passes and "12a" does not.
                            if (e.FormattedValue.ToString() != "")
                            {
                                int result = Convert.ToInt32(e.FormattedValue);
                            }
                        }
                        catch (Exception ex)
                        {
                            e.Cancel = true;
                            MessageBox.Show(string.Format(global::ECR.Properties.Resources.sGreskaFormatBroj, e.FormattedValue.ToString(), global::ECR.Properties.Resources.sLozinka), global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Blocks leaving a committed row while its number or name cell is still null. The password
        /// column (index 2) may stay empty. Focus moves into the first missing cell, editing begins
        /// and the row change is cancelled. The placeholder row is skipped by the same Count test
        /// as in cell validation.
        /// </summary>
        private void dataGridView1_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex + 1 < dataGridView1.Rows.Count)
            {
                for (int i = 0; i < dataGridView1.Columns.Count; i++)
                {
                    if (i != 2) //sacuva se i bez lozinke
                        if (dataGridView1.Rows[e.RowIndex].Cells[i].Value == null)
                        {
                            dataGridView1.CurrentCell = dataGridView1.Rows[e.RowIndex].Cells[i];
                            dataGridView1.BeginEdit(true);
                            e.Cancel = true; break;
                        }
                }
            }
        }

        /// <summary>
        /// Delete or Backspace on any row except the placeholder asks for confirmation, then
        /// removes the current row.
        /// </summary>
        private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                if (!(dataGridView1.Rows[dataGridView1.CurrentRow.Index].IsNewRow))
                {
                    if (MessageBox.Show(global::ECR.Properties.Resources.sPotvrdaBrisanja, global::ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    { dataGridView1.Rows.RemoveAt(dataGridView1.CurrentRow.Index); }
                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // Index + 2 == Count means the current row is the last real row, just above the
                // placeholder. For example, with Count 5, Escape acts on row 3. Otherwise, and
                // only on row 0, a confirmation dialog offers to clear the whole grid.
                if (dataGridView1.CurrentRow.Index + 2 == dataGridView1.Rows.Count)
                {
                    bool rowComplete = true;
                    // The flag ends up false as soon as any cell but the optional password is
                    // null. The row is then removed only when it is incomplete, so a filled last
                    // row stays, with or without a password.
                    for (int i = 0; i < dataGridView1.Columns.Count; i++)
                    {
                        if (i != 2 && dataGridView1.Rows[dataGridView1.CurrentRow.Index].Cells[i].Value == null)
                        { rowComplete = false; break; }
                    }
                    if (!rowComplete)
                    { dataGridView1.Rows.RemoveAt(dataGridView1.CurrentRow.Index); }
                }
                else if (dataGridView1.CurrentRow.Index == 0 && MessageBox.Show(global::ECR.Properties.Resources.sPotvrdaSvihBrisanja, global::ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes) { dataGridView1.Rows.Clear(); }
            }
        }

        /// <summary>
        /// Requests all operators from the device. It needs an open serial port and a supported
        /// model, and otherwise only shows a message. The first model group sends a read command
        /// with a one-byte payload through SendReadSP, and the other supported model sends its own
        /// read-cashiers command through SendReadNewSP. Rows are not filled here. They are added
        /// later by CommunicationObject_ResponseListRecived.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        // The grid is cleared only after the device accepts the request. A busy
                        // device therefore leaves the current rows untouched, and the stop button
                        // stays hidden.
                        if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Operators_Read) != Status.ECRBusy)
                        {
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = global::ECR.Properties.Resources.sOperatori;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception e)
                    {
                        // The cursor is reset before the error dialog opens, and again after the
                        // try block on every path.
                        Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(global::ECR.Properties.Resources.sGreskaOperatorRead + e.Message, global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor = System.Windows.Forms.Cursors.Default;
                }
                else if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        // Same acceptance rule as the other branch: the grid is cleared only when
                        // the status is not ECRBusy.
                        if (Module.Instance.CommunicationObject.SendReadNewSP(GP100.CommandBytes.READ_CASHIERS, CommandType.Operators_Read) != Status.ECRBusy)
                        {
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = global::ECR.Properties.Resources.sOperatori;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception e)
                    {
                        Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(global::ECR.Properties.Resources.sGreskaOperatorRead + e.Message, global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor = System.Windows.Forms.Cursors.Default;
                }
                else { MessageBox.Show(global::ECR.Properties.Resources.sInterfejsNijePodrzan, global::ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information); }
            }
            else MessageBox.Show(global::ECR.Properties.Resources.sSerijskiPortZatvoren, global::ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Writes the grid to the device, and only for the first model group. Only the first 30
        /// rows are considered. For example, a grid with 40 rows sends at most rows 0 to 29.
        /// </summary>
        protected override void ReadSelected()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        // Cleared before filling because the write response handler reads this
                        // list back to update the grid. Any list left from an earlier write would
                        // otherwise be mixed in.
                        Module.Instance.CustomList.Clear();

                        for (int i = 0; i < 30 && i < dataGridView1.Rows.Count; i++)
                        {
                            // Rows whose number cell is null or empty are skipped. This includes
                            // the placeholder row when it falls within the first 30.
                            if (dataGridView1.Rows[i].Cells[0].Value != null && dataGridView1.Rows[i].Cells[0].Value.ToString() != "") //izbacuje prazne
                            {
                                string password = "";
                                // A null password is sent as an empty field, so a row with number
                                // 5 and no password becomes "5;<name>;".
                                if (dataGridView1.Rows[i].Cells[2].Value != null) password = dataGridView1.Rows[i].Cells[2].Value.ToString();

                                string name = dataGridView1.Rows[i].Cells[1].Value.ToString();

                                // The name is uppercased and passed through DecodeToType only for
                                // SerbianCyrillic or SerbianLatin. Any other encoding sends the cell text
                                // unchanged and not uppercased.
                                if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                    name = HARCodeTable.DecodeToType(dataGridView1.Rows[i].Cells[1].Value.ToString().ToUpper(), CodeType.SerbianCyrillic);
                                else
                                    if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                        name = HARCodeTable.DecodeToType(dataGridView1.Rows[i].Cells[1].Value.ToString().ToUpper(), CodeType.SerbianLatin);

                                // The response handler splits each record on ';' and reads fields
                                // 0, 1 and 2 as number, name and password.
                                Module.Instance.CustomList.Add(dataGridView1.Rows[i].Cells[0].Value.ToString() + ";" + name + ";" + password);
                            }
                        }
                        // If no row qualified, nothing is sent and no message appears.
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            // Uses the same one-byte payload as the read request, with the command
                            // type set to write. Label and stop-button changes happen only when
                            // the device is not busy.
                            if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Operators_Write) != Status.ECRBusy)
                            {
                                Module.Instance.LastLabelText = global::ECR.Properties.Resources.sOperatori;
                                label1.Text = global::ECR.Properties.Resources.sOperatori + " -> " + global::ECR.Properties.Resources.sUpis;
                                button9.Visible = true;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(global::ECR.Properties.Resources.sGreskaOperatorWrite + e.Message, global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor = System.Windows.Forms.Cursors.Default;
                }
               
                else { MessageBox.Show(global::ECR.Properties.Resources.sInterfejsNijePodrzan, global::ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information); }
            }
            else MessageBox.Show(global::ECR.Properties.Resources.sSerijskiPortZatvoren, global::ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// manipulations with the user interface are done in the main thread
        /// </summary>
        protected override void CommunicationObject_ResponseCommandExecuted(object sender, CommExeEventArgs e)
        {
            // Shows the count reported by the device in the label, for both read and write
            // commands. Control.Invoke throws InvalidOperationException when the label has no
            // window handle, for example after the view is closed. That exception is caught so the
            // communication side is not interrupted.
            if (e.CommandType == CommandType.Operators_Read)
            {
                try
                {
                    label1.Invoke(new MethodInvoker(delegate()
                    {
                        label1.Text = global::ECR.Properties.Resources.sOperatori + " -> " + global::ECR.Properties.Resources.sBrojProcitanih + " " + e.Number.ToString();
                    }));
                }
                catch (InvalidOperationException enp) { }
            }
            else if (e.CommandType == CommandType.Operators_Write)
            {
                try
                {
                    label1.Invoke(new MethodInvoker(delegate()
                    {
                        label1.Text = global::ECR.Properties.Resources.sOperatori + " -> " + global::ECR.Properties.Resources.sBrojUpisanih + " " + e.Number.ToString();
                    }));
                }
                catch (InvalidOperationException enp) { }
            }
        }

        /// <summary>
        /// manipulations with the user interface are done in the main thread
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
        {
            // Adds one grid row per record the device returned, but only when the status is
            // Success. The stop button is hidden whatever the status.
            if (e.CommandType == CommandType.Operators_Read)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            foreach (byte[] i in e.RecievedBytes)
                            {
                                // Each record is decoded as ASCII and split on ';'. Field 0 is
                                // ignored, and fields 1 to 3 become number, name and password. For
                                // example, "x;4;A;123" adds the row 4, A, 123.
                                string[] data_split = Encoding.ASCII.GetString(i).Split(';');
                                if (data_split.Length > 3)
                                {
                                    string name = data_split[2];

                                    // EncodeToType converts the device text back for display under
                                    // the same two encodings for which DecodeToType is applied
                                    // before sending.
                                    if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                        name = HARCodeTable.EncodeToType(data_split[2], CodeType.SerbianCyrillic);
                                    else
                                        if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                            name = HARCodeTable.EncodeToType(data_split[2], CodeType.SerbianLatin);

                                    dataGridView1.Rows.Add(data_split[1],
                                                           name,
                                                           data_split[3]);
                                }
                                else
                                {
                                    // A record with fewer than four fields shows an error and
                                    // stops processing the rest. Rows already added stay in the
                                    // grid, and the success text below is still appended.
                                    MessageBox.Show(global::ECR.Properties.Resources.sGreskaProcitaniString, global::ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            label1.Text += ". " + global::ECR.Properties.Resources.sCitanjeUspesno;
                        }
                    }));
                }
                catch (InvalidOperationException esec) { }
            }
        }

        /// <summary>
        /// manipulations with the user interface are done in the main thread
        /// </summary>
        protected override void CommunicationObject_ResponseCustomListRecieved(object sender, RRListEventArgs e)
        {
            // On a successful write, copies each sent record back into the grid rows that have the
            // same number. The grid then shows the name as it was sent, for example uppercased
            // under the Serbian encodings. The written count shown comes from
            // e.RecievedBytes.Count, not from CustomList.
            if (e.CommandType == CommandType.Operators_Write)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            string[] data_split;
                            foreach (string data in Module.Instance.CustomList)
                            {
                                data_split = data.Split(';');
                                // Count - 1 leaves out the placeholder row. Every matching row is
                                // updated, not only the first one found.
                                for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                                {
                                    if (dataGridView1.Rows[i].Cells[0].Value.ToString() == data_split[0])
                                    {
                                        string name = data_split[1];

                                        if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                            name = HARCodeTable.EncodeToType(data_split[1], CodeType.SerbianCyrillic);
                                        else
                                            if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                                name = HARCodeTable.EncodeToType(data_split[1], CodeType.SerbianLatin);

                                        // The name is re-encoded first, so the cell holds display
                                        // text rather than the device-coded form stored in
                                        // CustomList.
                                        dataGridView1.Rows[i].Cells[1].Value = name;
                                        dataGridView1.Rows[i].Cells[2].Value = data_split[2];
                                    }
                                }
                            }
                            // Replaces the label text completely instead of appending, so the
                            // "write" suffix set by ReadSelected is overwritten.
                            label1.Text = global::ECR.Properties.Resources.sOperatori + " -> " +
                                          global::ECR.Properties.Resources.sBrojUpisanih + " " + e.RecievedBytes.Count.ToString()
                                          + ". " + global::ECR.Properties.Resources.sUpisUspesan;
                            MessageBox.Show(global::ECR.Properties.Resources.sUpisOperatera, global::ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            button9.Visible = false;
                        }
                    }));
                }
                catch (InvalidOperationException esec) { }
            }
        }
    }
}
