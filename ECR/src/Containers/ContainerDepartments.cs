/*
 * Shows a GP100 register's departments in a grid of row number, name and price, and sends edited
 * names back over the open serial port. ReadAll and ReadSelected only start a request and show
 * button9 once it is accepted. The list reply then fills the grid in
 * CommunicationObject_ResponseListRecived, and the write reply is confirmed in
 * CommunicationObject_ResponseRecived; both handlers hide button9 again. The names to write are
 * staged in the shared Module.Instance.CustomList, which the write handler reads again to report
 * how many were written. The grid can also be exported to CSV.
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
    /// GP100 departments: eight names with their prices. Only the names are written back; results
    /// come back on the communication events from another thread.
    /// </summary>
    public class ContainerDepartments : ContainerBase
    {
        private DataGridView dataGridView1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn Row;
        private DataGridViewTextBoxColumn DepartmentName;
        private DataGridViewTextBoxColumn Price;
        private System.ComponentModel.IContainer components = null;

        public ContainerDepartments()
        {
            // Must come first, since Localization indexes the grid's three columns.
            InitializeComponent();
            label1.Text += ECR.Properties.Resources.sOdeljenja;
            Localization();
            CustomizeButtons();
        }

        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sRed;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sOdeljenje;
            dataGridView1.Columns[2].HeaderText = ECR.Properties.Resources.sCena;
        }

        private void CustomizeButtons()
        {
            splitButton1.Text = ECR.Properties.Resources.sOdeljenja;
            readArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sProcitajOdeljenja;
            writeArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sUpisi;
            // button9 starts hidden and is shown only after a read or write request has been
            // accepted.
            button9.Visible = false;
            button7.Visible = false;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
        }

        //export to CSV
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = ECR.Properties.Resources.sOdeljenja;
            saveFileDialog1.FileName = ECR.Properties.Resources.sOdeljenja;
            saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            DialogResult result = saveFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                // Writes every row and column, including row numbers and formatted prices.
                if (DataExportImport.ExportToCSVFullGrid(ref dataGridView1, saveFileDialog1.FileName))
                    MessageBox.Show(ECR.Properties.Resources.sExportToCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(ECR.Properties.Resources.sGreskaExportToCSV, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Only GP100 is served; the request's status comes back at once, while the records arrive
        /// later through the list event.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The grid is cleared only when the request is accepted, so a refused
                        // request leaves the previous list on screen. Because the handler appends
                        // rows, a second read would duplicate them without this clear.
                        if (Module.Instance.CommunicationObject.SendReadNewSP(GP100.CommandBytes.READ_DEPARTMENTS, CommandType.Department_Read) == Status.Success)
                        {
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sOdeljenja;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaOdeljenjaRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
        /// Writes the eight names; a name longer than 18 characters stops the write before
        /// anything is sent.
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
                        // CustomList is shared module state; it is emptied and refilled on every
                        // attempt, and the write handler later reads its count.
                        Module.Instance.CustomList.Clear();
                        // Takes at most the first eight rows; any rows after the eighth are never
                        // written.
                        for (int i = 0; i < dataGridView1.Rows.Count && i < 8; i++)
                        {
                            // Convert.ToString turns a null cell into an empty string, so an empty
                            // name is accepted and staged as is.
                            string name = Convert.ToString(dataGridView1.Rows[i].Cells[1].Value);
                            // The limit is 18 characters: an 18-character name passes, while a
                            // 19-character one stops the whole write.
                            if (name.Length > 18)
                            {
                                // The cursor is reset here because the return below skips the
                                // reset after the try block.
                                Cursor = Cursors.Default;
                                label1.Text = ECR.Properties.Resources.sOdeljenja + " -> " + ECR.Properties.Resources.sGreskaDuzinaOdeljenja;
                                MessageBox.Show(ECR.Properties.Resources.sGreskaDuzinaOdeljenja, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                // Returns without sending; names already added stay in CustomList
                                // until the next attempt clears it.
                                return;
                            }
                            Module.Instance.CustomList.Add(name);
                        }
                        // An empty grid, e.g. before any read, sends nothing and shows no message.
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            // The command buffer is the single byte 10 tagged Department_Write;
                            // the names are not in it and were staged in CustomList just above.
                            if (Module.Instance.CommunicationObject.SendReadNewSP(new byte[] { 10 }, CommandType.Department_Write) == Status.Success)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sOdeljenja;
                                // The caption shows a write in progress until the reply handler
                                // replaces it.
                                label1.Text = ECR.Properties.Resources.sOdeljenja + " -> " + ECR.Properties.Resources.sUpis;
                                button9.Visible = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sUpisNeUspesan + " " + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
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
            // Only Department_Read lists are handled here; other command types pass through
            // untouched.
            if (e.CommandType == CommandType.Department_Read)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        // Hidden whatever the status, since the request is no longer pending.
                        button9.Visible = false;
                        // On failure the grid stays as ReadAll cleared it and the caption is not
                        // updated.
                        if (e.CommandStatus == Status.Success)
                        {
                            // Each record is "name;price", the price in hundredths.
                            int row = 0;
                            // Rows are numbered from 1 in arrival order; e.g. the records
                            // "MILK;12345" and "BREAD;990" become rows 1 and 2, with each price
                            // text passed through FormatPrice.
                            foreach (string s in e.RecievedStrings)
                            {
                                string[] data_split = s.Split(';');
                                row++;
                                dataGridView1.Rows.Add(row.ToString(), data_split[0], Module.Instance.FormatPrice(data_split[1], null));
                            }
                            // Reports the number of records read, which equals the number of rows
                            // added.
                            label1.Text = ECR.Properties.Resources.sOdeljenja + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + row.ToString()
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
            // Only the write verdict is handled here; read lists arrive through the list event.
            if (e.CommandType == CommandType.Department_Write)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            // Reports CustomList.Count, the names ReadSelected staged (at most
                            // eight), not a count taken from the reply.
                            label1.Text = ECR.Properties.Resources.sOdeljenja + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + Module.Instance.CustomList.Count.ToString()
                                          + ". " + ECR.Properties.Resources.sUpisUspesan;
                            MessageBox.Show(ECR.Properties.Resources.sUpisOdeljenja, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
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
        /// Builds the three-column grid with user row adding, deleting and resizing turned off. The
        /// row-number and price columns are read-only, so only names can be edited. No column
        /// sorts, which keeps the row order as the order the names are sent in. button8 is wired to
        /// the CSV export.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.Row = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.DepartmentName = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Price = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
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
            this.Row,
            this.DepartmentName,
            this.Price});
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 370);
            this.dataGridView1.TabIndex = 1;
            // 
            // Row
            // 
            this.Row.HeaderText = "Red";
            this.Row.Name = "Row";
            this.Row.ReadOnly = true;
            this.Row.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Row.Width = 50;
            // 
            // DepartmentName
            // 
            this.DepartmentName.HeaderText = "Odeljenje";
            this.DepartmentName.Name = "DepartmentName";
            this.DepartmentName.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.DepartmentName.Width = 170;
            // 
            // Price
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Price.DefaultCellStyle = dataGridViewCellStyle2;
            this.Price.HeaderText = "Cena";
            this.Price.Name = "Price";
            this.Price.ReadOnly = true;
            this.Price.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // ContainerDepartments
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerDepartments";
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
