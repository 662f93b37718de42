/*
 * Dialog that offers four article-file formats as radio buttons, with the first one preselected,
 * and returns the choice as a format name. button1 closes it with DialogResult.OK, and button2,
 * which is also bound to Escape, closes it with Cancel. The caller reads SelectedFormat
 * afterwards.
 */
using System;
using System.Windows.Forms;

namespace ECR
{
    /// <summary>
    /// Asks for the format of the article file to import: GP100, GenSC and HCPLC are XML files,
    /// Gold is a CSV file. OK returns DialogResult.OK with the choice in SelectedFormat.
    /// </summary>
    public class ImportDetails : BaseForm
    {
        private System.ComponentModel.IContainer components = null;

        private Label label1;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private RadioButton radioButton3;
        private RadioButton radioButton4;
        private Button button1;
        private Button button2;

        public ImportDetails()
        {
            InitializeComponent();

            // Only the cancel caption comes from the resources; the other texts are those set in
            // InitializeComponent.
            button2.Text = ECR.Properties.Resources.sOdustani;
        }

        /// <summary>
        /// "GP100", "Gold", "GenSC" or "HCPLC", as the checked option says.
        /// </summary>
        public string SelectedFormat
        {
            get
            {
                if (radioButton2.Checked)
                    return "Gold";
                if (radioButton3.Checked)
                    return "GenSC";
                if (radioButton4.Checked)
                    return "HCPLC";
                // Falls back to GP100 when none of the other three options is checked, and GP100
                // is also the preselected option.
                return "GP100";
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

        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.radioButton1 = new System.Windows.Forms.RadioButton();
            this.radioButton2 = new System.Windows.Forms.RadioButton();
            this.radioButton3 = new System.Windows.Forms.RadioButton();
            this.radioButton4 = new System.Windows.Forms.RadioButton();
            this.button1 = new System.Windows.Forms.Button();
            this.button2 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 12);
            this.label1.Name = "label1";
            this.label1.Text = "Format fajla sa artiklima:";
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new System.Drawing.Point(24, 36);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabIndex = 0;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "GP100 (XML)";
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new System.Drawing.Point(24, 60);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabIndex = 1;
            this.radioButton2.Text = "Gold (CSV)";
            // 
            // radioButton3
            // 
            this.radioButton3.AutoSize = true;
            this.radioButton3.Location = new System.Drawing.Point(24, 84);
            this.radioButton3.Name = "radioButton3";
            this.radioButton3.TabIndex = 2;
            this.radioButton3.Text = "GenSC (XML)";
            // 
            // radioButton4
            // 
            this.radioButton4.AutoSize = true;
            this.radioButton4.Location = new System.Drawing.Point(24, 108);
            this.radioButton4.Name = "radioButton4";
            this.radioButton4.TabIndex = 3;
            this.radioButton4.Text = "HCPLC (XML)";
            // 
            // button1
            // 
            this.button1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.button1.Location = new System.Drawing.Point(56, 144);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(90, 25);
            this.button1.TabIndex = 4;
            this.button1.Text = "U redu";
            // 
            // button2
            // 
            this.button2.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button2.Location = new System.Drawing.Point(152, 144);
            this.button2.Name = "button2";
            this.button2.Size = new System.Drawing.Size(90, 25);
            this.button2.TabIndex = 5;
            this.button2.Text = "Odustani";
            // 
            // ImportDetails
            // 
            this.AcceptButton = this.button1;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.button2;
            this.ClientSize = new System.Drawing.Size(254, 181);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.radioButton1);
            this.Controls.Add(this.radioButton2);
            this.Controls.Add(this.radioButton3);
            this.Controls.Add(this.radioButton4);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.button2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ImportDetails";
            this.ShowInTaskbar = false;
            this.Text = "Uvoz artikala";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
