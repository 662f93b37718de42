using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using EleCasRegCom;

namespace ECR.Containers
{
    /// <summary>
    /// Screen that reads the items (PLU) sales report: one grid row per item with sales. The
    /// library asks for the records one by one ("T0") until the register answers D or E.
    /// </summary>
    public class ContainerItemsReport : ContainerBase
    {
        private DataGridView dataGridView1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn PLU;
        private DataGridViewTextBoxColumn Quantity;
        private DataGridViewTextBoxColumn Amount;
        private System.ComponentModel.IContainer components = null;

        public ContainerItemsReport()
        {
            InitializeComponent();
            label1.Text += ECR.Properties.Resources.sIzvestajArtikli;
            Localization();
            CustomizeButtons();
        }

        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sPLU;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sQuantity;
            dataGridView1.Columns[2].HeaderText = ECR.Properties.Resources.sPromet;
        }

        private void CustomizeButtons()
        {
            button1.Text = ECR.Properties.Resources.sProcitajIzvestaj;
            button1.Visible = true;
            button7.Visible = false;
            splitButton1.Visible = false;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
        }

        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = ECR.Properties.Resources.sSaveArtikliRepFile;
            saveFileDialog1.FileName = ECR.Properties.Resources.sIzvestajArtikli;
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

        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The library builds every request itself; the bytes given here are not sent.
                        if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.ItemsReport) != Status.ECRBusy)
                        {
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sIzvestajArtikli;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaRead + " " + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    Cursor = Cursors.Default;
                }
                else
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        protected override void CommunicationObject_ResponseCommandExecuted(object sender, CommExeEventArgs e)
        {
            if (e.CommandType == CommandType.ItemsReport)
            {
                try
                {
                    label1.Invoke(new MethodInvoker(delegate ()
                    {
                        label1.Text = ECR.Properties.Resources.sIzvestajArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + e.Number.ToString();
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// A record is "T0;plu;...;quantity;amount;": the library takes the PLU from the front and
        /// keeps only records whose last two fields hold values.
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
        {
            if (e.CommandType == CommandType.ItemsReport)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            foreach (byte[] b in e.RecievedBytes)
                            {
                                string[] odg = Encoding.ASCII.GetString(b).Split(';');
                                dataGridView1.Rows.Add(odg[1], odg[odg.Length - 3], odg[odg.Length - 2]);
                            }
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

        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.saveFileDialog1 = new SaveFileDialog();
            this.PLU = new DataGridViewTextBoxColumn();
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
            this.PLU,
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
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.dataGridView1.DefaultCellStyle = dataGridViewCellStyle2;
            // 
            // PLU
            // 
            this.PLU.HeaderText = "PLU";
            this.PLU.Name = "PLU";
            this.PLU.ReadOnly = true;
            this.PLU.Width = 80;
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
            // ContainerItemsReport
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerItemsReport";
            this.Controls.SetChildIndex(this.button9, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
