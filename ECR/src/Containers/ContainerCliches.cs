/*
 * Edits numbered text lines in a two-column grid (Line, Text) and moves them between that grid and
 * the ECR device over the serial port held by Module.Instance. ReadAll clears the grid and sends a
 * Cliche_Read request. The rows arrive later in CommunicationObject_ResponseListRecived, which
 * fills the grid on the UI thread through Invoke. ReadSelected packs up to 13 rows into the shared
 * Module.Instance.CustomList as "line;text" strings, padded by cell alignment and converted for
 * the Serbian encodings, then sends Cliche_Write. CommunicationObject_ResponseCustomListRecieved
 * reads that same list back to update the grid. Validation and key handlers keep committed rows
 * complete, line numbers unique integers and texts at most 18 characters.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using EleCasRegCom;

namespace ECR.Containers
{
    /// <summary>
    /// Overrides the ContainerBase hooks for alignment, reading, writing and device responses. It
    /// shares label1, button9 and the split buttons with the base, and shares
    /// Module.Instance.CustomList between a write request and its response.
    /// </summary>
    public class ContainerCliches : ContainerBase
    {
        /// <summary>
        /// Built in the constructor with the CRC16_IBM variant.
        /// </summary>
        private CRCalculator crc;
        private System.Windows.Forms.DataGridView dataGridView1;
        private System.Windows.Forms.DataGridViewTextBoxColumn Line;
        /// <summary>
        /// Because this field is named Text, it hides the inherited Text property inside this
        /// class. The this.Text assignments in InitializeComponent therefore configure this column,
        /// not a control caption.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn Text;
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run first, because Localization indexes dataGridView1.Columns,
        /// which exist only after it. label1.Text is appended to, not replaced.
        /// </summary>
        public ContainerCliches()
        {
            InitializeComponent();
            label1.Text += ECR.Properties.Resources.sKlisei;
            Localization();
            CustomizeButtons();
            crc = new CRCalculator(CRCalculator.CRCType.CRC16_IBM);
        }

        /// <summary>
        /// Indexes 0 and 1 depend on the Line, Text order of the Columns.AddRange call in
        /// InitializeComponent. Only the header captions change; CellValidating still switches on
        /// the column Names "Line" and "Text".
        /// </summary>
        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sRed;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sText;
        }

        /// <summary>
        /// Hides button7 and button8, which are wired to the CSV import and export handlers, along
        /// with splitButton2 and splitButton3, and shows button2 to button4.
        /// </summary>
        private void CustomizeButtons()
        {
            splitButton1.Text = ECR.Properties.Resources.sKlisei;
            readArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sProcitajKlise;
            writeArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sUpisiKlise;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
            button7.Visible = false;
            button8.Visible = false;
            button2.Visible = true;
            button3.Visible = true;
            button4.Visible = true;
        }

        /// <summary>
        /// Sets the style on column 1 (Text) of the row holding the first selected cell, whichever
        /// column is selected. ReadSelected later reads this style to decide the padding. With no
        /// selection nothing changes.
        /// </summary>
        protected override void AlignLeft()
        {
            if (dataGridView1.SelectedCells.Count > 0)
                dataGridView1.Rows[dataGridView1.SelectedCells[0].RowIndex].Cells[1].Style.Alignment = DataGridViewContentAlignment.MiddleLeft;
        }

        /// <summary>
        /// ReadSelected centres text that has this style by adding only leading spaces.
        /// </summary>
        protected override void AlignCenter()
        {
            if (dataGridView1.SelectedCells.Count > 0)
                dataGridView1.Rows[dataGridView1.SelectedCells[0].RowIndex].Cells[1].Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
        }

        /// <summary>
        /// ReadSelected pads text that has this style to the full line width.
        /// </summary>
        protected override void AlignRight()
        {
            if (dataGridView1.SelectedCells.Count > 0)
                dataGridView1.Rows[dataGridView1.SelectedCells[0].RowIndex].Cells[1].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
        }

        //import iz CSV
        private void button7_Click(object sender, EventArgs e)
        {
            // When the dialog is cancelled, nothing is imported. When ImportFromCSV returns false,
            // no message is shown here, unlike the export handler.
            openFileDialog1.Title = ECR.Properties.Resources.sOpenKliseiFile;
            openFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            openFileDialog1.FileName = ECR.Properties.Resources.sKlisei;
            DialogResult result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (DataExportImport.ImportFromCSV(ref dataGridView1, ref label1, ECR.Properties.Resources.sKlisei, FileType.Cliches, openFileDialog1.FileName))
                    MessageBox.Show(ECR.Properties.Resources.sImportFromCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        //export to CSV
        private void button8_Click(object sender, EventArgs e)
        {
            // A false result from ExportToCSV shows an error box; a true result shows a
            // confirmation.
            saveFileDialog1.Title = ECR.Properties.Resources.sSaveKliseiFile;
            saveFileDialog1.FileName = ECR.Properties.Resources.sKlisei;
            saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            DialogResult result = saveFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (DataExportImport.ExportToCSV(ref dataGridView1, saveFileDialog1.FileName))
                    MessageBox.Show(ECR.Properties.Resources.sExportToCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(ECR.Properties.Resources.sGreskaExportToCSV, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Setting e.Cancel keeps the user in the cell until the value passes. Each rejection also
        /// writes the error to label1 and shows a message box.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // Skips the last grid row, which is the new-row placeholder, so typing in it is never
            // rejected.
            if (e.RowIndex + 1 < dataGridView1.Rows.Count)
            {
                int _index;
                switch (dataGridView1.Columns[e.ColumnIndex].Name)
                {
                    case "Line":
                        if (dataGridView1.Rows.Count > 1)
                        {
                            //check for duplication
                            for (_index = 0; _index < dataGridView1.Rows.Count - 1; _index++)
                            {
                                if (_index != e.RowIndex)
                                {
                                    // Compares text, not numbers, so "03" and "3" are not treated
                                    // as duplicates even though both parse to 3. Only committed
                                    // rows other than the edited one are compared.
                                    if (dataGridView1.Rows[_index].Cells[0].Value.ToString() == e.FormattedValue.ToString())
                                    {
                                        e.Cancel = true;
                                        label1.Text = ECR.Properties.Resources.sKlisei + " -> " + string.Format(ECR.Properties.Resources.sGreskaDupliranIndeks, e.FormattedValue.ToString(), ECR.Properties.Resources.sRed);
                                        MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaDupliranIndeks, e.FormattedValue.ToString(), ECR.Properties.Resources.sRed), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }
                        }
                        // The conversion serves only as a check. "12a" and "" throw
                        // FormatException, and values beyond the Int32 range throw
                        // OverflowException; all of them are caught and rejected. A duplicate that
                        // is also non-numeric shows two message boxes.
                        try
                        {
                            int row = Convert.ToInt32(e.FormattedValue);
                        }
                        catch (Exception)
                        {
                            e.Cancel = true;
                            label1.Text = ECR.Properties.Resources.sKlisei + " -> " + string.Format(ECR.Properties.Resources.sGreskaFormatBroj, e.FormattedValue.ToString(), ECR.Properties.Resources.sRed);
                            MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaFormatBroj, e.FormattedValue.ToString(), ECR.Properties.Resources.sRed), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "Text":
                        // Trimmed length over 18 is refused, so a 19-character text is rejected
                        // while surrounding spaces are ignored. The limit is 18 for every model,
                        // although ReadSelected pads to 24 for DP50.
                        if (e.FormattedValue.ToString().Trim().Length > 18)
                        {
                            e.Cancel = true;
                            label1.Text = ECR.Properties.Resources.sKlisei + " -> " + ECR.Properties.Resources.sGreskaDuzinaKlisea;
                            MessageBox.Show(ECR.Properties.Resources.sGreskaDuzinaKlisea, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Delete and Backspace remove the current committed row after a Yes answer. The
        /// placeholder row is left alone.
        /// </summary>
        private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == System.Windows.Forms.Keys.Delete || e.KeyCode == System.Windows.Forms.Keys.Back)
            {
                if (!dataGridView1.Rows[dataGridView1.CurrentRow.Index].IsNewRow)
                {
                    if (MessageBox.Show(ECR.Properties.Resources.sPotvrdaBrisanja, ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        dataGridView1.Rows.RemoveAt(dataGridView1.CurrentRow.Index);
                    }
                }
            }
            if (e.KeyCode == Keys.Escape)
            {
                // True when the current row is the last committed row. For example, with 5 rows
                // including the placeholder, index 3 gives 3 + 2 = 5. Such a row is discarded only
                // when one of its cells is still null. This is the way out of an incomplete row
                // that RowValidating would otherwise hold.
                if ((dataGridView1.CurrentRow.Index + 2) == dataGridView1.Rows.Count)
                {
                    bool _isRowComplete = true;
                    for (int i = 0; i < dataGridView1.Columns.Count; i++)
                    {
                        if (dataGridView1.Rows[dataGridView1.CurrentRow.Index].Cells[i].Value == null)
                        {
                            _isRowComplete = false;
                            break;
                        }
                    }
                    if (!_isRowComplete)
                    {
                        dataGridView1.Rows.RemoveAt(dataGridView1.CurrentRow.Index);
                    }
                }
                else if (dataGridView1.CurrentRow.Index == 0 && MessageBox.Show(ECR.Properties.Resources.sPotvrdaSvihBrisanja, ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    dataGridView1.Rows.Clear();
            }
        }

        /// <summary>
        /// Refuses to leave a committed row while any of its cells is null. It moves the current
        /// cell to the first empty one and opens it for editing.
        /// </summary>
        private void dataGridView1_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex + 1 < dataGridView1.Rows.Count)
            {
                for (int _index = 0; _index < dataGridView1.Columns.Count; _index++)
                {
                    if (dataGridView1.Rows[e.RowIndex].Cells[_index].Value == null)
                    {
                        dataGridView1.CurrentCell = dataGridView1.Rows[e.RowIndex].Cells[_index];
                        dataGridView1.BeginEdit(true);
                        e.Cancel = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Only the listed models are supported. The grid is cleared only when the request does not
        /// report Status.ECRBusy. The rows are then added in
        /// CommunicationObject_ResponseListRecived, and button9 stays visible until that response
        /// hides it.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                // Same list of supported models as in ReadSelected. Any other model only gets the
                // not-supported message.
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The single byte 10 is passed with Cliche_Read. When the call reports
                        // ECRBusy, the grid and label are left as they were.
                        if (Module.Instance.CommunicationObject.SendReadSP(new[] { (byte)10 }, CommandType.Cliche_Read) != Status.ECRBusy)
                        {
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sKlisei;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The cursor is restored here and again after the try block, so it resets
                        // on both the success path and the error path.
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaClicheRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// Despite the name, this sends the grid to the device with Cliche_Write. Rows.Count &gt; 1
        /// requires at least one row besides the placeholder.
        /// </summary>
        protected override void ReadSelected()
        {
            if (Module.Instance.SerialPort.IsOpen && dataGridView1.Rows.Count > 1)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    // CustomList is cleared first so the response handler sees only this call's
                    // entries.
                    Module.Instance.CustomList.Clear();
                    // Only the first 13 grid rows are considered; in a 20-row grid, rows 13 to 19
                    // are never sent. Rows with an empty or null line number, including the
                    // placeholder, are skipped.
                    for (int i = 0; i < 13 && i < dataGridView1.Rows.Count; i++)
                    {
                        if (dataGridView1.Rows[i].Cells[0].Value != null && dataGridView1.Rows[i].Cells[0].Value.ToString() != "")
                        {
                            string _txt = "";
                            if (dataGridView1.Rows[i].Cells[1].Value != null)
                                _txt = dataGridView1.Rows[i].Cells[1].Value.ToString().Trim();
                            //aligning
                            int _numOfSpaces, _index;
                            // Only right and center alignment add padding; left-aligned text is
                            // sent trimmed. The line width is 24 for DP50 and 18 for the other
                            // models. Example: "ABC" right-aligned on an 18-wide line gets 15
                            // leading spaces. Text at or over the width is sent unchanged.
                            if (dataGridView1.Rows[i].Cells[1].Style.Alignment == DataGridViewContentAlignment.MiddleRight)
                            {
                                if (Module.Instance.ECRModel == ECRModel.DP50)
                                {
                                    if (_txt.Length < 24)
                                    {
                                        _numOfSpaces = 24 - _txt.Length;
                                        for (_index = 0; _index < _numOfSpaces; _index++)
                                            _txt = " " + _txt;
                                    }
                                }
                                else
                                {
                                    if (_txt.Length < 18)
                                    {
                                        _numOfSpaces = 18 - _txt.Length;
                                        for (_index = 0; _index < _numOfSpaces; _index++)
                                            _txt = " " + _txt;
                                    }
                                }
                            }
                            else if (dataGridView1.Rows[i].Cells[1].Style.Alignment == DataGridViewContentAlignment.MiddleCenter)
                            {
                                if (Module.Instance.ECRModel == ECRModel.DP50)
                                {
                                    if (_txt.Length < 24)
                                    {
                                        _numOfSpaces = 24 - _txt.Length;
                                        // Half the free space is rounded up and added in front
                                        // only. Example: "ABC" on an 18-wide line leaves 15 spaces
                                        // free, and Ceiling(7.5) gives 8 leading spaces with no
                                        // trailing spaces.
                                        _numOfSpaces = (int)Math.Ceiling(_numOfSpaces / 2.0);
                                        for (_index = 0; _index < _numOfSpaces; _index++)
                                            _txt = " " + _txt;
                                    }
                                }
                                else
                                {
                                    if (_txt.Length < 18)
                                    {
                                        _numOfSpaces = 18 - _txt.Length;
                                        _numOfSpaces = (int)Math.Ceiling(_numOfSpaces / 2.0);
                                        for (_index = 0; _index < _numOfSpaces; _index++)
                                            _txt = " " + _txt;
                                    }
                                }
                            }

                            // Only SerbianCyrillic and SerbianLatin text is converted, and it is uppercased
                            // first. Any other encoding type sends the padded text as it is.
                            string _encodedText = _txt;
                            if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                _encodedText = EleCasRegCom.HARCodeTable.DecodeToType(_txt.ToUpper(), CodeType.SerbianCyrillic);
                            else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                _encodedText = EleCasRegCom.HARCodeTable.DecodeToType(_txt.ToUpper(), CodeType.SerbianLatin);

                            // The entry format is line number, ';', then the padded and converted
                            // text. CommunicationObject_ResponseCustomListRecieved splits each
                            // entry on ';' to match it back to a grid row.
                            Module.Instance.CustomList.Add(dataGridView1.Rows[i].Cells[0].Value.ToString() + ";" + _encodedText);
                        }
                    }

                    // When no row had a line number, nothing is sent and no message is shown.
                    if (Module.Instance.CustomList.Count > 0)
                    {
                        // Uses the same byte 10 as ReadAll, but with Cliche_Write. button9 stays
                        // visible until CommunicationObject_ResponseCustomListRecieved hides it.
                        if (Module.Instance.CommunicationObject.SendReadSP(new[] { (byte)10 }, CommandType.Cliche_Write) != Status.ECRBusy)
                        {
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sKlisei;
                            label1.Text = ECR.Properties.Resources.sKlisei + " -> " + ECR.Properties.Resources.sUpis;
                            button9.Visible = true;
                        }
                    }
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
        /// Shows progress only. e.Number is reported as the count read for Cliche_Read and as the
        /// count written for Cliche_Write.
        /// </summary>
        protected override void CommunicationObject_ResponseCommandExecuted(object sender, CommExeEventArgs e)
        {
            if (e.CommandType == CommandType.Cliche_Read)
            {
                try
                {
                    // Updates label1 through Invoke so the change runs on the control's thread.
                    // The InvalidOperationException that Invoke raises when the control has no
                    // handle is swallowed, so progress is simply not shown.
                    label1.Invoke((MethodInvoker)delegate ()
                    {
                        label1.Text = ECR.Properties.Resources.sKlisei + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + e.Number.ToString();
                    });
                }
                catch (InvalidOperationException) { }
            }
            else if (e.CommandType == CommandType.Cliche_Write)
            {
                try
                {
                    label1.Invoke((MethodInvoker)delegate ()
                    {
                        label1.Text = ECR.Properties.Resources.sKlisei + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + e.Number.ToString();
                    });
                }
                catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// Handles only Cliche_Read responses. button9 is hidden whatever the status. On a
        /// non-success status no rows are added, so the grid stays as ReadAll cleared it.
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
        {
            if (e.CommandType == CommandType.Cliche_Read)
            {
                try
                {
                    this.Invoke((MethodInvoker)delegate ()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            //ocitaj svaki element liste
                            foreach (byte[] b in e.RecievedBytes)
                            {
                                //1 - red
                                //2 - text
                                //razdeli string
                                string[] _splited = Encoding.ASCII.GetString(b).Split(';');
                                // A usable entry needs more than 3 ';'-separated fields. Field 1
                                // becomes the line and field 2 the text; fields 0 and 3 onward are
                                // ignored. For example, "x;3;HELLO;y" adds the row ("3", "HELLO").
                                if (_splited.Length > 3)
                                {
                                    string _resStr = _splited[2];
                                    // This direction uses EncodeToType, while ReadSelected uses
                                    // DecodeToType before sending. Other encoding types keep the
                                    // ASCII text unchanged.
                                    if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                        _resStr = EleCasRegCom.HARCodeTable.EncodeToType(_splited[2], CodeType.SerbianCyrillic);
                                    else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                        _resStr = EleCasRegCom.HARCodeTable.EncodeToType(_splited[2], CodeType.SerbianLatin);

                                    dataGridView1.Rows.Add(
                                        _splited[1],
                                        _resStr
                                    );
                                }
                                else
                                {
                                    MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    // The first malformed entry stops the loop. Rows already added
                                    // stay in the grid, and the success text below is still
                                    // appended.
                                    break;
                                }
                            }
                            label1.Text += ". " + ECR.Properties.Resources.sCitanjeUspesno;
                        }
                    });
                }
                catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// Handles only Cliche_Write responses. On success, the grid cells are overwritten with the
        /// text actually sent.
        /// </summary>
        protected override void CommunicationObject_ResponseCustomListRecieved(object sender, RRListEventArgs e)
        {
            if (e.CommandType == CommandType.Cliche_Write)
            {
                try
                {
                    this.Invoke((MethodInvoker)delegate ()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            foreach (string s in Module.Instance.CustomList)
                            {
                                // Index 0 is the line number and index 1 the sent text. The split
                                // assumes the entry format built in ReadSelected.
                                string[] _splitedString = s.Split(';');
                                // Stops before the last row, the new-row placeholder. Rows with
                                // no line number were not sent and are passed over.
                                for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                                {
                                    if (dataGridView1.Rows[i].Cells[0].Value != null && dataGridView1.Rows[i].Cells[0].Value.ToString() == _splitedString[0])
                                    {
                                        string _txt = _splitedString[1];
                                        if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                            _txt = EleCasRegCom.HARCodeTable.EncodeToType(_splitedString[1], CodeType.SerbianCyrillic);
                                        else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                            _txt = EleCasRegCom.HARCodeTable.EncodeToType(_splitedString[1], CodeType.SerbianLatin);
                                        // The cell now shows the padded form. For example, a
                                        // right-aligned "ABC" becomes 15 spaces followed by "ABC",
                                        // and under the Serbian encodings it is also uppercased by
                                        // ReadSelected.
                                        dataGridView1.Rows[i].Cells[1].Value = _txt;
                                    }
                                }
                            }
                            // The written count comes from the number of received entries, not
                            // from CustomList.Count.
                            label1.Text = ECR.Properties.Resources.sKlisei + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + e.RecievedBytes.Count.ToString() + ". " + ECR.Properties.Resources.sUpisUspesan;
                            MessageBox.Show(ECR.Properties.Resources.sUpisKlisea, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            button9.Visible = false;
                        }
                    });
                }
                catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// components is never assigned in the shown code, so the check normally skips straight to
        /// the base disposal.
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
        /// Creates the grid and its Line and Text columns and attaches the CSV, validation and key
        /// handlers. The SetChildIndex calls reorder the controls so that label1 and the grid end
        /// up in front. The column Names set here are the strings CellValidating switches on, so
        /// renaming a column disables its validation.
        /// </summary>
        private void InitializeComponent()
        {
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Line = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Text = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            this.button7.Click += new System.EventHandler(this.button7_Click);
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.AlternatingRowsDefaultCellStyle.BackColor = System.Drawing.Color.Azure;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Line,
            this.Text});
            this.dataGridView1.GridColor = System.Drawing.Color.DarkGray;
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 370);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating);
            this.dataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyDown);
            // 
            // Line
            // 
            this.Line.HeaderText = "Line";
            this.Line.Name = "Line";
            this.Line.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // Text
            // 
            this.Text.HeaderText = "Text";
            this.Text.Name = "Text";
            this.Text.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Text.Width = 180;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ContainerCliches
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerCliches";
            this.Controls.SetChildIndex(this.button9, 0);
            this.Controls.SetChildIndex(this.button7, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
