/*
 * Reads a report from the cash register into a read-only grid and can save that grid as a CSV
 * file. ReadAll checks that the serial port is open and that the model is supported, then asks the
 * shared communication object for reportType. The replies come back as events. Both handlers
 * ignore any other command type and use Invoke to run on the UI thread: one shows how many records
 * have been read, the other turns each record into a row through ReportRow. Subclasses pass their
 * own command type and texts through the protected constructor and can override ReportRow.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using EleCasRegCom;

namespace ECR.Containers
{
    /// <summary>
    /// Screen that reads the totals of the ten groups ("R10;1;" to "R10;10;"), one grid row each.
    /// ContainerStandsReport and ContainerItemsReport are the same screen over the stand totals and
    /// the items (PLU) sales report.
    /// </summary>
    public class ContainerGroupsReport : ContainerBase
    {
        private DataGridView dataGridView1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn Group;
        private DataGridViewTextBoxColumn Quantity;
        private DataGridViewTextBoxColumn Amount;
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Both reply handlers compare each event's command type with this field, so replies to
        /// other screens' requests leave this grid alone.
        /// </summary>
        private readonly CommandType reportType;
        private readonly string caption;
        private readonly string saveTitle;
        private readonly string readError;

        /// <summary>
        /// Sets up the groups report: the GroupsReport command, the "Group" column name and the
        /// group texts from the resources.
        /// </summary>
        public ContainerGroupsReport()
            : this(CommandType.GroupsReport, "Group", ECR.Properties.Resources.sGrupniIzvestaj, ECR.Properties.Resources.sGrupa,
                   ECR.Properties.Resources.sProcitajIzvestaj, ECR.Properties.Resources.sSaveGroupRepFile, ECR.Properties.Resources.sGreskaGroupRepRead)
        {
        }

        /// <summary>
        /// The fields are set before InitializeComponent. The column name, label and headers are
        /// set after it, because the designer code would overwrite them with its own defaults.
        /// </summary>
        protected ContainerGroupsReport(CommandType reportType, string rowName, string caption, string rowHeader, string readText, string saveTitle, string readError)
        {
            this.reportType = reportType;
            this.caption = caption;
            this.saveTitle = saveTitle;
            this.readError = readError;
            InitializeComponent();
            Group.Name = rowName;
            // Appends the caption to whatever text label1 already has.
            label1.Text += caption;
            // The header indexes 0–2 follow the order in which InitializeComponent adds the Group,
            // Quantity and Amount columns.
            Localization(rowHeader);
            CustomizeButtons(readText);
        }

        private void Localization(string rowHeader)
        {
            dataGridView1.Columns[0].HeaderText = rowHeader;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sQuantity;
            dataGridView1.Columns[2].HeaderText = ECR.Properties.Resources.sPromet;
        }

        private void CustomizeButtons(string readText)
        {
            button1.Text = readText;
            button1.Visible = true;
            button7.Visible = false;
            splitButton1.Visible = false;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
        }

        /// <summary>
        /// Saves every row of the grid as a CSV file, suggesting the caption as the file name. A
        /// cancelled dialog writes nothing and shows no message.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = saveTitle;
            saveFileDialog1.FileName = caption;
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
        /// Only starts the read; the rows arrive later through
        /// CommunicationObject_ResponseListRecived.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                // Only these five models are read. Any other model gets the unsupported-interface
                // message and nothing is sent.
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The library builds every request itself; the bytes given here are not sent.
                        if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, reportType) != Status.ECRBusy)
                        {
                            // The grid is cleared and the progress button shown only when the
                            // register accepted the request. On ECRBusy the previous rows stay as
                            // they were.
                            dataGridView1.Rows.Clear();
                            // Stores the caption in the shared Module instance.
                            Module.Instance.LastLabelText = caption;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The cursor is reset before the message box so the dialog is not shown
                        // under the wait cursor.
                        Cursor = Cursors.Default;
                        MessageBox.Show(readError + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor = Cursors.Default;
                }
                else
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        /// <summary>
        /// Replaces the label text with the caption and the number of records read so far, for
        /// example "caption -&gt; &lt;read count&gt; 7" when e.Number is 7.
        /// </summary>
        protected override void CommunicationObject_ResponseCommandExecuted(object sender, CommExeEventArgs e)
        {
            if (e.CommandType == reportType)
            {
                try
                {
                    // If the control has no window handle, for example after the screen has
                    // closed, Invoke throws InvalidOperationException. The update is then dropped
                    // quietly.
                    label1.Invoke(new MethodInvoker(delegate ()
                    {
                        label1.Text = caption + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + e.Number.ToString();
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Fills the grid from the finished list of records. A reply that is not Success only hides
        /// the progress button and adds no rows.
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
        {
            if (e.CommandType == reportType)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        // Hides the progress button that ReadAll showed, whatever the reply
                        // status.
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            // A record that ReportRow can't read ends the list after one error
                            // message.
                            foreach (byte[] b in e.RecievedBytes)
                            {
                                // Each record is ASCII text split on ';'. For example,
                                // "R10;3;5;120.00;" becomes ["R10","3","5","120.00",""], and
                                // ReportRow turns that into the row 3, 5, 120.00.
                                object[] row = ReportRow(Encoding.ASCII.GetString(b).Split(';'));
                                if (row != null)
                                    dataGridView1.Rows.Add(row);
                                else
                                {
                                    MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            // The success note is appended even when the loop stopped early; rows
                            // added before the bad record stay in the grid.
                            label1.Text += ". " + ECR.Properties.Resources.sCitanjeUspesno;
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// The grid row of one record, "R10;group;quantity;amount;" ("R3;stand;…"), or null when
        /// the record is too short.
        /// </summary>
        protected virtual object[] ReportRow(string[] odg)
        {
            // The trailing ';' produces an empty last element, so a full four-field record splits
            // into 5 parts. Anything with 4 or fewer parts is rejected.
            if (odg.Length > 4)
                return new object[] { odg[1], odg[2], odg[3] };
            return null;
        }

        /// <summary>
        /// Disposes the designer components, then lets the base class dispose the rest.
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
        /// Designer layout: a read-only grid with three columns and alternating azure rows, plus
        /// the Click handler of the inherited button8.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.saveFileDialog1 = new SaveFileDialog();
            this.Group = new DataGridViewTextBoxColumn();
            this.Quantity = new DataGridViewTextBoxColumn();
            this.Amount = new DataGridViewTextBoxColumn();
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
            dataGridViewCellStyle1.BackColor = Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.BackgroundColor = Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
            this.Group,
            this.Quantity,
            this.Amount});
            this.dataGridView1.Location = new Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new Size(730, 370);
            this.dataGridView1.TabIndex = 9;
            // 
            // Group
            // 
            this.Group.HeaderText = "Group";
            this.Group.Name = "Group";
            this.Group.ReadOnly = true;
            this.Group.Width = 80;
            // 
            // Quantity
            // 
            this.Quantity.HeaderText = "Quantity";
            this.Quantity.Name = "Quantity";
            this.Quantity.ReadOnly = true;
            // 
            // Amount
            // 
            this.Amount.HeaderText = "Amount";
            this.Amount.Name = "Amount";
            this.Amount.ReadOnly = true;
            // 
            // ContainerGroupsReport
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerGroupsReport";
            this.Controls.SetChildIndex(this.button9, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
