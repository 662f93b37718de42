/*
 * Shows the device's article list in an eight-column grid, checks each edited cell and each row,
 * moves the list to and from CSV files, and reads, writes and deletes articles on the device. The
 * overridden read, write and delete methods check that the serial port is open and that the model
 * is supported. They then fill the shared Module.Instance.CustomList with PLU numbers or semicolon
 * records and start the exchange with SendReadSP. Replies arrive later through the
 * CommunicationObject_ handlers, which switch to the UI thread with Invoke before touching the
 * grid or label1. The write and delete reply branches read CustomList again, so it must still hold
 * what was sent when the reply arrives.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Resources;

using System.Globalization;
using System.Threading;

using EleCasRegCom;
using ECR.Properties;

namespace ECR.Containers
{
    /// <summary>
    /// Grid editor for articles. The columns and the two file dialogs are built in
    /// InitializeComponent. The class is not partial, so button7, button8, button9, label1 and the
    /// menu items it uses are inherited from ContainerBase, whose read, write, delete and
    /// communication handler methods are overridden below.
    /// </summary>
    public class ContainerItems : ContainerBase
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Number format of the culture chosen in SetCurrentCulture. The constructor changes its
        /// decimal separator to "." and then hands it to ci.
        /// </summary>
        NumberFormatInfo numberFormat;
        /// <summary>
        /// Culture used to parse prices in CellValidating. The constructor also makes it the
        /// current culture of its thread, so the Convert.ToInt32 calls in the validators use it
        /// too.
        /// </summary>
        CultureInfo ci;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        
        {
            // Components are disposed only on an explicit Dispose (disposing is true) and only
            // when the container exists; the base then releases its own resources in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle8 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle9 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle10 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle11 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.PLU = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Item = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VAT = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Barcode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Price = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.PriceType = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Stand = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Group = new System.Windows.Forms.DataGridViewTextBoxColumn();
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
            dataGridViewCellStyle3.BackColor = System.Drawing.Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle3;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.PLU,
            this.Item,
            this.VAT,
            this.Barcode,
            this.Price,
            this.PriceType,
            this.Stand,
            this.Group});
            this.dataGridView1.GridColor = System.Drawing.SystemColors.AppWorkspace;
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 370);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating);
            this.dataGridView1.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValidated);
            this.dataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyDown);
            // 
            // PLU
            // 
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.PLU.DefaultCellStyle = dataGridViewCellStyle4;
            this.PLU.HeaderText = "PLU";
            this.PLU.Name = "PLU";
            this.PLU.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.PLU.Width = 50;
            // 
            // Item
            // 
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.Item.DefaultCellStyle = dataGridViewCellStyle5;
            this.Item.HeaderText = "Item";
            this.Item.Name = "Item";
            this.Item.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Item.Width = 170;
            // 
            // VAT
            // 
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.VAT.DefaultCellStyle = dataGridViewCellStyle6;
            this.VAT.HeaderText = "VAT";
            this.VAT.Name = "VAT";
            this.VAT.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.VAT.Width = 50;
            // 
            // Barcode
            // 
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Barcode.DefaultCellStyle = dataGridViewCellStyle7;
            this.Barcode.HeaderText = "Barcode";
            this.Barcode.Name = "Barcode";
            this.Barcode.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Barcode.Width = 140;
            // 
            // Price
            // 
            dataGridViewCellStyle8.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle8.NullValue = null;
            this.Price.DefaultCellStyle = dataGridViewCellStyle8;
            this.Price.HeaderText = "Price";
            this.Price.Name = "Price";
            this.Price.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Price.Width = 90;
            // 
            // PriceType
            // 
            dataGridViewCellStyle9.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.PriceType.DefaultCellStyle = dataGridViewCellStyle9;
            this.PriceType.HeaderText = "PriceType";
            this.PriceType.Name = "PriceType";
            this.PriceType.Width = 50;
            // 
            // Stand
            // 
            dataGridViewCellStyle10.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Stand.DefaultCellStyle = dataGridViewCellStyle10;
            this.Stand.HeaderText = "Stand";
            this.Stand.Name = "Stand";
            this.Stand.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Stand.Width = 70;
            // 
            // Group
            // 
            dataGridViewCellStyle11.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Group.DefaultCellStyle = dataGridViewCellStyle11;
            this.Group.HeaderText = "Group";
            this.Group.Name = "Group";
            this.Group.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Group.Width = 70;
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.FileName = "openFileDialog1";
            // 
            // ContainerItems
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerItems";
            this.Controls.SetChildIndex(this.button9, 0);
            this.Controls.SetChildIndex(this.button7, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// One article per row. Throughout the class the last row is treated as the empty entry row
        /// and is skipped by validation, by WriteAll and DeleteAll, and by the reply matching
        /// loops.
        /// </summary>
        private System.Windows.Forms.DataGridView dataGridView1;
        /// <summary>
        /// Reused for every import. button7_Click resets its title, filter and file name before
        /// each showing.
        /// </summary>
        private System.Windows.Forms.OpenFileDialog openFileDialog1;
        /// <summary>
        /// Reused for every export. button8_Click resets its title, file name and filter before
        /// each showing.
        /// </summary>
        private System.Windows.Forms.SaveFileDialog saveFileDialog1;
        /// <summary>
        /// The columns are added in this order, and the rest of the class reads cells by position:
        /// 0 PLU, 1 Item, 2 VAT, 3 Barcode, 4 Price, 5 PriceType, 6 Stand, 7 Group. Reordering them
        /// breaks Localization, RowValidating's barcode exemption, the record building and the
        /// reply handlers.
        /// </summary>
        private System.Windows.Forms.DataGridViewTextBoxColumn PLU;
        private System.Windows.Forms.DataGridViewTextBoxColumn Item;
        private System.Windows.Forms.DataGridViewTextBoxColumn VAT;
        private System.Windows.Forms.DataGridViewTextBoxColumn Barcode;
        private System.Windows.Forms.DataGridViewTextBoxColumn Price;
        private System.Windows.Forms.DataGridViewTextBoxColumn PriceType;
        private System.Windows.Forms.DataGridViewTextBoxColumn Stand;
        private System.Windows.Forms.DataGridViewTextBoxColumn Group;

        public ContainerItems()
            : base()
        {
            InitializeComponent();
            // Appends the resource text to whatever label1 already holds, rather than replacing
            // it.
            label1.Text += ECR.Properties.Resources.sArtikli;
            // Must follow InitializeComponent, because it indexes dataGridView1.Columns 0 to 7 and
            // those columns only exist afterwards.
            Localization();
            this.CustomizeButtons();
            // Fills numberFormat and ci. The next two statements dereference both fields, so this
            // call has to come before them.
            SetCurrentCulture();

            // Forces "." as the decimal separator so that prices parse with a point.
            // CellValidating turns any "," into "." before it parses.
            numberFormat.NumberDecimalSeparator = ".";
            ci.NumberFormat = numberFormat;

            // Replaces the designer's CellSelect so that whole rows can be selected by clicking
            // their headers. ReadSelected, WriteSelected and DeleteSeleted read SelectedRows,
            // which stays empty when only cells are selected.
            dataGridView1.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            // Only the thread running the constructor gets this culture. The grid validation
            // handlers run on that same thread.
            System.Threading.Thread.CurrentThread.CurrentCulture = ci;
        }

        /// <summary>
        /// Tries the culture name sr-SP-Latn first. If creating it throws, it tries sr-Latn-RS;
        /// which of the two succeeds depends on the runtime's culture data. If both fail, a message
        /// box shows the second exception and both fields keep the values they had before.
        /// </summary>
        private void SetCurrentCulture()
        {
            // error stays true while the first culture works and is set to false by the first
            // catch. That false value is what selects the fallback below.
            bool error = true;
            Exception err;
            try
            {
                // The culture is created twice, once for its NumberFormat and once for ci.
                // numberFormat and ci.NumberFormat therefore start as separate objects until the
                // constructor joins them.
                numberFormat = new CultureInfo("sr-SP-Latn").NumberFormat;
                ci = new CultureInfo("sr-SP-Latn");
            }
            catch (Exception ex)
            {
                err = ex;
                error = false;
            }
            if (error == false)
            {
                try
                {
                    numberFormat = new CultureInfo("sr-Latn-RS").NumberFormat;
                    ci = new CultureInfo("sr-Latn-RS");
                }
                catch (Exception ex)
                {
                    err = ex;
                    MessageBox.Show("CultureProblem: " + err.ToString());
                }
            }

        }
        /// <summary>
        /// Replaces the designer header texts with resource strings by column position. It
        /// therefore depends on the column order set in InitializeComponent.
        /// </summary>
        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = Resources.sPLU;
            dataGridView1.Columns[1].HeaderText = Resources.sNazivArtikla;
            dataGridView1.Columns[2].HeaderText = Resources.sVAT;
            dataGridView1.Columns[3].HeaderText = Resources.sBarcod;
            dataGridView1.Columns[4].HeaderText = Resources.sCena;
            dataGridView1.Columns[5].HeaderText = Resources.sPriceType;
            dataGridView1.Columns[6].HeaderText = Resources.sStand;
            dataGridView1.Columns[7].HeaderText = Resources.sGrupa;
        }


        /// <summary>
        /// Sets only the Text of the six inherited menu items from resource strings; no handlers
        /// are attached here.
        /// </summary>
        private void CustomizeButtons()
        {
            readArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sProcitajSevArtikle;
            writeArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sProcitajSelArtikle;
            witeAllToolStripMenuItem.Text = ECR.Properties.Resources.sUpisiSveArtikle;
            writeSelToolStripMenuItem.Text = ECR.Properties.Resources.sUpisiSelArtikle;
            delAllToolStripMenuItem.Text = ECR.Properties.Resources.sIzbrisiSveArtikle;
            delSelToolStripMenuItem.Text = ECR.Properties.Resources.sIzbrisiSelArtikle;

        }

        /// <summary>
        /// Imports articles from a chosen CSV file into the grid, with the resource name as the
        /// suggested file name. ImportFromCSV receives the grid and label1 by ref, together with
        /// FileType.Items. Only a true result shows the success box; a false result shows nothing
        /// from this method.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            openFileDialog1.Title = ECR.Properties.Resources.sOpenArtikliFile;
            openFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            openFileDialog1.FileName = ECR.Properties.Resources.sArtikli;
            DialogResult dlgresults;
            dlgresults = openFileDialog1.ShowDialog();
            // Cancelling or closing the dialog leaves the grid unchanged.
            if (dlgresults == DialogResult.OK)
            {
                if (DataExportImport.ImportFromCSV(ref dataGridView1, ref label1, ECR.Properties.Resources.sArtikli, EleCasRegCom.FileType.Items, openFileDialog1.FileName) == true)
                {
                    MessageBox.Show(ECR.Properties.Resources.sImportFromCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
        }

        /// <summary>
        /// Exports the grid to a chosen CSV file through DataExportImport.ExportToCSV. Unlike the
        /// import, a true result and a false result each get a message box.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = ECR.Properties.Resources.sSaveArtikliFile;
            saveFileDialog1.FileName = ECR.Properties.Resources.sArtikli;
            saveFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
            DialogResult dlgRes = saveFileDialog1.ShowDialog();
            if (dlgRes == DialogResult.OK)
            {
                if (DataExportImport.ExportToCSV(ref dataGridView1, saveFileDialog1.FileName) == true)
                    MessageBox.Show(ECR.Properties.Resources.sExportToCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(ECR.Properties.Resources.sGreskaExportToCSV, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Checks the text the user typed (e.FormattedValue) against the rule for its column.
        /// Setting e.Cancel keeps the user in the cell and is paired with an error box. The column
        /// is chosen by its Name, so a renamed column falls through the switch with no check at
        /// all.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            // The last row is never checked. For example, with 4 rows, indices 0 to 2 are
            // validated and index 3 is not.
            if (e.RowIndex + 1 < dataGridView1.Rows.Count)
            {
                switch (dataGridView1.Columns[e.ColumnIndex].Name)
                {
                    case "PLU":
                            // Compares the typed text with column 0 of every other row except the
                            // last. Each match sets Cancel and shows its own box, and the integer
                            // check below still runs afterwards, so one entry can raise several
                            // boxes.
                            if (dataGridView1.Rows.Count > 1)
                            {
                                for (int loop = 0; loop < dataGridView1.Rows.Count - 1; loop++)
                                {
                                    if (loop != e.RowIndex)
                                    {
                                        // The comparison is between strings, so "7" and "07" count
                                        // as different even though both parse to 7.
                                        if (dataGridView1.Rows[loop].Cells[0].Value.ToString() == e.FormattedValue.ToString())
                                        {
                                            e.Cancel = true;
                                            MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaDupliranIndeks, e.FormattedValue.ToString(), ECR.Properties.Resources.sPLU), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }
                                }
                            }
                        try
                        {
                            // Only whether the text converts to an int matters, and val is thrown
                            // away. Empty text, letters, or a number outside the int range throw
                            // and end in the catch.
                            int val = System.Convert.ToInt32(e.FormattedValue);
                        }
                        catch (Exception ex)
                        {
                            e.Cancel = true;
                            MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaFormatBroj, e.FormattedValue.ToString(), ECR.Properties.Resources.sPLU), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "Item":
                        // The same duplicate check for names, on column 1. Stored names are
                        // upper-cased by CellValidated while the typed text is compared as typed,
                        // so "bread" does not match a stored "BREAD".
                        if (dataGridView1.Rows.Count > 1)
                        {
                            for (int loop = 0; loop < dataGridView1.Rows.Count - 1; loop++)
                            {
                                if (loop != e.RowIndex)
                                {
                                    if (dataGridView1.Rows[loop].Cells[1].Value.ToString() == e.FormattedValue.ToString())
                                    {
                                        e.Cancel = true;
                                        MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaDupliranIndeks, e.FormattedValue.ToString(), ECR.Properties.Resources.sArtikli), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    }
                                }
                            }
                        }
                        // A name must be 1 to 22 characters long. An empty cell or a 23-character
                        // name is rejected.
                        if (e.FormattedValue.ToString().Length > 22 || e.FormattedValue.ToString().Length == 0)
                        {
                            e.Cancel = true;
                            MessageBox.Show(ECR.Properties.Resources.sGreskaOperatorDuzinaNazivaItema, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "VAT":
                        try
                        {
                            // VAT must be an int below 9: 8 passes and 9 is rejected. Only the
                            // upper bound is checked, and text that is not a number goes to the
                            // catch.
                            int val = System.Convert.ToInt32(e.FormattedValue);
                            if (val >= 9)
                            {
                                e.Cancel = true;
                                MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaVAT, e.FormattedValue.ToString(), ECR.Properties.Resources.sVAT), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        catch (Exception ex)
                        {
                            e.Cancel = true;
                            MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaFormatBroj, e.FormattedValue.ToString(), ECR.Properties.Resources.sVAT), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "Barcode":
                        // Only the length is capped, at 13 characters; the content is not checked.
                        // The barcode may stay empty, and RowValidating also lets it stay null.
                        if (e.FormattedValue.ToString().Length > 13)
                        {
                            e.Cancel = true;
                            MessageBox.Show(ECR.Properties.Resources.sGreskaBarcode, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    // The price accepts either "," or "." as the decimal point. The typed text is
                    // parsed only to check the range, and the normalised text is then what the
                    // cell keeps.
                    case "Price":
                        try
                        {
                            double val;
                            string input;

                            // For example, "12,5" becomes "12.5" and is then parsed with ci's
                            // format, whose decimal separator the constructor set to ".".
                            input = e.FormattedValue.ToString();

                            if (input.Contains(","))
                            {
                                input = input.Replace(',', '.');
                            }
                            val = double.Parse(input, ci.NumberFormat);
                            // The limit is exclusive: 1000000 is rejected and 999999.99 passes.
                            if (val >= 1000000)
                            {
                                e.Cancel = true;
                                MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaPriceLimit, e.FormattedValue.ToString(), ECR.Properties.Resources.sCena), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            else
                            {
                                // Removes every "." in front of the last five characters and
                                // leaves those five as they are. As a string trace, "1.234.50"
                                // (length 8) splits into first "1.2", which becomes "12", and
                                // second "34.50", giving "1234.50". Text of five or fewer
                                // characters, such as "12.50", is kept whole.
                                if (input.Length > 5)
                                {
                                    string first;
                                    string second;
                                    first = input.Substring(0, input.Length - 5);
                                    second = input.Substring(input.Length - 5, 5);
                                    first = first.Replace(".", "");
                                    input = first + second;
                                }
                                // An edit commits the typed text after this event, so the
                                // normalised text is put into the cell once it has.
                                BeginInvoke(new MethodInvoker(delegate () { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = input; }));
                            }
                        }
                        catch (Exception ex)
                        {
                            // Any failure in the parse or the rewrite, such as letters or an empty
                            // cell, cancels the edit and shows the price format message.
                            e.Cancel = true;
                            MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaPrice, e.FormattedValue.ToString(), ECR.Properties.Resources.sCena), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "PriceType":
                        // Only the exact texts "0" and "1" pass; "01" or "2" are rejected.
                        if (e.FormattedValue.ToString() != "0" && e.FormattedValue.ToString() != "1")
                        {
                            e.Cancel = true;
                            MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaPriceType, e.FormattedValue.ToString(), ECR.Properties.Resources.sPriceType), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "Stand":
                        try
                        {
                            // Stand must be an int of at most 9: 9 passes and 10 is rejected. The
                            // error box reuses the VAT message format with the Stand header name.
                            int val = System.Convert.ToInt32(e.FormattedValue);
                            if (val > 9)
                            {
                                e.Cancel = true;
                                MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaVAT, e.FormattedValue.ToString(), ECR.Properties.Resources.sStand), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        catch (Exception ex)
                        {
                            e.Cancel = true;
                            MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaFormatBroj, e.FormattedValue.ToString(), ECR.Properties.Resources.sStand), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                    case "Group":
                        try
                        {
                            // Group must be an int of at most 99: 99 passes and 100 is rejected.
                            // The error box reuses the VAT message format with the Group header
                            // name.
                            int val = System.Convert.ToInt32(e.FormattedValue);
                            if (val > 99)
                            {
                                e.Cancel = true;
                                MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaVAT, e.FormattedValue.ToString(), ECR.Properties.Resources.sGrupa), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                        }
                        catch (Exception ex)
                        {
                            e.Cancel = true;
                            MessageBox.Show(string.Format(ECR.Properties.Resources.sGreskaFormatBroj, e.FormattedValue.ToString(), ECR.Properties.Resources.sGrupa), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Runs when the user tries to leave a row. For every row except the last, it finds the
        /// first cell other than the barcode (index 3) whose Value is null. It moves the current
        /// cell there, opens it for editing and cancels the row change, so the user stays on the
        /// incomplete row. Only null counts as missing; a cell holding an empty string passes.
        /// </summary>
        private void dataGridView1_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            if (e.RowIndex + 1 < dataGridView1.Rows.Count)
            {
                for (int loop = 0; loop < dataGridView1.Columns.Count; loop++)
                {
                    if (loop != 3)
                    {
                        if (dataGridView1.Rows[e.RowIndex].Cells[loop].Value == null)
                        {
                            dataGridView1.CurrentCell = dataGridView1.Rows[e.RowIndex].Cells[loop];
                            dataGridView1.BeginEdit(true);
                            e.Cancel = true;
                            // Stops at the first gap so that only one cell is opened for editing.
                            break;
                        }
                    }
                }
            }
        }

        private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            // Delete and Backspace remove the whole current row after a Yes answer. The empty new
            // row is excluded.
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                if (!dataGridView1.Rows[dataGridView1.CurrentRow.Index].IsNewRow)
                {
                    if (MessageBox.Show(ECR.Properties.Resources.sPotvrdaBrisanja, ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        dataGridView1.Rows.RemoveAt(dataGridView1.CurrentRow.Index);
                    }
                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // The catch covers the case of no current row, where CurrentRow is null.
                try
                {
                    // Applies to the last data row, just above the final row. For example, with 5
                    // rows, current index 3 satisfies 3 + 2 == 5. That row is dropped without
                    // asking if any cell other than the barcode is still null.
                    if (dataGridView1.CurrentRow.Index + 2 == dataGridView1.Rows.Count)
                    {
                        bool rowComplete = true;
                        for (int loop = 0; loop < dataGridView1.Columns.Count; loop++)
                        {
                            // The barcode (index 3) may stay empty, as in RowValidating.
                            if (loop != 3 && dataGridView1.Rows[dataGridView1.CurrentRow.Index].Cells[loop].Value == null)
                            {
                                rowComplete = false;
                                break;
                            }
                        }
                        if (!rowComplete)
                        {
                            dataGridView1.Rows.RemoveAt(dataGridView1.CurrentRow.Index);
                        }
                    }
                    else if (dataGridView1.CurrentRow.Index == 0 && MessageBox.Show(ECR.Properties.Resources.sPotvrdaSvihBrisanja, ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Reached by Escape on row 0 (when row 0 is not the row handled above)
                        // after the user confirms. It empties the grid only; nothing is sent to
                        // the device.
                        dataGridView1.Rows.Clear();
                    }

                }
                catch (NullReferenceException ex)
                {
                }
            }
        }

        /// <summary>
        /// After a name cell is accepted, the stored value is replaced by its upper-case text. A
        /// null value throws NullReferenceException, which is swallowed, so empty cells are left
        /// alone.
        /// </summary>
        private void dataGridView1_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.ColumnIndex == 1)
                {
                    dataGridView1.Rows[e.RowIndex].Cells[1].Value = dataGridView1.Rows[e.RowIndex].Cells[1].Value.ToString().ToUpper();
                }
            }
            catch (NullReferenceException ex)
            {
            }
        }

        /// <summary>
        /// Requests the full article list. Only the line-protocol models are handled. Rows arrive later
        /// through CommunicationObject_ResponseListRecived.
        /// </summary>
        protected override void ReadAll()
        {
            String mess;
            // Every device method opens with the same two gates. A closed port or an unsupported
            // model ends in an information box, and nothing is sent.
            if (Module.Instance.SerialPort.IsOpen)
            {
                // Only these five models take the send path. Each read, write and delete method
                // repeats the same list, so a newly supported model has to be added to every one
                // of them.
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        // A single byte of value 10 is the first argument to SendReadSP, as in
                        // every call in this class. The grid is cleared and button9 shown only
                        // when the result is not ECRBusy, so a busy device leaves the current rows
                        // in place.
                        if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Items_Read) != Status.ECRBusy)
                        {
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                            // button9 stays visible while the request is in progress; the reply
                            // handlers hide it again.
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        mess = ex.Message;
                        // The cursor is reset before the error box so that the box is not shown
                        // with the wait cursor. The statement after the catch resets it again on
                        // the normal path.
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + mess, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
                }
                else if (Module.Instance.ECRModel == ECRModel.MEF7EJ_24)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                    }
                    catch (Exception ex)
                    {
                        mess = ex.Message;
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + mess, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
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
        /// Asks the device for the articles whose PLUs are in the selected rows. The replies go to
        /// the Items_Read_Selected branch of CommunicationObject_ResponseCustomListRecieved, which
        /// updates the matching rows in place instead of adding new ones.
        /// </summary>
        protected override void ReadSelected()
        {
            String mess;
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        Module.Instance.CustomList.Clear();
                        for (int loop = 0; loop < dataGridView1.SelectedRows.Count; loop++)
                        {
                            // The PLU text of each selected row goes in as it is. A selected row
                            // with a null PLU throws here, and the catch shows the read error box.
                            Module.Instance.CustomList.Add(dataGridView1.SelectedRows[loop].Cells[0].Value.ToString());
                        }
                        // With no rows selected the list stays empty and the method ends quietly,
                        // with no message.
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                            // label1 is set before sending, so it changes even when the device
                            // answers ECRBusy.
                            label1.Text = ECR.Properties.Resources.sArtikli;
                            if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Items_Read_Selected) != Status.ECRBusy)
                            {
                                button9.Visible = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        mess = ex.Message;
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + mess, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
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
        /// Sends every grid row that has a PLU to the device as a semicolon record. It uses
        /// Items_Write_Selected, the same command as WriteSelected. Its reply is therefore handled
        /// by that branch of CommunicationObject_ResponseCustomListRecieved, which writes the sent
        /// values back into the grid.
        /// </summary>
        protected override void WriteAll()
        {
            String mess;
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        Module.Instance.CustomList.Clear();
                        // Count - 1 leaves out the last row. Rows whose PLU is null or empty are
                        // skipped, and other null cells become empty fields.
                        for (int loop = 0; loop < dataGridView1.Rows.Count - 1; loop++)
                        {
                            if (dataGridView1.Rows[loop].Cells[0].Value != null && dataGridView1.Rows[loop].Cells[0].Value.ToString() != "")
                            {
                                String strPLU = "";
                                String strItem = "";
                                String strVAT = "";
                                String strBarcode = "";
                                String strPrice = "";
                                String strPriceType = "";
                                String strStand = "";
                                String strGroup = "";
                                if (dataGridView1.Rows[loop].Cells[0].Value != null) strPLU = dataGridView1.Rows[loop].Cells[0].Value.ToString();
                                if (dataGridView1.Rows[loop].Cells[1].Value != null) strItem = dataGridView1.Rows[loop].Cells[1].Value.ToString();
                                if (dataGridView1.Rows[loop].Cells[2].Value != null) strVAT = dataGridView1.Rows[loop].Cells[2].Value.ToString();
                                if (dataGridView1.Rows[loop].Cells[3].Value != null) strBarcode = dataGridView1.Rows[loop].Cells[3].Value.ToString();
                                if (dataGridView1.Rows[loop].Cells[4].Value != null) strPrice = dataGridView1.Rows[loop].Cells[4].Value.ToString();
                                if (dataGridView1.Rows[loop].Cells[5].Value != null) strPriceType = dataGridView1.Rows[loop].Cells[5].Value.ToString();
                                if (dataGridView1.Rows[loop].Cells[6].Value != null) strStand = dataGridView1.Rows[loop].Cells[6].Value.ToString();
                                if (dataGridView1.Rows[loop].Cells[7].Value != null) strGroup = dataGridView1.Rows[loop].Cells[7].Value.ToString();

                                String strItem16;
                                strItem16 = strItem;
                                // For either Serbian code type, the name is upper-cased and passed
                                // through HARCodeTable.DecodeToType. With any other encoding type,
                                // the typed name is sent unchanged and is not upper-cased here.
                                if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                    strItem16 = HARCodeTable.DecodeToType(strItem.ToUpper(), CodeType.SerbianCyrillic);
                                else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                    strItem16 = HARCodeTable.DecodeToType(strItem.ToUpper(), CodeType.SerbianLatin);

                                // Field layout 0 to 7 is PLU;name;VAT;barcode;price;price
                                // type;stand;group, followed by two more semicolons. With no
                                // Serbian encoding, PLU 12, BREAD, VAT 1, no barcode, price P,
                                // type 0, stand 1 and group 5 give "12;BREAD;1;;P';0;1;5;;", where
                                // P' is P after Commands.RemoveChar with ','.
                                Module.Instance.CustomList.Add(strPLU + ";" + strItem16 + ";" + strVAT + ";" + strBarcode + ";" + Commands.RemoveChar(strPrice, ',') + ";" + strPriceType + ";" + strStand + ";" + strGroup + ";" + ";");
                            }
                        }
                        // An empty list sends nothing and shows no message.
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            // LastLabelText, label1 and button9 change only when the device is not
                            // busy.
                            if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Items_Write_Selected) != Status.ECRBusy)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sUpis;
                                button9.Visible = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        mess = ex.Message;
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + mess, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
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
        /// Builds records the same way as WriteAll, but over SelectedRows and in SelectedRows
        /// order. If no selected row has a PLU, it shows the nothing-selected error instead of
        /// returning quietly.
        /// </summary>
        protected override void WriteSelected()
        {
            String mess;
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        Module.Instance.CustomList.Clear();
                        for (int loop = 0; loop < dataGridView1.SelectedRows.Count; loop++)
                        {
                            if (dataGridView1.SelectedRows[loop].Cells[0].Value != null && dataGridView1.SelectedRows[loop].Cells[0].Value.ToString() != "")
                            {
                                String strPLU = "";
                                String strItem = "";
                                String strVAT = "";
                                String strBarcode = "";
                                String strPrice = "";
                                String strPriceType = "";
                                String strStand = "";
                                String strGroup = "";
                                if (dataGridView1.SelectedRows[loop].Cells[0].Value != null) strPLU = dataGridView1.SelectedRows[loop].Cells[0].Value.ToString();
                                if (dataGridView1.SelectedRows[loop].Cells[1].Value != null) strItem = dataGridView1.SelectedRows[loop].Cells[1].Value.ToString();
                                if (dataGridView1.SelectedRows[loop].Cells[2].Value != null) strVAT = dataGridView1.SelectedRows[loop].Cells[2].Value.ToString();
                                if (dataGridView1.SelectedRows[loop].Cells[3].Value != null) strBarcode = dataGridView1.SelectedRows[loop].Cells[3].Value.ToString();
                                if (dataGridView1.SelectedRows[loop].Cells[4].Value != null) strPrice = dataGridView1.SelectedRows[loop].Cells[4].Value.ToString();
                                if (dataGridView1.SelectedRows[loop].Cells[5].Value != null) strPriceType = dataGridView1.SelectedRows[loop].Cells[5].Value.ToString();
                                if (dataGridView1.SelectedRows[loop].Cells[6].Value != null) strStand = dataGridView1.SelectedRows[loop].Cells[6].Value.ToString();
                                if (dataGridView1.SelectedRows[loop].Cells[7].Value != null) strGroup = dataGridView1.SelectedRows[loop].Cells[7].Value.ToString();

                                String strItem16;
                                strItem16 = strItem;
                                if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                    strItem16 = HARCodeTable.DecodeToType(strItem.ToUpper(), CodeType.SerbianCyrillic);
                                else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                    strItem16 = HARCodeTable.DecodeToType(strItem.ToUpper(), CodeType.SerbianLatin);

                                // The price goes through Commands.RemoveChar with ',' as in
                                // WriteAll. The write reply branch later puts this processed text
                                // back into the price cell.
                                String strPriceS = Commands.RemoveChar(strPrice, ',');

                                Module.Instance.CustomList.Add(strPLU + ";" + strItem16 + ";" + strVAT + ";" + strBarcode + ";" + strPriceS + ";" + strPriceType + ";" + strStand + ";" + strGroup + ";" + ";");
                            }
                        }
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Items_Write_Selected) != Status.ECRBusy)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sUpis;
                                button9.Visible = true;
                            }
                        }
                        else
                        {
                            MessageBox.Show(ECR.Properties.Resources.sNisteOdabraliNijedan, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        mess = ex.Message;
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + mess, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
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
        /// Deletes by PLU range rather than by grid content. PluSize 0, 1 and 2 give PLUs 1–2100,
        /// 1–5000 and 1–9999. CustomList is emptied before the numbers are added.
        /// </summary>
        protected override void DeleteAllNo()
        {
            String mess;
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        Module.Instance.CustomList.Clear();
                        // Any PluSize other than 0, 1 or 2 adds nothing, so nothing is sent and no
                        // message appears.
                        if (Module.Instance.PluSize == 0)
                        {
                            // The upper bound is exclusive: 2101 gives 2100 entries, from "1" to
                            // "2100".
                            for (int loop = 1; loop < 2101; loop++)
                            {
                                Module.Instance.CustomList.Add(loop.ToString());
                            }
                        }
                        else if (Module.Instance.PluSize == 1)
                        {
                            for (int loop = 1; loop < 5001; loop++)
                            {
                                Module.Instance.CustomList.Add(loop.ToString());
                            }
                        }
                        else if (Module.Instance.PluSize == 2)
                        {
                            // Adds "1" to "9999", which is 9999 entries.
                            for (int loop = 1; loop < 10000; loop++)
                            {
                                Module.Instance.CustomList.Add(loop.ToString());
                            }
                        }
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            // Blocks the calling thread for 500 ms before sending. If that is the
                            // UI thread, the form does not repaint during the pause.
                            System.Threading.Thread.Sleep(500);
                            // The reply goes to the Items_Delete_Selected branch. That branch
                            // removes grid rows whose PLU matches a sent number, but only when the
                            // reply count equals the list count.
                            if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Items_Delete_Selected) != Status.ECRBusy)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrisanje;
                                button9.Visible = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        mess = ex.Message;
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + mess, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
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
        /// Deletes on the device only the PLUs currently in the grid (every row except the last,
        /// skipping empty PLUs). DeleteAllNo, by contrast, sends a fixed range. The grid rows
        /// themselves are removed later by the reply handler.
        /// </summary>
        protected override void DeleteAll()
        {
            String mess;
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        Module.Instance.CustomList.Clear();
                        for (int loop = 0; loop < dataGridView1.Rows.Count - 1; loop++)
                        {
                            if (dataGridView1.Rows[loop].Cells[0].Value != null && dataGridView1.Rows[loop].Cells[0].Value.ToString() != "")
                            {
                                Module.Instance.CustomList.Add(dataGridView1.Rows[loop].Cells[0].Value.ToString());
                            }
                        }
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Items_Delete_Selected) != Status.ECRBusy)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrisanje;
                                button9.Visible = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        mess = ex.Message;
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + mess, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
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
        /// Works like DeleteAll but over SelectedRows. If no selected row has a PLU, it shows the
        /// nothing-selected error box.
        /// </summary>
        protected override void DeleteSeleted()
        {
            String mess;
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.DP500 ||
                    Module.Instance.ECRModel == ECRModel.DP50D ||
                    Module.Instance.ECRModel == ECRModel.MP55LD ||
                    Module.Instance.ECRModel == ECRModel.MP55 ||
                    Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = System.Windows.Forms.Cursors.WaitCursor;
                    try
                    {
                        Module.Instance.CustomList.Clear();
                        for (int loop = 0; loop < dataGridView1.SelectedRows.Count; loop++)
                        {
                            if (dataGridView1.SelectedRows[loop].Cells[0].Value != null && dataGridView1.SelectedRows[loop].Cells[0].Value.ToString() != "")
                            {
                                Module.Instance.CustomList.Add(dataGridView1.SelectedRows[loop].Cells[0].Value.ToString());
                            }
                        }
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            if (Module.Instance.CommunicationObject.SendReadSP(new byte[] { 10 }, CommandType.Items_Delete_Selected) != Status.ECRBusy)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrisanje;
                                button9.Visible = true;
                            }
                        }
                        else
                        {
                            MessageBox.Show(ECR.Properties.Resources.sNisteOdabraliNijedan, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        mess = ex.Message;
                        this.Cursor = System.Windows.Forms.Cursors.Default;
                        MessageBox.Show(Resources.sGreskaConfigRead + mess, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = System.Windows.Forms.Cursors.Default;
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
        /// Shows a running count (e.Number) in label1 for read, write and delete commands, both
        /// full and selected. label1.Invoke runs the update on the thread that owns label1, so the
        /// handler works when raised from another thread. Invoke throws InvalidOperationException
        /// when the control has no window handle, such as after the form has closed, and that
        /// exception is ignored.
        /// </summary>
        protected override void CommunicationObject_ResponseCommandExecuted(Object sender, CommExeEventArgs e)
        {
            if (e.CommandType == CommandType.Items_Read || e.CommandType == CommandType.Items_Read_Selected)
            {
                try
                {
                    // For example, with e.Number 15 the label reads the resource name, " -> ", the
                    // read-count text and then " 15".
                    label1.Invoke(new MethodInvoker(delegate() { label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + e.Number.ToString(); }));
                }
                catch (InvalidOperationException ex)
                {
                }
            }
            else if (e.CommandType == CommandType.Items_Write || e.CommandType == CommandType.Items_Write_Selected)
            {
                try
                {
                    label1.Invoke(new MethodInvoker(delegate() { label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + e.Number.ToString(); }));
                }
                catch (InvalidOperationException ex)
                {
                }
            }
            else if (e.CommandType == CommandType.Items_Delete || e.CommandType == CommandType.Items_Delete_Selected)
            {
                try
                {
                    label1.Invoke(new MethodInvoker(delegate() { label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojIzbrisanih + " " + e.Number.ToString(); }));
                }
                catch (InvalidOperationException ex)
                {
                }
            }
        }

        /// <summary>
        /// Handles the full read started by ReadAll. On success, each received byte array becomes
        /// one appended grid row. Other command types do nothing here, and button9 is hidden
        /// whatever the status.
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(Object sender, RRListEventArgs e)
        {
            if (e.CommandType == CommandType.Items_Read)
            {
                try
                {
                    // All grid and label work runs inside this.Invoke, on the UI thread.
                    this.Invoke(new MethodInvoker(delegate()
                        {
                            button9.Visible = false;
                            if (e.CommandStatus == Status.Success)
                            {
                                string[] words;
                                string Price;
                                string Vat;
                                string PriceType;
                                foreach (byte[] response in e.RecievedBytes)
                                {
                                    // Each response is decoded as ASCII text and split on ';'.
                                    // Field 0 is not used; 1 is the PLU, 2 the name, 3 VAT, 4
                                    // barcode, 5 price, 6 price type, 7 stand and 8 group.
                                    words = Encoding.ASCII.GetString(response).Split(new Char[] { ';' });
                                    // At least nine fields are needed because index 8 is read. A
                                    // shorter response is logged and reported, and it ends the
                                    // loop; rows already added stay in the grid.
                                    if (words.Length > 8)
                                    {
                                        // A response with an empty name is skipped without any
                                        // message.
                                        if (words[2] != "")
                                        {
                                            // Empty VAT, price and price type fall back to "0",
                                            // "0.00" and "0". For example, "x;7;NAME;;;;;1;3"
                                            // gives the row 7, NAME (with no Serbian encoding), 0,
                                            // empty barcode, 0.00, 0, 1, 3.
                                            Vat = "0";
                                            Price = "0.00";
                                            PriceType = "0";
                                            if (words[3] != "")
                                                Vat = words[3];
                                            if (words[5] != "")
                                                Price = words[5];
                                            if (words[6] != "")
                                                PriceType = words[6];
                                            String ItemNameDecoded = words[2];
                                            if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                                ItemNameDecoded = HARCodeTable.EncodeToType(words[2], CodeType.SerbianCyrillic);
                                            else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                                ItemNameDecoded = HARCodeTable.EncodeToType(words[2], CodeType.SerbianLatin);
                                            // Rows added in code do not raise the cell validation
                                            // events or CellValidated. Device values such as a
                                            // name longer than 22 characters therefore go in
                                            // unchecked and are not upper-cased.
                                            dataGridView1.Rows.Add(words[1], ItemNameDecoded, Vat, words[4], Price, PriceType, words[7], words[8]);
                                        }
                                    }
                                    else
                                    {
                                        // The raw response text is written to the log together
                                        // with the command type before the error box is shown.
                                        EventLogger.WriteInfoToFile("String koji je napravio gresku na: " + e.CommandType.ToString() + "  str-> " + Encoding.ASCII.GetString(response), true);
                                        MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        break;
                                    }
                                }
                                // The success text is appended to label1's current text, even when
                                // the loop stopped on a short response.
                                label1.Text += ". " + ECR.Properties.Resources.sCitanjeUspesno;
                                button9.Visible = false;
                            }
                        }));
                }

                catch (InvalidOperationException ex)
                {
                }
            }
        }

        /// <summary>
        /// Handles the replies to commands that send CustomList: the selected read, both writes,
        /// and the deletes. Each branch runs inside this.Invoke and acts only on Status.Success.
        /// </summary>
        protected override void CommunicationObject_ResponseCustomListRecieved(Object sender, RRListEventArgs e)
        {
            if (e.CommandType == CommandType.Items_Read_Selected)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            string[] words;
                            foreach (byte[] response in e.RecievedBytes)
                            {
                                words = Encoding.ASCII.GetString(response).Split(new Char[] { ';' });
                                if (words.Length > 8)
                                {
                                    // A response updates grid rows only if name, VAT and price are
                                    // all non-empty. Other responses are skipped without a
                                    // message.
                                    if (words[2] != "" && words[3] != "" && words[5] != "")
                                    {
                                        // Matches by PLU text against every row except the last
                                        // and overwrites columns 1 to 7 of each match. No new rows
                                        // are added for PLUs that are not in the grid.
                                        for (int loop = 0; loop < dataGridView1.Rows.Count - 1; loop++)
                                        {
                                            if (dataGridView1.Rows[loop].Cells[0].Value.ToString() == words[1])
                                            {
                                                String PriceType = "0";
                                                if (words[6] != "")
                                                    PriceType = words[6];
                                                String ItemNameDecoded = words[2];
                                                if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                                    ItemNameDecoded = HARCodeTable.EncodeToType(words[2], CodeType.SerbianCyrillic);
                                                else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                                    ItemNameDecoded = HARCodeTable.EncodeToType(words[2], CodeType.SerbianLatin);
                                                // For either Serbian code type, the name goes
                                                // through HARCodeTable.EncodeToType before it is
                                                // stored.
                                                dataGridView1.Rows[loop].Cells[1].Value = ItemNameDecoded;
                                                dataGridView1.Rows[loop].Cells[2].Value = words[3];
                                                dataGridView1.Rows[loop].Cells[3].Value = words[4];
                                                dataGridView1.Rows[loop].Cells[4].Value = words[5];
                                                dataGridView1.Rows[loop].Cells[5].Value = PriceType;
                                                dataGridView1.Rows[loop].Cells[6].Value = words[7];
                                                dataGridView1.Rows[loop].Cells[7].Value = words[8];
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    EventLogger.WriteInfoToFile("String koji je napravio gresku na: " + e.CommandType.ToString() + "  str-> " + Encoding.ASCII.GetString(response), true);
                                    MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                    break;
                                }
                            }
                            // The number shown is the count of received responses, not the count
                            // of rows actually updated.
                            label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + e.RecievedBytes.Count.ToString() + ". " + ECR.Properties.Resources.sCitanjeUspesno;
                            button9.Visible = false;
                        }
                    }));
                }
                catch (InvalidOperationException ex)
                {
                }
            }

            else if (e.CommandType == CommandType.Items_Write_Selected)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        button9.Visible = false;
                        if (e.CommandStatus == Status.Success)
                        {
                            // The grid is updated only when the device returned as many responses
                            // as records were sent. For example, 3 sent and 2 received shows the
                            // failure text and leaves the grid as it was.
                            if (e.RecievedBytes.Count == Module.Instance.CustomList.Count)
                            {

                                // Writes back the records as they were sent, taken from CustomList
                                // and not from the device reply. Each matching row ends up with
                                // the name after DecodeToType and then EncodeToType, and with the
                                // price after RemoveChar.
                                foreach (string response in Module.Instance.CustomList)
                                {
                                    string[] words = response.Split(new Char[] { ';' });
                                    for (int loop = 0; loop < dataGridView1.Rows.Count - 1; loop++)
                                    {
                                        if (dataGridView1.Rows[loop].Cells[0].Value.ToString() == words[0])
                                        {
                                            // Only stand gets a "0" default here; any other empty
                                            // field is written back empty.
                                            String Stand = "0";
                                            if (words[6] != "")
                                                Stand = words[6];

                                            String strItem16 = words[1];
                                            if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                                strItem16 = HARCodeTable.EncodeToType(words[1], CodeType.SerbianCyrillic);
                                            else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                                strItem16 = HARCodeTable.EncodeToType(words[1], CodeType.SerbianLatin);

                                            dataGridView1.Rows[loop].Cells[1].Value = strItem16;
                                            dataGridView1.Rows[loop].Cells[2].Value = words[2];
                                            dataGridView1.Rows[loop].Cells[3].Value = words[3];
                                            dataGridView1.Rows[loop].Cells[4].Value = words[4];
                                            dataGridView1.Rows[loop].Cells[5].Value = words[5];
                                            dataGridView1.Rows[loop].Cells[6].Value = Stand;
                                            dataGridView1.Rows[loop].Cells[7].Value = words[7];
                                        }
                                    }
                                }
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + e.RecievedBytes.Count.ToString() + ". " + ECR.Properties.Resources.sUpisUspesan;
                                MessageBox.Show(ECR.Properties.Resources.sUpisArtikala, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sUpisNeUspesan;
                            button9.Visible = false;
                        }
                    }));
                }
                catch (InvalidOperationException ex)
                {
                }
            }
            else if (e.CommandType == CommandType.Items_Delete_Selected)
            {
                try
                {
                    this.Invoke(new MethodInvoker(delegate()
                    {
                        if (e.CommandStatus == Status.Success)
                        {
                            // Uses the same count check as the write branch. For example,
                            // DeleteAllNo with PluSize 0 needs 2100 responses before any row is
                            // removed.
                            if (e.RecievedBytes.Count == Module.Instance.CustomList.Count)
                            {
                                foreach (string response in Module.Instance.CustomList)
                                {
                                    string[] words = response.Split(new Char[] { ';' });
                                    for (int loop = 0; loop < dataGridView1.Rows.Count - 1; loop++)
                                    {
                                        if (dataGridView1.Rows[loop].Cells[0].Value.ToString() == words[0])
                                        {
                                            // Removes grid rows whose PLU equals a sent number.
                                            // Rows whose PLU was not sent stay in the grid.
                                            dataGridView1.Rows.RemoveAt(dataGridView1.Rows[loop].Index);
                                        }
                                    }
                                }
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojIzbrisanih + " " + e.RecievedBytes.Count.ToString() + ". " + ECR.Properties.Resources.sBrisanjeUspesano;
                                MessageBox.Show(ECR.Properties.Resources.sBrisanjeArtikala, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                            else
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrisanjeNeUspesano;
                            // In this branch button9 and label1 are updated only on success; any
                            // other status leaves both as they were.
                            button9.Visible = false;
                        }
                    }));
                }
                catch (InvalidOperationException ex)
                {
                }
            }
        }
    }
}
