/*
 * Read-only dialog that lists each rejected import row by its row number and full text; its one
 * button closes it on Enter or Escape.
 */
using System;
using System.Windows.Forms;

using EleCasRegCom;
using EleCasRegCom.GP100;

namespace ECR
{
    /// <summary>
    /// Lists the rows the last import rejected (Module.Instance.ImportErrors): the row number and
    /// the whole row as it was read from the file.
    /// </summary>
    public class fImportErrors : BaseForm
    {
        private System.ComponentModel.IContainer components = null;

        private Label label1;
        private DataGridView dataGridView1;
        private DataGridViewTextBoxColumn RowNumber;
        private DataGridViewTextBoxColumn EntireRow;
        private Button button1;

        public fImportErrors()
        {
            InitializeComponent();

            // Only the row-number header is localized; the text column keeps its built-in caption.
            dataGridView1.Columns[0].HeaderText = ECR.Properties.Resources.sRed;

            // Rows are copied once, at construction, so later changes to
            // Module.Instance.ImportErrors are not shown. An empty list gives an empty grid.
            foreach (Article art in Module.Instance.ImportErrors)
                dataGridView1.Rows.Add(new object[] { art.RowNumber, art.EntireRow });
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.RowNumber = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.EntireRow = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.button1 = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Text = "Sledeći redovi nisu uvezeni:";
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.RowNumber,
            this.EntireRow});
            this.dataGridView1.Location = new System.Drawing.Point(12, 29);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.Size = new System.Drawing.Size(560, 280);
            this.dataGridView1.TabIndex = 0;
            // 
            // RowNumber
            // 
            this.RowNumber.HeaderText = "Red";
            this.RowNumber.Name = "RowNumber";
            this.RowNumber.Width = 50;
            // 
            // EntireRow
            // 
            this.EntireRow.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.EntireRow.HeaderText = "Sadržaj reda";
            this.EntireRow.Name = "EntireRow";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(482, 317);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(90, 25);
            this.button1.TabIndex = 1;
            this.button1.Text = "Zatvori";
            // 
            // fImportErrors
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button1;
            this.ClientSize = new System.Drawing.Size(584, 351);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.button1);
            this.MinimizeBox = false;
            this.Name = "fImportErrors";
            this.ShowInTaskbar = false;
            this.Text = "Greške pri uvozu";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
