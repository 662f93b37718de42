using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EleCasRegCom;
using GP100 = EleCasRegCom.GP100;

namespace ECR.Containers
{
    /// <summary>
    /// GP100 memory: reads the fiscal-memory status (left grid; its last two values are IBFM and
    /// PIB) and the device status (right grid), each as the values the library reports, in its
    /// order, and sends the P and C resets, showing the register's verdict.
    /// </summary>
    public class ContainerMemory : ContainerBase
    {
        private DataGridView dataGridView1;
        private DataGridView dataGridView2;
        private DataGridViewTextBoxColumn Description1;
        private DataGridViewTextBoxColumn Value1;
        private DataGridViewTextBoxColumn Description2;
        private DataGridViewTextBoxColumn Value2;
        private Button button5;
        private Button button6;
        private System.ComponentModel.IContainer components = null;

        public ContainerMemory()
        {
            InitializeComponent();
            label1.Text += ECR.Properties.Resources.sMemory;
            Localization();
            CustomizeButtons();
        }

        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sDescription;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sStatusFM;
            dataGridView2.Columns[0].HeaderText = ECR.Properties.Resources.sDescription;
            dataGridView2.Columns[1].HeaderText = ECR.Properties.Resources.sStatusUredjaja;
            button5.Text = ECR.Properties.Resources.sResetP;
            button6.Text = ECR.Properties.Resources.sResetC;
        }

        private void CustomizeButtons()
        {
            splitButton1.Text = ECR.Properties.Resources.sProcitaj;
            readArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sStatusFM;
            writeArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sStatusUredjaja;
            splitButton2.Visible = false;
            splitButton3.Visible = false;
            button7.Visible = false;
            button8.Visible = false;
        }

        /// <summary>
        /// Sends one request; the reply comes back through the response event.
        /// </summary>
        private void Send(byte[] command, CommandType type, string action)
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    label1.Text = ECR.Properties.Resources.sMemory + " -> " + action;
                    if (Module.Instance.CommunicationObject.SendReadNewSP(command, type) != Status.ECRBusy)
                    {
                        Module.Instance.LastLabelText = ECR.Properties.Resources.sMemory;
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
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        protected override void ReadAll()
        {
            Send(GP100.CommandBytes.FISCAL_MEMORY_STATUS, CommandType.FiscalMemoryStatus, ECR.Properties.Resources.sStatusFM);
        }

        protected override void ReadSelected()
        {
            Send(GP100.CommandBytes.DEVICE_STATUS, CommandType.ReadDeviceStatus, ECR.Properties.Resources.sStatusUredjaja);
        }

        private void button5_Click(object sender, EventArgs e)
        {
            Send(GP100.CommandBytes.RESET_P, CommandType.ResetP, ECR.Properties.Resources.sResetP);
        }

        private void button6_Click(object sender, EventArgs e)
        {
            Send(GP100.CommandBytes.RESET_C, CommandType.ResetC, ECR.Properties.Resources.sResetC);
        }

        /// <summary>
        /// Fills a grid with one row per ';'-separated value, numbered from 1.
        /// </summary>
        private void Fill(DataGridView grid, string values)
        {
            grid.Rows.Clear();
            string[] parts = values.Split(';');
            for (int i = 0; i < parts.Length; i++)
                grid.Rows.Add((i + 1).ToString(), parts[i]);
        }

        /// <summary>
        /// The reset verdict ("OK" or "NotOK") is added to the caption the reset set.
        /// </summary>
        protected override void CommunicationObject_ResponseRecived(object sender, RREventArgs e)
        {
            if (e.CommandType == CommandType.FiscalMemoryStatus || e.CommandType == CommandType.ReadDeviceStatus ||
                e.CommandType == CommandType.ResetP || e.CommandType == CommandType.ResetC)
            {
                try
                {
                    this.Invoke((MethodInvoker)(() =>
                    {
                        button9.Visible = false;
                        if (e.CommandType == CommandType.FiscalMemoryStatus)
                        {
                            Fill(dataGridView1, e.RecievedString);
                            dataGridView1.Rows[6].Cells[0].Value = ECR.Properties.Resources.sIBFM;
                            dataGridView1.Rows[7].Cells[0].Value = ECR.Properties.Resources.sPIB;
                            label1.Text += ". " + ECR.Properties.Resources.sCitanjeUspesno;
                        }
                        else if (e.CommandType == CommandType.ReadDeviceStatus)
                        {
                            Fill(dataGridView2, e.RecievedString);
                            label1.Text += ". " + ECR.Properties.Resources.sCitanjeUspesno;
                        }
                        else if (e.RecievedString == "OK")
                            label1.Text += ": " + ECR.Properties.Resources.sKomadaUspesnoIzvrsena;
                        else
                            label1.Text += ": " + ECR.Properties.Resources.sGreska;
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
            this.dataGridView1 = new DataGridView();
            this.dataGridView2 = new DataGridView();
            this.Description1 = new DataGridViewTextBoxColumn();
            this.Value1 = new DataGridViewTextBoxColumn();
            this.Description2 = new DataGridViewTextBoxColumn();
            this.Value2 = new DataGridViewTextBoxColumn();
            this.button5 = new Button();
            this.button6 = new Button();
            ((ISupportInitialize)(this.dataGridView1)).BeginInit();
            ((ISupportInitialize)(this.dataGridView2)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.BackgroundColor = Color.White;
            this.dataGridView1.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new DataGridViewColumn[] {
                this.Description1,
                this.Value1});
            this.dataGridView1.Location = new Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.Size = new Size(362, 370);
            this.dataGridView1.TabIndex = 9;
            // 
            // dataGridView2
            // 
            this.dataGridView2.AllowUserToAddRows = false;
            this.dataGridView2.AllowUserToDeleteRows = false;
            this.dataGridView2.AllowUserToResizeRows = false;
            this.dataGridView2.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView2.BackgroundColor = Color.White;
            this.dataGridView2.ColumnHeadersHeightSizeMode = DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView2.Columns.AddRange(new DataGridViewColumn[] {
                this.Description2,
                this.Value2});
            this.dataGridView2.Location = new Point(371, 26);
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.ReadOnly = true;
            this.dataGridView2.RowHeadersWidth = 25;
            this.dataGridView2.Size = new Size(362, 370);
            this.dataGridView2.TabIndex = 10;
            // 
            // Description1, Value1, Description2, Value2
            // 
            this.Description1.Name = "Description1";
            this.Description1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Description1.Width = 80;
            this.Value1.Name = "Value1";
            this.Value1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Value1.Width = 230;
            this.Description2.Name = "Description2";
            this.Description2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Description2.Width = 80;
            this.Value2.Name = "Value2";
            this.Value2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Value2.Width = 230;
            // 
            // button5
            // 
            this.button5.Bounds = new Rectangle(133, 402, 125, 28);
            this.button5.Name = "button5";
            this.button5.Click += new EventHandler(this.button5_Click);
            // 
            // button6
            // 
            this.button6.Bounds = new Rectangle(400, 402, 125, 28);
            this.button6.Name = "button6";
            this.button6.Click += new EventHandler(this.button6_Click);
            // 
            // ContainerMemory
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.dataGridView2);
            this.Controls.Add(this.button5);
            this.Controls.Add(this.button6);
            this.Name = "ContainerMemory";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            ((ISupportInitialize)(this.dataGridView2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
