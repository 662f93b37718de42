/*
 * Reads the operator register report from the cash register and shows it in a grid that can be
 * saved as CSV. ReadAll only sends the request over the serial link; the results come back later
 * through the two overridden communication handlers. The executed handler writes the number of
 * records read into label1, and the list handler turns the records into grid rows. Both handlers
 * hop onto the UI thread with Invoke. button9 is shown while a read is pending and hidden when the
 * list arrives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using EleCasRegCom;

namespace ECR.Containers
{
    public class ContainerOperatorRegisters : ContainerBase
    {
        private CRCalculator crc;
        private DataGridView dataGridView1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn Row;
        private DataGridViewTextBoxColumn Operator;
        private DataGridViewTextBoxColumn FRNumber;
        private DataGridViewTextBoxColumn OperatorIncome;
        private DataGridViewTextBoxColumn CashIncome;
        private DataGridViewTextBoxColumn CheckIncome;
        private DataGridViewTextBoxColumn CardIncome;
        private System.ComponentModel.IContainer components = null;

        
        public ContainerOperatorRegisters()
        {
            InitializeComponent();
            // Appends to the label text already set up by the base container rather than replacing
            // it.
            label1.Text += ECR.Properties.Resources.sOperatorRegistri;
            // Must run after InitializeComponent, because the grid columns only exist once it has
            // run.
            Localization();
            CustomizeButtons();
            crc = new CRCalculator(CRCalculator.CRCType.CRC8);
        }

        private void Localization()
        {
            // The indexes follow the column order given to Columns.AddRange in InitializeComponent
            // (Row, Operator, FRNumber, OperatorIncome, CashIncome, CheckIncome, CardIncome), so
            // reordering columns there mislabels these headers.
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sRed;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sBrojOperatera;
            dataGridView1.Columns[2].HeaderText = ECR.Properties.Resources.sBrojFI;
            dataGridView1.Columns[3].HeaderText = ECR.Properties.Resources.sPrometOperatera;
            dataGridView1.Columns[4].HeaderText = ECR.Properties.Resources.sPrometKes;
            dataGridView1.Columns[5].HeaderText = ECR.Properties.Resources.sPrometCek;
            dataGridView1.Columns[6].HeaderText = ECR.Properties.Resources.sPrometKartica;
        }

        /// <summary>
        /// Keeps button1 as the report's caption and hides button7 and the three split buttons for
        /// this view.
        /// </summary>
        private void CustomizeButtons()
        {
            button1.Text = ECR.Properties.Resources.sOperatorRegistri;
            button1.Visible = true;
            button7.Visible = false;
            splitButton1.Visible = false;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
        }

        /// <summary>
        /// Export button handler. Cancelling the dialog does nothing; otherwise the whole grid is
        /// written to the chosen file, and the bool returned by ExportToCSVFullGrid picks the
        /// success or error message.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = ECR.Properties.Resources.sSaveOprRepFile;
            saveFileDialog1.FileName = ECR.Properties.Resources.sOperatorRegistri;
            saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv";

            DialogResult dr = saveFileDialog1.ShowDialog();
            if (dr == DialogResult.OK)
            {
                if (DataExportImport.ExportToCSVFullGrid(ref dataGridView1, saveFileDialog1.FileName))
                    MessageBox.Show(ECR.Properties.Resources.sExportToCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                else
                    MessageBox.Show(ECR.Properties.Resources.sGreskaExportToCSV, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Starts a read only when the serial port is open and the model is one of the five listed.
        /// Otherwise it shows a notice and sends nothing.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if ((Module.Instance.ECRModel == ECRModel.DP500) ||
                        (Module.Instance.ECRModel == ECRModel.DP50D) ||
                        (Module.Instance.ECRModel == ECRModel.MP55LD) ||
                        (Module.Instance.ECRModel == ECRModel.MP55) ||
                        (Module.Instance.ECRModel == ECRModel.DP50))

                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The grid is cleared and button9 shown only when the register did not
                        // answer ECRBusy. A busy register leaves the previous rows and state
                        // untouched.
                        if (Module.Instance.CommunicationObject.SendReadSP(
                                                new byte[] { 10 }, CommandType.OperatorRegister) !=
                                                                                            Status.ECRBusy)
                        {
                            dataGridView1.Rows.Clear();
                            // Stores the report title on the shared module instance so other parts
                            // of the program can tell which read was last started.
                            Module.Instance.LastLabelText = (ECR.Properties.Resources.sOperatorRegistri);
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The cursor is reset here as well as after the try, so it returns to
                        // normal before the modal error box appears.
                        Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaOpRegRepRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Shows the running count of records read (e.Number) next to the report title.
        /// InvalidOperationException from Invoke, for example when label1 has no window handle, is
        /// ignored.
        /// </summary>
        protected override void CommunicationObject_ResponseCommandExecuted(object sender, CommExeEventArgs e)
        {
            if (e.CommandType== CommandType.OperatorRegister)
            {
                try
                {
                    label1.Invoke(new MethodInvoker(delegate()
                    {
                        label1.Text = (ECR.Properties.Resources.sOperatorRegistri + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + e.Number.ToString());
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Runs once the register has delivered the whole list. button9 is hidden whatever the
        /// status, but rows are only built when the status is Success.
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
        {
            if (e.CommandType == CommandType.OperatorRegister)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        button9.Visible = false;
                        
                        if (e.CommandStatus == Status.Success)
                        {
                            int count = 0;
                            string[] odg;
                            string opr = "0";
                            string fi = "0";
                            string total = "0.00";
                            string cash = "0.00";
                            string check = "0.00";
                            string card = "0.00";

                            foreach (byte[] b in e.RecievedBytes)
                            {
                                // Each received byte array is one ASCII record of
                                // semicolon-separated fields. More than 19 fields are needed
                                // because index 19 is read.
                                odg = ASCIIEncoding.ASCII.GetString(b).Split(new char[] { ';' });
                                if (odg.Length > 19)
                                {
                                    // Counts every well-formed record, including ones skipped
                                    // below, so the Row column can have gaps: if only records 1
                                    // and 3 are kept, the rows show 1 and 3.
                                    count++;

                                    // Reset for every record so that empty fields fall back to
                                    // defaults instead of keeping the previous record's values.
                                    opr = "0";
                                    fi = "0";
                                    total = "0.00";
                                    cash = "0.00";
                                    check = "0.00";
                                    card = "0.00";

                                    // Fields 3, 4 and 5 hold the operator, the FR number and the
                                    // total. Fields 16, 17 and 19 hold cash, check and card.
                                    if (odg[3] != "")
                                        opr = odg[3];
                                    if (odg[4] != "")
                                        fi = odg[4];
                                    if (odg[5] != "")
                                        total = odg[5];
                                    if (odg[16] != "")
                                        cash = odg[16];
                                    if (odg[17] != "")
                                        check = odg[17];
                                    if (odg[19] != "")
                                        card = odg[19];

                                    // Rows whose FR number is "0" or whose total is "0.00" are
                                    // dropped. The test compares text, so only those exact strings
                                    // are filtered.
                                    if ((fi != "0") && (total != "0.00"))
                                        dataGridView1.Rows.Add(new object[] { count.ToString(), opr, fi, total, cash, check, card });
                                }
                                else
                                {
                                    // A short record stops parsing for the rest of the list. Rows
                                    // already added stay in the grid.
                                    MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }

                            button9.Visible = false;
                            // Appends to the label text that the executed handler set with the
                            // record count.
                            label1.Text += ". " + ECR.Properties.Resources.sCitanjeUspesno;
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Also wires button8 to the CSV export handler. The order passed to Columns.AddRange fixes
        /// the column indexes that Localization relies on.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.Row = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Operator = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.FRNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.OperatorIncome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CashIncome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CheckIncome = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.CardIncome = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
            dataGridViewCellStyle6.BackColor = System.Drawing.Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle6;
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.Row,
            this.Operator,
            this.FRNumber,
            this.OperatorIncome,
            this.CashIncome,
            this.CheckIncome,
            this.CardIncome});
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 370);
            this.dataGridView1.TabIndex = 9;
            // 
            // Row
            // 
            this.Row.HeaderText = "Row";
            this.Row.Name = "Row";
            this.Row.ReadOnly = true;
            this.Row.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Row.Width = 50;
            // 
            // Operator
            // 
            dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Operator.DefaultCellStyle = dataGridViewCellStyle1;
            this.Operator.HeaderText = "Operator";
            this.Operator.Name = "Operator";
            this.Operator.ReadOnly = true;
            this.Operator.Width = 70;
            // 
            // FRNumber
            // 
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.FRNumber.DefaultCellStyle = dataGridViewCellStyle2;
            this.FRNumber.HeaderText = "FRNumber";
            this.FRNumber.Name = "FRNumber";
            this.FRNumber.ReadOnly = true;
            this.FRNumber.Width = 70;
            // 
            // OperatorIncome
            // 
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.OperatorIncome.DefaultCellStyle = dataGridViewCellStyle3;
            this.OperatorIncome.HeaderText = "OperatorIncome";
            this.OperatorIncome.Name = "OperatorIncome";
            this.OperatorIncome.ReadOnly = true;
            // 
            // CashIncome
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.CashIncome.DefaultCellStyle = dataGridViewCellStyle4;
            this.CashIncome.HeaderText = "CashIncome";
            this.CashIncome.Name = "CashIncome";
            this.CashIncome.ReadOnly = true;
            // 
            // CheckIncome
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.CheckIncome.DefaultCellStyle = dataGridViewCellStyle5;
            this.CheckIncome.HeaderText = "CheckIncome";
            this.CheckIncome.Name = "CheckIncome";
            this.CheckIncome.ReadOnly = true;
            // 
            // CardIncome
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.CardIncome.DefaultCellStyle = dataGridViewCellStyle7;
            this.CardIncome.HeaderText = "CardIncome";
            this.CardIncome.Name = "CardIncome";
            this.CardIncome.ReadOnly = true;
            // 
            // ContainerOperatorRegisters
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerOperatorRegisters";
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.button7, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion
    }
}
