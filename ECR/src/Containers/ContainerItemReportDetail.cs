/*
 * Reads the detailed items sales report, in which each record is a sales line already joined with
 * that item's definition, and shows it as a ten-column grid that can be saved as CSV. ReadAll
 * sends the DetailItemsReport request through the shared communication object. The two handlers
 * react only to that command: one reports the count of records read, the other splits every record
 * on ';' and copies selected fields into a row. Both run on the UI thread through Invoke.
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
    /// Screen that reads the items sales report with each item's definition beside it: for every
    /// "T0" record the library also reads the item ("I0") and joins the two.
    /// </summary>
    public class ContainerItemReportDetail : ContainerBase
    {
        private DataGridView dataGridView1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn PLU;
        private DataGridViewTextBoxColumn Item;
        private DataGridViewTextBoxColumn VAT;
        private DataGridViewTextBoxColumn Barcode;
        private DataGridViewTextBoxColumn Price;
        private DataGridViewTextBoxColumn PriceType;
        private DataGridViewTextBoxColumn Stand;
        private DataGridViewTextBoxColumn Group;
        private DataGridViewTextBoxColumn Quantity;
        private DataGridViewTextBoxColumn Amount;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The label text and headers are set after InitializeComponent so they replace the
        /// designer's default texts.
        /// </summary>
        public ContainerItemReportDetail()
        {
            InitializeComponent();
            label1.Text += ECR.Properties.Resources.sItemsReportDetail;
            Localization();
            CustomizeButtons();
        }

        private void Localization()
        {
            // The indexes 0–9 follow the order in which InitializeComponent adds the ten columns.
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sPLU;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sNazivArtikla;
            dataGridView1.Columns[2].HeaderText = ECR.Properties.Resources.sVAT;
            dataGridView1.Columns[3].HeaderText = ECR.Properties.Resources.sBarcod;
            dataGridView1.Columns[4].HeaderText = ECR.Properties.Resources.sCena;
            dataGridView1.Columns[5].HeaderText = ECR.Properties.Resources.sPriceType;
            dataGridView1.Columns[6].HeaderText = ECR.Properties.Resources.sStand;
            dataGridView1.Columns[7].HeaderText = ECR.Properties.Resources.sGrupa;
            dataGridView1.Columns[8].HeaderText = ECR.Properties.Resources.sQuantity;
            dataGridView1.Columns[9].HeaderText = ECR.Properties.Resources.sPromet;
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

        /// <summary>
        /// Writes every grid row to a CSV file and reports success or failure in a message box.
        /// Nothing happens if the dialog is cancelled.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = ECR.Properties.Resources.sSaveArtikliRepFile;
            saveFileDialog1.FileName = ECR.Properties.Resources.sItemsReportDetail;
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
        /// Starts the detailed read; the rows are filled later by
        /// CommunicationObject_ResponseListRecived.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                // Models outside these five get the unsupported-interface message and no request
                // is sent.
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    Cursor = Cursors.WaitCursor;
                    try
                    {
                        // The library builds every request itself; the bytes given here are not sent.
                        if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.DetailItemsReport) != Status.ECRBusy)
                        {
                            // Old rows are cleared and the progress button shown only when the
                            // register did not reply ECRBusy.
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sItemsReportDetail;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The wait cursor is dropped before the error dialog; the line after the
                        // catch resets it again for the normal path.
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

        /// <summary>
        /// Replaces the label with the screen title and the count of records read so far, taken
        /// from e.Number.
        /// </summary>
        protected override void CommunicationObject_ResponseCommandExecuted(object sender, CommExeEventArgs e)
        {
            if (e.CommandType == CommandType.DetailItemsReport)
            {
                try
                {
                    // If the control's handle is gone, Invoke throws InvalidOperationException,
                    // which is ignored so a late event cannot crash the program.
                    label1.Invoke(new MethodInvoker(delegate ()
                    {
                        label1.Text = ECR.Properties.Resources.sItemsReportDetail + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + e.Number.ToString();
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// An entry is the report record's fields after "T0" (plu, eight more, quantity, amount)
        /// followed by the item's fields after "I0" (plu, name, VAT, barcode, price, price type,
        /// stand, group).
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
        {
            if (e.CommandType == CommandType.DetailItemsReport)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate ()
                    {
                        // The progress button is hidden for every reply; rows are added only when
                        // the status is Success.
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            foreach (byte[] b in e.RecievedBytes)
                            {
                                // Split on ';', the report fields take indexes 0 to 10 (plu at 0,
                                // quantity at 9, amount at 10). The item's fields follow, with its
                                // plu at 11, then name at 12 through group at 18.
                                string[] odg = Encoding.ASCII.GetString(b).Split(';');
                                // Index 18 is the item's group, the highest index read, so at
                                // least 19 parts are needed. The row takes the plu from the report
                                // record, skipping the item's own plu at 11, and puts quantity and
                                // amount last.
                                if (odg.Length > 18)
                                    dataGridView1.Rows.Add(odg[0], odg[12], odg[13], odg[14], odg[15], odg[16], odg[17], odg[18], odg[9], odg[10]);
                                else
                                {
                                    // One message is shown for the first short record and the loop
                                    // stops; rows added before it remain.
                                    MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            // Appended to the count text that
                            // CommunicationObject_ResponseCommandExecuted set, even when the loop
                            // broke early.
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
        /// Disposes the designer components before the base class disposal.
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
        /// Designer layout: ten fixed-width read-only columns in the order that Localization and
        /// the row copy in the list handler rely on, plus the button8 Click handler.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.saveFileDialog1 = new SaveFileDialog();
            this.PLU = new DataGridViewTextBoxColumn();
            this.Item = new DataGridViewTextBoxColumn();
            this.VAT = new DataGridViewTextBoxColumn();
            this.Barcode = new DataGridViewTextBoxColumn();
            this.Price = new DataGridViewTextBoxColumn();
            this.PriceType = new DataGridViewTextBoxColumn();
            this.Stand = new DataGridViewTextBoxColumn();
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
            this.PLU,
            this.Item,
            this.VAT,
            this.Barcode,
            this.Price,
            this.PriceType,
            this.Stand,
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
            // PLU
            // 
            this.PLU.HeaderText = "PLU";
            this.PLU.Name = "PLU";
            this.PLU.ReadOnly = true;
            this.PLU.Width = 60;
            // 
            // Item
            // 
            this.Item.HeaderText = "Item";
            this.Item.Name = "Item";
            this.Item.ReadOnly = true;
            this.Item.Width = 150;
            // 
            // VAT
            // 
            this.VAT.HeaderText = "VAT";
            this.VAT.Name = "VAT";
            this.VAT.ReadOnly = true;
            this.VAT.Width = 40;
            // 
            // Barcode
            // 
            this.Barcode.HeaderText = "Barcode";
            this.Barcode.Name = "Barcode";
            this.Barcode.ReadOnly = true;
            this.Barcode.Width = 100;
            // 
            // Price
            // 
            this.Price.HeaderText = "Price";
            this.Price.Name = "Price";
            this.Price.ReadOnly = true;
            this.Price.Width = 70;
            // 
            // PriceType
            // 
            this.PriceType.HeaderText = "PriceType";
            this.PriceType.Name = "PriceType";
            this.PriceType.ReadOnly = true;
            this.PriceType.Width = 60;
            // 
            // Stand
            // 
            this.Stand.HeaderText = "Stand";
            this.Stand.Name = "Stand";
            this.Stand.ReadOnly = true;
            this.Stand.Width = 50;
            // 
            // Group
            // 
            this.Group.HeaderText = "Group";
            this.Group.Name = "Group";
            this.Group.ReadOnly = true;
            this.Group.Width = 50;
            // 
            // Quantity
            // 
            this.Quantity.HeaderText = "Quantity";
            this.Quantity.Name = "Quantity";
            this.Quantity.ReadOnly = true;
            this.Quantity.Width = 70;
            // 
            // Amount
            // 
            this.Amount.HeaderText = "Amount";
            this.Amount.Name = "Amount";
            this.Amount.ReadOnly = true;
            this.Amount.Width = 80;
            // 
            // ContainerItemReportDetail
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerItemReportDetail";
            this.Controls.SetChildIndex(this.button9, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
