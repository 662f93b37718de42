/*
 * Shows the register's cashier table as a grid of number, name and level, reads it from a GP100
 * register, writes it back, and moves it to and from CSV files. ReadAll sends the read and empties
 * the grid once the request is accepted; the reply handler then appends one row per record on the
 * UI thread. The write is ReadSelected, the second item of the read menu: it packs up to ten grid
 * rows into Module.Instance.CustomList and sends a one-byte command. Records on the link are
 * ordered name;number;level while the grid shows number, name, level, so both directions swap the
 * first two fields.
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
    /// GP100 cashiers: ten records of number, name and level. The register's table is read and
    /// written whole; results come back on the communication events from another thread.
    /// </summary>
    public class ContainerCashiers : ContainerBase
    {
        private DataGridView dataGridView1;
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn CashierNumber;
        private DataGridViewTextBoxColumn CashierName;
        private DataGridViewTextBoxColumn CashierLevel;
        private System.ComponentModel.IContainer components = null;

        public ContainerCashiers()
        {
            InitializeComponent();
            label1.Text += ECR.Properties.Resources.sKasiri;
            Localization();
            CustomizeButtons();
        }

        private void Localization()
        {
            // The level column keeps its designer text.
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sBroj;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sIme;
        }

        private void CustomizeButtons()
        {
            // Only the read split button stays, and it carries both the read and the write item;
            // the write and delete split buttons are hidden.
            splitButton1.Text = ECR.Properties.Resources.sKasiri;
            readArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sProcitajOperatere;
            writeArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sUpisiOperatere;
            button9.Visible = false;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
        }

        //import iz CSV: number;name;level, the operators' file layout
        private void button7_Click(object sender, EventArgs e)
        {
            openFileDialog1.Title = ECR.Properties.Resources.sOpenOperateriFile;
            openFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            openFileDialog1.FileName = ECR.Properties.Resources.sKasiri;
            DialogResult result = openFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Only a successful import is confirmed here; no message is shown when
                // ImportFromCSV returns false.
                if (DataExportImport.ImportFromCSV(ref dataGridView1, ref label1, ECR.Properties.Resources.sKasiri, FileType.Operators, openFileDialog1.FileName))
                    MessageBox.Show(ECR.Properties.Resources.sImportFromCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        //export to CSV
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = ECR.Properties.Resources.sSaveOperateriFile;
            saveFileDialog1.FileName = ECR.Properties.Resources.sKasiri;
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

        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                // Only the GP100 model is handled. Any other model gets a not-supported notice and
                // nothing is sent.
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The grid is cleared only when the request returns Success, so a refused
                        // or busy request leaves the rows in place. The reply's rows are appended,
                        // so without the clear they would follow the old ones.
                        if (Module.Instance.CommunicationObject.SendReadNewSP(GP100.CommandBytes.READ_CASHIERS, CommandType.Operators_Read) == Status.Success)
                        {
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sKasiri;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The cursor is reset before the message box so that it does not stay a
                        // wait cursor while the box is open.
                        Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaOperatorRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor = Cursors.Default;
                }
                else
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Writes the first ten rows as "name;number;level"; the register takes the whole table.
        /// </summary>
        protected override void ReadSelected()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The list lives in Module.Instance and is cleared first so that records
                        // from an earlier write do not remain. It is filled here and is not passed
                        // to the send call.
                        Module.Instance.CustomList.Clear();
                        // Rows are taken in grid order. The blank new-row placeholder and rows
                        // with an empty number are skipped, and collection stops at ten records.
                        // For example, number "3", name "ABC", level "2" becomes "ABC;3;2", and a
                        // null name or level becomes an empty field.
                        for (int i = 0; i < dataGridView1.Rows.Count && Module.Instance.CustomList.Count < 10; i++)
                        {
                            DataGridViewRow row = dataGridView1.Rows[i];
                            if (!row.IsNewRow && row.Cells[0].Value != null && row.Cells[0].Value.ToString() != "")
                                Module.Instance.CustomList.Add(Convert.ToString(row.Cells[1].Value) + ";" + row.Cells[0].Value.ToString() + ";" + Convert.ToString(row.Cells[2].Value));
                        }
                        // If no row qualifies, nothing is sent and no message is shown.
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            // Only Status.Success shows the cancel button and the write caption;
                            // any other status leaves both as they were.
                            if (Module.Instance.CommunicationObject.SendReadNewSP(new byte[] { 10 }, CommandType.Operators_Write) == Status.Success)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sKasiri;
                                label1.Text = ECR.Properties.Resources.sKasiri + " -> " + ECR.Properties.Resources.sUpis;
                                button9.Visible = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaOperatorWrite + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor = Cursors.Default;
                }
                else
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// manipulations with the user interface are done in the main thread
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
        {
            if (e.CommandType == CommandType.Operators_Read)
            {
                try
                {
                    // Invoke blocks the communication thread until the delegate finishes. If it
                    // throws InvalidOperationException because the control has no handle, the
                    // reply is dropped.
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        button9.Visible = false;
                        // A non-success reply only hides the cancel button. The grid stays as
                        // ReadAll left it, which after an accepted request is empty.
                        if (e.CommandStatus == Status.Success)
                        {
                            // Each record is "name;number;level".
                            foreach (string s in e.RecievedStrings)
                            {
                                // Fields 1, 0 and 2 go to number, name and level, so "ABC;3;2"
                                // gives the row 3, ABC, 2.
                                string[] data_split = s.Split(';');
                                dataGridView1.Rows.Add(data_split[1], data_split[0], data_split[2]);
                            }
                            label1.Text = ECR.Properties.Resources.sKasiri + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + e.RecievedStrings.Count.ToString()
                                          + ". " + ECR.Properties.Resources.sCitanjeUspesno;
                        }
                    }));
                }
                catch (InvalidOperationException) { }
            }
        }

        /// <summary>
        /// manipulations with the user interface are done in the main thread
        /// </summary>
        protected override void CommunicationObject_ResponseRecived(object sender, RREventArgs e)
        {
            if (e.CommandType == CommandType.Operators_Write)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            // The library reports how many entries it sent.
                            label1.Text = ECR.Properties.Resources.sKasiri + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + e.RecievedString
                                          + ". " + ECR.Properties.Resources.sUpisUspesan;
                            // Invoke waits for this delegate, so the communication thread stays
                            // blocked while the message box is open.
                            MessageBox.Show(ECR.Properties.Resources.sUpisOperatera, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }
                    }));
                }
                catch (InvalidOperationException) { }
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
        /// Besides the grid and dialogs, this wires the base's CSV buttons to the handlers above.
        /// The grid keeps the default user-added row, which is why the write skips IsNewRow. The
        /// level header keeps its designer text because Localization sets only the first two
        /// headers. At the end the grid is brought forward and the caption label is placed in front
        /// of it.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.CashierNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CashierName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CashierLevel = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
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
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.CashierNumber,
            this.CashierName,
            this.CashierLevel});
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 370);
            this.dataGridView1.TabIndex = 1;
            // 
            // CashierNumber
            // 
            this.CashierNumber.HeaderText = "Broj";
            this.CashierNumber.Name = "CashierNumber";
            this.CashierNumber.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // CashierName
            // 
            this.CashierName.HeaderText = "Ime";
            this.CashierName.Name = "CashierName";
            this.CashierName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.CashierName.Width = 170;
            // 
            // CashierLevel
            // 
            this.CashierLevel.HeaderText = "Nivo";
            this.CashierLevel.Name = "CashierLevel";
            this.CashierLevel.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ContainerCashiers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerCashiers";
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
