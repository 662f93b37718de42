/*
 * Shows register totals read from a cash register in a grid and lets the user save that grid as a
 * CSV file. ReadAll checks the serial port and the device model, puts the shared init bytes before
 * the register command, and sends the request tagged as an ECR register read. It clears the grid
 * unless the device reports it is busy. The reply arrives through
 * CommunicationObject_ResponseRecived, which splits it on semicolons and adds one row per reply on
 * the control's thread. Header texts, button captions and button visibility come from resources
 * after the designer layout is built.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Windows.Forms;

using System.ComponentModel;
using EleCasRegCom;

using System.IO.Ports;

namespace ECR.Containers
{
    public class ContainerECRRegisters : ContainerBase
    {
		#region Designer

        /// <summary>
        /// Columns are addressed by position in Localization and filled by position in the response
        /// handler, so the AddRange order in InitializeComponent must stay in step with both.
        /// </summary>
        private DataGridView dataGridView1;
        private SaveFileDialog saveFileDialog1;
        private DataGridViewTextBoxColumn Row;
        private DataGridViewTextBoxColumn FRNumber;
        private DataGridViewTextBoxColumn SummaryIncome;
        private DataGridViewTextBoxColumn CashIncome;
        private DataGridViewTextBoxColumn CheckIncome;
        private DataGridViewTextBoxColumn CardIncome;
        private DataGridViewTextBoxColumn SumFRNumber;
        private DataGridViewTextBoxColumn VAT1Income;
        private DataGridViewTextBoxColumn VAT2Income;
        private DataGridViewTextBoxColumn VAT3Income;
        private DataGridViewTextBoxColumn VAT4Income;
        private DataGridViewTextBoxColumn VAT5Income;
        private DataGridViewTextBoxColumn VAT6Income;
        private DataGridViewTextBoxColumn VAT7Income;
        private DataGridViewTextBoxColumn VAT8Income;
        private DataGridViewTextBoxColumn VAT9Income;
        private System.ComponentModel.IContainer components = null;
		#endregion

        /// <summary>
        /// InitializeComponent must run first, since Localization indexes the grid columns that it
        /// creates.
        /// </summary>
        public ContainerECRRegisters()
        {
            InitializeComponent();
            label1.Text = ECR.Properties.Resources.sZENNOVIKRegistri;

            Localization();
            CustomizeButtons();
        }

        /// <summary>
        /// Replaces the designer's English headers by column index; index 0 is Row and index 15 is
        /// VAT9Income, in AddRange order.
        /// </summary>
        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sRed;
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sBrojFI;
            dataGridView1.Columns[2].HeaderText = ECR.Properties.Resources.sSumIncome;
            dataGridView1.Columns[3].HeaderText = ECR.Properties.Resources.sPrometKes;
            dataGridView1.Columns[4].HeaderText = ECR.Properties.Resources.sPrometCek;
            dataGridView1.Columns[5].HeaderText = ECR.Properties.Resources.sPrometKartica;
            dataGridView1.Columns[6].HeaderText = ECR.Properties.Resources.sSumNFR;
            dataGridView1.Columns[7].HeaderText = ECR.Properties.Resources.sPrometVAT1;
            dataGridView1.Columns[8].HeaderText = ECR.Properties.Resources.sPrometVAT2;
            dataGridView1.Columns[9].HeaderText = ECR.Properties.Resources.sPrometVAT3;
            dataGridView1.Columns[10].HeaderText = ECR.Properties.Resources.sPrometVAT4;
            dataGridView1.Columns[11].HeaderText = ECR.Properties.Resources.sPrometVAT5;
            dataGridView1.Columns[12].HeaderText = ECR.Properties.Resources.sPrometVAT6;
            dataGridView1.Columns[13].HeaderText = ECR.Properties.Resources.sPrometVAT7;
            dataGridView1.Columns[14].HeaderText = ECR.Properties.Resources.sPrometVAT8;
            dataGridView1.Columns[15].HeaderText = ECR.Properties.Resources.sPrometVAT9;
        }

        /// <summary>
        /// Shows button1 with the read-registers caption and hides button7 and the three split
        /// buttons.
        /// </summary>
        private void CustomizeButtons()
        {
			button1.Text = ECR.Properties.Resources.sProcitajRegistre;
			button1.Visible = true;
			button7.Visible = false;

            splitButton1.Visible = false;
            splitButton2.Visible = false;
            splitButton3.Visible = false;

        }


        /// <summary>
        /// Wired to button8 in InitializeComponent. Writes every row and column of the grid to the
        /// chosen path and reports the exporter's boolean result; cancelling the dialog does
        /// nothing.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = ECR.Properties.Resources.sSaveERKregFile;
            saveFileDialog1.FileName = ECR.Properties.Resources.sZENNOVIKRegistri;
            saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            DialogResult result = saveFileDialog1.ShowDialog();

            if (result == DialogResult.OK)
            {
                if (EleCasRegCom.DataExportImport.ExportToCSVFullGrid(ref dataGridView1, saveFileDialog1.FileName))
                    MessageBox.Show(ECR.Properties.Resources.sExportToCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(ECR.Properties.Resources.sGreskaExportToCSV, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);                
            }
        }
        
        /// <summary>
        /// Without an open port, or with a model outside the five listed, only a notice is shown
        /// and nothing is sent.
        /// </summary>
        protected override void ReadAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == EleCasRegCom.ECRModel.DP500 ||
                    Module.Instance.ECRModel == EleCasRegCom.ECRModel.DP50D ||
                    Module.Instance.ECRModel == EleCasRegCom.ECRModel.MP55LD ||
                    Module.Instance.ECRModel == EleCasRegCom.ECRModel.MP55 || 
                    Module.Instance.ECRModel == EleCasRegCom.ECRModel.DP50)
                {
                    // Init sequence first, then the command: with a 3-byte init and a 2-byte
                    // command, all is 5 bytes and the command starts at offset 3.
                    byte[] all = new byte[Module.Instance.InitECR.Length + Commands.ECRreg.Length];
                    Array.Copy(Module.Instance.InitECR, 0, all, 0, Module.Instance.InitECR.Length);
                    Array.Copy(Commands.ECRreg, 0, all, Module.Instance.InitECR.Length, Commands.ECRreg.Length);

                    // The ECRRegister tag is what lets CommunicationObject_ResponseRecived pick
                    // out this reply.
                    EleCasRegCom.Status stat = Module.Instance.CommunicationObject.SendReadSP(all, EleCasRegCom.CommandType.ECRRegister);

                    // A busy device keeps the previous rows; any other status empties the grid so
                    // new rows are not added to stale ones.
                    if (stat != EleCasRegCom.Status.ECRBusy)
                    {
                        dataGridView1.Rows.Clear();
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
        /// Replies of other command types are ignored, and so are replies of this type with any
        /// status but Success. Each successful reply adds one row, so several replies to one read
        /// give several rows.
        /// </summary>
        protected override void CommunicationObject_ResponseRecived(object sender, EleCasRegCom.RREventArgs e)
        {        
            if (e.CommandType == EleCasRegCom.CommandType.ECRRegister)
            {
                try
                {
                    // Invoke runs the grid and message box work on the control's thread; it throws
                    // InvalidOperationException when the control has no window handle, for example
                    // once it is disposed, and the catch below makes such a late reply do nothing.
                    this.Invoke(new MethodInvoker(() =>
                    {
                        if (e.CommandStatus == EleCasRegCom.Status.Success)
                        {
                            
                            // Decoded as ASCII and split on semicolons. Only fields 1, 2, 3, 18,
                            // 19, 21, 24 and 26 to 34 are shown.
                            string str = System.Text.Encoding.ASCII.GetString(e.RecievedBytes);

                            string[] pom = str.Split(';');

                            // Index 34 is the highest field read, so at least 35 fields are
                            // needed; a shorter reply shows a configuration error and no partial
                            // row.
                            if (pom.Length > 34)
                            {
                                // Empty fields fall back to 0 or 0.00. A reply starting ";;12;"
                                // gives RedniBroj 0 and BrojFiskalnihRacuna 12. Values stay as the
                                // device's text and are not parsed.
                                string RedniBroj = "0";
                                string BrojFiskalnihRacuna = "0";
                                string SumaPrometa = "0.00";
                                string PrometKesom = "0.00";
                                string PrometCekom = "0.00";
                                string PrometKarticom = "0.00";
                                string SumaBezFiskalnogRacuna = "0";
                                string Vat1Promet = "0.00";
                                string Vat2Promet = "0.00";
                                string Vat3Promet = "0.00";
                                string Vat4Promet = "0.00";
                                string Vat5Promet = "0.00";
                                string Vat6Promet = "0.00";
                                string Vat7Promet = "0.00";
                                string Vat8Promet = "0.00";
                                string Vat9Promet = "0.00";

                                if (pom[1] != "") RedniBroj = pom[1];
                                if (pom[2] != "") BrojFiskalnihRacuna = pom[2];
                                if (pom[3] != "") SumaPrometa = pom[3];
                                if (pom[18] != "") PrometKesom = pom[18];
                                if (pom[19] != "") PrometCekom = pom[19];
                                if (pom[21] != "") PrometKarticom = pom[21];
                                if (pom[24] != "") SumaBezFiskalnogRacuna = pom[24];
                                if (pom[26] != "") Vat1Promet = pom[26];
                                if (pom[27] != "") Vat2Promet = pom[27];
                                if (pom[28] != "") Vat3Promet = pom[28];
                                if (pom[29] != "") Vat4Promet = pom[29];
                                if (pom[30] != "") Vat5Promet = pom[30];
                                if (pom[31] != "") Vat6Promet = pom[31];
                                if (pom[32] != "") Vat7Promet = pom[32];
                                if (pom[33] != "") Vat8Promet = pom[33];
                                if (pom[34] != "") Vat9Promet = pom[34];

                                // Argument order must match column order: the seventh value lands
                                // in SumFRNumber and the last in VAT9Income.
                                dataGridView1.Rows.Add(
                                    RedniBroj,
                                    BrojFiskalnihRacuna,
                                    SumaPrometa,
                                    PrometKesom,
                                    PrometCekom,
                                    PrometKarticom,
                                    SumaBezFiskalnogRacuna,
                                    Vat1Promet,
                                    Vat2Promet,
                                    Vat3Promet,
                                    Vat4Promet,
                                    Vat5Promet,
                                    Vat6Promet,
                                    Vat7Promet,
                                    Vat8Promet,
                                    Vat9Promet);
                            }
                            else
                                MessageBox.Show(ECR.Properties.Resources.sGreskaConfigECR, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        /// <summary>
        /// Releases the designer container if one was created, then lets the base class release its
        /// own resources.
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
        /// Builds a read-only grid whose rows the user cannot add, delete or resize, right-aligns
        /// every column, and wires button8 to the CSV export. The English headers set here are
        /// overwritten by Localization.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle2 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle3 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle4 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle5 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle6 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle7 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle8 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle9 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle10 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle11 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle12 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle13 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle14 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle15 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle16 = new DataGridViewCellStyle();
            DataGridViewCellStyle dataGridViewCellStyle17 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.saveFileDialog1 = new SaveFileDialog();
            this.Row = new DataGridViewTextBoxColumn();
            this.FRNumber = new DataGridViewTextBoxColumn();
            this.SummaryIncome = new DataGridViewTextBoxColumn();
            this.CashIncome = new DataGridViewTextBoxColumn();
            this.CheckIncome = new DataGridViewTextBoxColumn();
            this.CardIncome = new DataGridViewTextBoxColumn();
            this.SumFRNumber = new DataGridViewTextBoxColumn();
            this.VAT1Income = new DataGridViewTextBoxColumn();
            this.VAT2Income = new DataGridViewTextBoxColumn();
            this.VAT3Income = new DataGridViewTextBoxColumn();
            this.VAT4Income = new DataGridViewTextBoxColumn();
            this.VAT5Income = new DataGridViewTextBoxColumn();
            this.VAT6Income = new DataGridViewTextBoxColumn();
            this.VAT7Income = new DataGridViewTextBoxColumn();
            this.VAT8Income = new DataGridViewTextBoxColumn();
            this.VAT9Income = new DataGridViewTextBoxColumn();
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
                this.Row,
                this.FRNumber,
                this.SummaryIncome,
                this.CashIncome,
                this.CheckIncome,
                this.CardIncome,
                this.SumFRNumber,
                this.VAT1Income,
                this.VAT2Income,
                this.VAT3Income,
                this.VAT4Income,
                this.VAT5Income,
                this.VAT6Income,
                this.VAT7Income,
                this.VAT8Income,
                this.VAT9Income});
            this.dataGridView1.Location = new Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersBorderStyle = DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new Size(730, 370);
            this.dataGridView1.TabIndex = 9;
            // 
            // Row
            // 
            dataGridViewCellStyle2.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.Row.DefaultCellStyle = dataGridViewCellStyle2;
            this.Row.HeaderText = "Row";
            this.Row.Name = "Row";
            this.Row.ReadOnly = true;
            this.Row.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Row.Width = 50;
            // 
            // FRNumber
            // 
            dataGridViewCellStyle3.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.FRNumber.DefaultCellStyle = dataGridViewCellStyle3;
            this.FRNumber.HeaderText = "FRNumber";
            this.FRNumber.Name = "FRNumber";
            this.FRNumber.ReadOnly = true;
            this.FRNumber.Width = 50;
            // 
            // SummaryIncome
            // 
            dataGridViewCellStyle4.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.SummaryIncome.DefaultCellStyle = dataGridViewCellStyle4;
            this.SummaryIncome.HeaderText = "SummaryIncome";
            this.SummaryIncome.Name = "SummaryIncome";
            this.SummaryIncome.ReadOnly = true;
            // 
            // CashIncome
            // 
            dataGridViewCellStyle5.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.CashIncome.DefaultCellStyle = dataGridViewCellStyle5;
            this.CashIncome.HeaderText = "CashIncome";
            this.CashIncome.Name = "CashIncome";
            this.CashIncome.ReadOnly = true;
            // 
            // CheckIncome
            // 
            dataGridViewCellStyle6.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.CheckIncome.DefaultCellStyle = dataGridViewCellStyle6;
            this.CheckIncome.HeaderText = "CheckIncome";
            this.CheckIncome.Name = "CheckIncome";
            this.CheckIncome.ReadOnly = true;
            // 
            // CardIncome
            // 
            dataGridViewCellStyle7.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.CardIncome.DefaultCellStyle = dataGridViewCellStyle7;
            this.CardIncome.HeaderText = "CardIncome";
            this.CardIncome.Name = "CardIncome";
            this.CardIncome.ReadOnly = true;
            // 
            // SumFRNumber
            // 
            dataGridViewCellStyle8.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.SumFRNumber.DefaultCellStyle = dataGridViewCellStyle8;
            this.SumFRNumber.HeaderText = "SumFRNumber";
            this.SumFRNumber.Name = "SumFRNumber";
            this.SumFRNumber.ReadOnly = true;
            // 
            // VAT1Income
            // 
            dataGridViewCellStyle9.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT1Income.DefaultCellStyle = dataGridViewCellStyle9;
            this.VAT1Income.HeaderText = "VAT1Income";
            this.VAT1Income.Name = "VAT1Income";
            this.VAT1Income.ReadOnly = true;
            // 
            // VAT2Income
            // 
            dataGridViewCellStyle10.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT2Income.DefaultCellStyle = dataGridViewCellStyle10;
            this.VAT2Income.HeaderText = "VAT2Income";
            this.VAT2Income.Name = "VAT2Income";
            this.VAT2Income.ReadOnly = true;
            // 
            // VAT3Income
            // 
            dataGridViewCellStyle11.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT3Income.DefaultCellStyle = dataGridViewCellStyle11;
            this.VAT3Income.HeaderText = "VAT3Income";
            this.VAT3Income.Name = "VAT3Income";
            this.VAT3Income.ReadOnly = true;
            // 
            // VAT4Income
            // 
            dataGridViewCellStyle12.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT4Income.DefaultCellStyle = dataGridViewCellStyle12;
            this.VAT4Income.HeaderText = "VAT4Income";
            this.VAT4Income.Name = "VAT4Income";
            this.VAT4Income.ReadOnly = true;
            // 
            // VAT5Income
            // 
            dataGridViewCellStyle13.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT5Income.DefaultCellStyle = dataGridViewCellStyle13;
            this.VAT5Income.HeaderText = "VAT5Income";
            this.VAT5Income.Name = "VAT5Income";
            this.VAT5Income.ReadOnly = true;
            // 
            // VAT6Income
            // 
            dataGridViewCellStyle14.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT6Income.DefaultCellStyle = dataGridViewCellStyle14;
            this.VAT6Income.HeaderText = "VAT6Income";
            this.VAT6Income.Name = "VAT6Income";
            this.VAT6Income.ReadOnly = true;
            // 
            // VAT7Income
            // 
            dataGridViewCellStyle15.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT7Income.DefaultCellStyle = dataGridViewCellStyle15;
            this.VAT7Income.HeaderText = "VAT7Income";
            this.VAT7Income.Name = "VAT7Income";
            this.VAT7Income.ReadOnly = true;
            // 
            // VAT8Income
            // 
            dataGridViewCellStyle16.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT8Income.DefaultCellStyle = dataGridViewCellStyle16;
            this.VAT8Income.HeaderText = "VAT8Income";
            this.VAT8Income.Name = "VAT8Income";
            this.VAT8Income.ReadOnly = true;
            // 
            // VAT9Income
            // 
            dataGridViewCellStyle17.Alignment = DataGridViewContentAlignment.MiddleRight;
            this.VAT9Income.DefaultCellStyle = dataGridViewCellStyle17;
            this.VAT9Income.HeaderText = "VAT9Income";
            this.VAT9Income.Name = "VAT9Income";
            this.VAT9Income.ReadOnly = true;
            // 
            // ContainerECRRegisters
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerECRRegisters";
            this.Controls.SetChildIndex(this.button9, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.button7, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
