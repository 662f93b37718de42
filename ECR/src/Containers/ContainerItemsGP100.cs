/*
 * Shows a GP100 cash register's article list in an editable seven-column grid and moves it between
 * the grid, XML or CSV files, and the device on the serial port. Read, write and delete operations
 * fill Module.Instance.CustomList with keys or semicolon records, send one command through
 * Module.Instance.CommunicationObject and show button9. The overridden CommunicationObject_
 * handlers then take the replies, run their UI work through Invoke, fill or prune the grid, update
 * the CurrentArticleList and CurrentArticleInternList caches, write progress into label1 and hide
 * button9. articleCounter is shared state: the GP100 operations reset it and the per-reply
 * handlers count it up. Module.Instance.GPMode switches the visible columns, record lengths, name
 * limits and key columns between printer mode and the other mode. Culture setup in the constructor
 * must finish before any price is parsed or formatted.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Globalization;
using System.Threading;

using EleCasRegCom;
using GP100 = EleCasRegCom.GP100;

namespace ECR.Containers
{
    /// <summary>
    /// Every Cells[n] and Columns[n] here assumes the column order set by Columns.AddRange in
    /// InitializeComponent: 0 internal code, 1 name, 2 barcode, 3 price, 4 VAT, 5 measure (Stand),
    /// 6 group. Moving a column there means changing every such index, including those in
    /// CellValidated, RowsAdded and the Escape handler. The overrides of ContainerBase members
    /// supply the GP100 behaviour for the read, write and delete operations and for the four kinds
    /// of communication event.
    /// </summary>
    public class ContainerItemsGP100 : ContainerBase
    {
        #region Private fields

        /// <summary>
        /// Number format used for every price parse and format in this class; it is passed to the
        /// import methods, to FormatPrice and to FormatPriceGridToEcr. SetCurrentCulture takes it
        /// from a Serbian Latin culture, and the constructor then sets its decimal separator to a
        /// dot. It is null until SetCurrentCulture succeeds.
        /// </summary>
        private NumberFormatInfo numberFormat;
        /// <summary>
        /// Culture that the constructor makes current on the UI thread after giving it numberFormat
        /// as its number format. CellValidating parses typed prices with ci.NumberFormat, so ci and
        /// numberFormat must agree on the dot as decimal separator.
        /// </summary>
        private CultureInfo ci;

        /// <summary>
        /// Count of records handled by the running device operation, shown in label1. The GP100
        /// read, write and delete methods set it to 0. ResponseRecived adds one per
        /// Items_Read_Selected, write or Items_Delete_Selected reply, and
        /// ResponseCustomListRecieved adds one per valid Items_Read record. DeleteAllNo leaves it
        /// unchanged.
        /// </summary>
        private int articleCounter = 0;

        #endregion

        #region Controls

        /// <summary>
        /// This class never assigns the components container, so it stays null and Dispose goes
        /// straight to base.Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The article grid. Rows come from the read handlers, from the DataExportImport import
        /// methods that receive it by ref, and from the user. Its last row is the grid's new row,
        /// which is why the loops here stop at Rows.Count - 1 and why validation skips that row.
        /// </summary>
        private DataGridView dataGridView1;
        /// <summary>
        /// The two dialogs are reused for every import and export. Title, file name and filter are
        /// set again before each use, so those three settings never carry over from an earlier
        /// call.
        /// </summary>
        private OpenFileDialog openFileDialog1;
        private SaveFileDialog saveFileDialog1;
        /// <summary>
        /// CellValidating switches on these column Name strings ("InterCode", "Item", "Barcode",
        /// "Price"), so renaming a column there silently turns off its checks. VAT, Stand and Group
        /// are combo columns whose lists are bound in PrepareDataSources.
        /// </summary>
        private DataGridViewTextBoxColumn InterCode;
        private DataGridViewTextBoxColumn Item;
        private DataGridViewTextBoxColumn Barcode;
        private DataGridViewTextBoxColumn Price;
        private DataGridViewComboBoxColumn VAT;
        private DataGridViewComboBoxColumn Stand;
        private DataGridViewComboBoxColumn Group;

        #endregion

        /// <summary>
        /// Choices for the Group column: eight entries with data values "0" to "7".
        /// DefaultValuesNeeded gives new rows "0", the first entry.
        /// </summary>
        List<DataSourceClass> departmentSource = new List<DataSourceClass>();

        /// <summary>
        /// Choices for the VAT column: nine entries with data values "0" to "8". A VAT cell holds
        /// one of these data strings, and that string is what WriteAll and WriteSelected put into a
        /// record.
        /// </summary>
        List<DataSourceClass> vatSource = new List<DataSourceClass>();

        /// <summary>
        /// Choices for the Stand (measure) column: fifteen entries with data values "0" to "14".
        /// DefaultValuesNeeded gives new rows "0".
        /// </summary>
        List<DataSourceClass> measureSource = new List<DataSourceClass>();

        /// <summary>
        /// C tor
        /// </summary>
        public ContainerItemsGP100()
        {
            // This must run first because it creates the grid and the VAT, Stand and Group columns
            // that PrepareDataSources and Localization use.
            InitializeComponent();

            // Appending keeps any text label1 already holds; the operations later overwrite label1
            // completely with progress text.
            label1.Text += ECR.Properties.Resources.sArtikli;
            // The internal code column is hidden by default and shown only in printer mode.
            if (Module.Instance.GPMode == GPMode.PrinterMode)//Restoran
                dataGridView1.Columns[0].Visible = true;

            // The combo columns are bound before any row exists, so rows added later by reads or
            // imports show their codes through these lists.
            PrepareDataSources();

            // Localization addresses columns by index, so it depends on the AddRange order in
            // InitializeComponent.
            Localization();

            // CustomizeButtons only sets menu texts and hides one item; it has no order dependency
            // on the culture setup.
            CustomizeButtons();
            // SetCurrentCulture assigns numberFormat and ci, and the next two lines dereference
            // both, so this call must stay before them.
            SetCurrentCulture();

            // Prices in the grid use a dot as decimal separator. CellValidating turns a typed
            // comma into a dot and parses with this format, and the read and write paths pass
            // numberFormat to the Module price helpers, so all of them see the same separator.
            numberFormat.NumberDecimalSeparator = ".";//to Formated value
            ci.NumberFormat = numberFormat;
            // InitializeComponent sets CellSelect, which leaves SelectedRows empty. With
            // RowHeaderSelect, clicking a row header selects the whole row while clicking a cell
            // selects only that cell. ReadSelected, WriteSelected and DeleteSeleted read
            // SelectedRows, so the user picks articles through the row headers.
            dataGridView1.SelectionMode = DataGridViewSelectionMode.RowHeaderSelect;
            // From here on, culture-sensitive calls on the UI thread that take no explicit format,
            // such as ToUpper in CellValidated, use ci.
            Thread.CurrentThread.CurrentCulture = ci;

        }
        /// <summary>
        /// Tries the culture name "sr-SP-Latn" first and, if constructing it throws, "sr-Latn-RS".
        /// Which name exists depends on the culture data of the machine and the framework. Each
        /// attempt builds two separate CultureInfo objects, one for numberFormat and one for ci. If
        /// both attempts fail, a message box shows the second exception and both fields stay null.
        /// </summary>
        private void SetCurrentCulture()
        {
            bool cultureFound = true;


            try
            {
                // numberFormat is taken from a fresh culture object, so the constructor can change
                // its decimal separator; a culture created by name this way is not read-only.
                numberFormat = new CultureInfo("sr-SP-Latn").NumberFormat;
                ci = new CultureInfo("sr-SP-Latn");
            }
            catch (Exception e)
            {
                cultureFound = false;
            }
            if (!cultureFound)
            {
                try
                {
                    // One of the two must be defined
                    numberFormat = new CultureInfo("sr-Latn-RS").NumberFormat;
                    ci = new CultureInfo("sr-Latn-RS");
                }
                catch (Exception drugi)
                {
                    // Only the second failure is reported; a failure on the first name alone is
                    // silent because the second name is then tried.
                    MessageBox.Show("CultureProblem: " + drugi.ToString());
                }
            }
        }

        #region Custom functions

        /// <summary>
        /// Builds the three choice lists and binds them to the combo columns. Each combo cell
        /// stores a DataValue string (ValueMember) and draws the matching DisplayValue
        /// (DisplayMember). For example, a VAT cell holding "3" shows the fourth VAT entry. A cell
        /// value that matches no DataValue, such as "9" in the VAT column, has no entry to draw,
        /// and the grid raises its DataError event for it. The lists are instance fields, so the
        /// bound objects live as long as the panel.
        /// </summary>
        private void PrepareDataSources()
        {
            #region Department
            // Department labels are literal strings, not resources, so Localization does not
            // change them; only the data values "0" to "7" travel in records.
            departmentSource.Add(new DataSourceClass { DataValue = "0", DisplayValue = "Odeljenje1" });
            departmentSource.Add(new DataSourceClass { DataValue = "1", DisplayValue = "Odeljenje2" });
            departmentSource.Add(new DataSourceClass { DataValue = "2", DisplayValue = "Odeljenje3" });
            departmentSource.Add(new DataSourceClass { DataValue = "3", DisplayValue = "Odeljenje4" });
            departmentSource.Add(new DataSourceClass { DataValue = "4", DisplayValue = "Odeljenje5" });
            departmentSource.Add(new DataSourceClass { DataValue = "5", DisplayValue = "Odeljenje6" });
            departmentSource.Add(new DataSourceClass { DataValue = "6", DisplayValue = "Odeljenje7" });
            departmentSource.Add(new DataSourceClass { DataValue = "7", DisplayValue = "Odeljenje8" });
            #endregion
            #region VAT
            // VAT labels are literal strings. The read handlers put the record's VAT field into
            // the cell and the write paths send the cell value, so records carry the DataValue
            // index, never this label.
            vatSource.Add(new DataSourceClass { DataValue = "0", DisplayValue = "А" });
            vatSource.Add(new DataSourceClass { DataValue = "1", DisplayValue = "Г(0%)" });
            vatSource.Add(new DataSourceClass { DataValue = "2", DisplayValue = "Д" });
            vatSource.Add(new DataSourceClass { DataValue = "3", DisplayValue = "Ђ(20%)" });
            vatSource.Add(new DataSourceClass { DataValue = "4", DisplayValue = "Е(8%)" });
            vatSource.Add(new DataSourceClass { DataValue = "5", DisplayValue = "Ж" });
            vatSource.Add(new DataSourceClass { DataValue = "6", DisplayValue = "И" });
            vatSource.Add(new DataSourceClass { DataValue = "7", DisplayValue = "Ј" });
            vatSource.Add(new DataSourceClass { DataValue = "8", DisplayValue = "К" });
            #endregion
            #region Measure
            // Measure labels are literal unit texts; as with VAT, records carry only the DataValue
            // index from "0" to "14".
            measureSource.Add(new DataSourceClass { DataValue = "0", DisplayValue = "kom" } );
            measureSource.Add(new DataSourceClass { DataValue = "1", DisplayValue = "kg" } );
            measureSource.Add(new DataSourceClass { DataValue = "2", DisplayValue = "g" } );
            measureSource.Add(new DataSourceClass { DataValue = "3", DisplayValue = "mg" } );
            measureSource.Add(new DataSourceClass { DataValue = "4", DisplayValue = "t" } );
            measureSource.Add(new DataSourceClass { DataValue = "5", DisplayValue = "l" } );
            measureSource.Add(new DataSourceClass { DataValue = "6", DisplayValue = "dl" } );
            measureSource.Add(new DataSourceClass { DataValue = "7", DisplayValue = "ml" } );
            measureSource.Add(new DataSourceClass { DataValue = "8", DisplayValue = "m" } );
            measureSource.Add(new DataSourceClass { DataValue = "9", DisplayValue = "m2" } );
            measureSource.Add(new DataSourceClass { DataValue = "10", DisplayValue = "m3" } );
            measureSource.Add(new DataSourceClass { DataValue = "11", DisplayValue = "h" } );
            measureSource.Add(new DataSourceClass { DataValue = "12", DisplayValue = "ar" } );
            measureSource.Add(new DataSourceClass { DataValue = "13", DisplayValue = "pk" } );
            measureSource.Add(new DataSourceClass { DataValue = "14", DisplayValue = "cm" } );
            #endregion

            #region BindingSource
            // DataPropertyName names the bound property when the grid itself is bound to a data
            // source. DisplayMember and ValueMember must name DataSourceClass properties, because
            // the cell value is compared with DataValue and the matching DisplayValue is drawn.
            Group.DataSource = departmentSource;
            Group.DataPropertyName = "DisplayValue";
            Group.DisplayMember = "DisplayValue";
            Group.ValueMember = "DataValue";

            // The same binding is used for VAT, so a VAT cell value must be one of "0" to "8".
            VAT.DataSource = vatSource;
            VAT.DataPropertyName = "DisplayValue";
            VAT.DisplayMember = "DisplayValue";
            VAT.ValueMember = "DataValue";

            // The same binding is used for Stand, so a measure cell value must be one of "0" to
            // "14".
            Stand.DataSource = measureSource;
            Stand.DataPropertyName = "DisplayValue";
            Stand.DisplayMember = "DisplayValue";
            Stand.ValueMember = "DataValue";
            #endregion
        }

        /// <summary>
        /// Replaces header texts from resources for columns 1 to 6. Column 0, the internal code,
        /// keeps its InitializeComponent header.
        /// </summary>
        private void Localization()
        {
            // Indices 1 to 6 follow the AddRange order in InitializeComponent; a reordered column
            // would get the wrong header text.
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sNazivArtikla;
            dataGridView1.Columns[2].HeaderText = ECR.Properties.Resources.sBarcod;
            dataGridView1.Columns[3].HeaderText = ECR.Properties.Resources.sCena;
            dataGridView1.Columns[4].HeaderText = ECR.Properties.Resources.sVAT;
            dataGridView1.Columns[5].HeaderText = ECR.Properties.Resources.sJedinicaMere;
            dataGridView1.Columns[6].HeaderText = ECR.Properties.Resources.sOdeljenje;



        }

        /// <summary>
        /// Gives the six operation menu items their resource texts and hides
        /// delSelToolStripMenuItem, so that menu does not offer deleting only the selected
        /// articles.
        /// </summary>
        private void CustomizeButtons()
        {
            readArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sProcitajSevArtikle;
            writeArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sProcitajSelArtikle;
            witeAllToolStripMenuItem.Text = ECR.Properties.Resources.sUpisiSveArtikle;
            writeSelToolStripMenuItem.Text = ECR.Properties.Resources.sUpisiSelArtikle;
            delAllToolStripMenuItem.Text = ECR.Properties.Resources.sIzbrisiSveArtikle;
            delSelToolStripMenuItem.Text = ECR.Properties.Resources.sIzbrisiSelArtikle;

            // Hiding is done after the text is set; only Visible changes, so the item keeps its
            // text if something shows it again.
            delSelToolStripMenuItem.Visible = false;
        }
        #endregion

        /// <summary>
        /// Imports articles from a file into the grid. ImportDetails first asks for the format, and
        /// the format chooses the file filter and which DataExportImport method reads the file into
        /// dataGridView1 with numberFormat. Cancelling either dialog ends the method without
        /// touching the grid. After a successful import, any entries in
        /// Module.Instance.ImportErrors are listed in fImportErrors, otherwise a success box
        /// appears. A failed import shows nothing here.
        /// </summary>
        private void button7_Click(object sender, EventArgs e)
        {
            openFileDialog1.Title = ECR.Properties.Resources.sOpenArtikliFile;
            openFileDialog1.FileName = ECR.Properties.Resources.sArtikli;


            ImportDetails frm = new ImportDetails();

            if (DialogResult.OK == frm.ShowDialog())
            {
                // GP100, GenSC and HCPLC files are XML. Every other choice, for example Gold, gets
                // the CSV filter.
                if (frm.SelectedFormat == "GP100" || frm.SelectedFormat == "GenSC" || frm.SelectedFormat == "HCPLC")
                {
                    openFileDialog1.Filter = "XML Files (*.xml)|*.xml";
                }
                else
                {
                    openFileDialog1.Filter = "CSV Files (*.csv)|*.csv";
                }

                // The information box appears after the format is chosen and before the file
                // dialog opens, on every import.
                MessageBox.Show("Pre uvoza artikala proverite da li je fajl u odgovarajućem formatu. Artikli koji nisu ispravno formatirani biće korigovani ili izostavljeni.", "Informacija", MessageBoxButtons.OK, MessageBoxIcon.Information);

                DialogResult result = openFileDialog1.ShowDialog();
                if (result == DialogResult.OK)
                {
                    // ImportErrors is shared through Module.Instance. Clearing it before the
                    // import means the error dialog lists only this import's problems.
                    Module.Instance.ImportErrors.Clear();
                    
                    // The format string decides the import method. A format that matches none of
                    // the four branches opens the file dialog and then imports nothing.
                    if (frm.SelectedFormat == "GP100")
                    {

                        if (DataExportImport.ImportFromXMLGP100(ref dataGridView1, ref label1, ECR.Properties.Resources.sArtikli, FileType.Items, openFileDialog1.FileName, numberFormat))
                        {
                            if (Module.Instance.ImportErrors.Count > 0)
                            {
                                fImportErrors impErrFrm = new fImportErrors();
                                impErrFrm.ShowDialog();
                            }
                            else
                            {
                                MessageBox.Show(ECR.Properties.Resources.sImportFromXMLOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                    else if (frm.SelectedFormat == "Gold")
                    {
                        // The Gold CSV import first sets the shared Module.Instance.EncodingType
                        // to SerbianLatin. The setting stays after the import, so
                        // ResponseListRecived later converts names with it as well.
                        Module.Instance.EncodingType = CodeType.SerbianLatin;

                        if (DataExportImport.ImportFromCSVGP100_OldBrarilor(ref dataGridView1, ref label1, ECR.Properties.Resources.sArtikli, FileType.Items, openFileDialog1.FileName, numberFormat))
                        {
                            if (Module.Instance.ImportErrors.Count > 0)
                            {
                                fImportErrors impErrFrm = new fImportErrors();
                                impErrFrm.ShowDialog();
                            }
                            else
                            {
                                MessageBox.Show(ECR.Properties.Resources.sImportFromCSVOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                    else if (frm.SelectedFormat == "GenSC")
                    {
                        if (DataExportImport.ImportFromXMLGP100GenSC(ref dataGridView1, ref label1, ECR.Properties.Resources.sArtikli, FileType.Items, openFileDialog1.FileName, numberFormat))
                        {
                            if (Module.Instance.ImportErrors.Count > 0)
                            {
                                fImportErrors impErrFrm = new fImportErrors();
                                impErrFrm.ShowDialog();
                            }
                            else
                            {
                                MessageBox.Show(ECR.Properties.Resources.sImportFromXMLOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                    // This is a separate if rather than else if. The format strings are distinct,
                    // so at most one of the four branches runs anyway.
                    if (frm.SelectedFormat == "HCPLC")
                    {
                        if (DataExportImport.ImportFromXMLGP100HCPLC(ref dataGridView1, ref label1, ECR.Properties.Resources.sArtikli, FileType.Items, openFileDialog1.FileName, numberFormat))
                        {
                            if (Module.Instance.ImportErrors.Count > 0)
                            {
                                fImportErrors impErrFrm = new fImportErrors();
                                impErrFrm.ShowDialog();
                            }
                            else
                            {
                                MessageBox.Show(ECR.Properties.Resources.sImportFromXMLOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Exports the whole grid to an XML file through DataExportImport.ExportToXMLGP100. There
        /// is only one export format, and its return value chooses between the success box and the
        /// error box. Cancelling the save dialog does nothing.
        /// </summary>
        private void button8_Click(object sender, EventArgs e)
        {
            saveFileDialog1.Title = ECR.Properties.Resources.sSaveArtikliFile;
            saveFileDialog1.FileName = ECR.Properties.Resources.sArtikli;
            saveFileDialog1.Filter = "XML Files (*.xml)|*.xml";


            // The dialog's file name starts as the sArtikli resource text, so the user sees that
            // as the suggested name.
            DialogResult result = saveFileDialog1.ShowDialog();
            if (result == DialogResult.OK)
            {
                if (DataExportImport.ExportToXMLGP100(ref dataGridView1, saveFileDialog1.FileName))
                    MessageBox.Show(ECR.Properties.Resources.sExportToXMLOK, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                else
                    MessageBox.Show(ECR.Properties.Resources.sGreskaExportToXML, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Checks one cell as the user leaves it and cancels the edit, with a message, when it
        /// breaks a rule. The rules depend on GPMode: in printer mode the internal code column is also
        /// checked and names may be up to 32 characters; otherwise names may be up to 28. Setting
        /// e.Cancel keeps focus in the cell until the value passes.
        /// </summary>
        private void dataGridView1_CellValidating(object sender, DataGridViewCellValidatingEventArgs e)
        {
            if (Module.Instance.GPMode == GPMode.PrinterMode)
            {
                if (e.RowIndex + 1 < dataGridView1.Rows.Count) // this is a bit of a hack; when you enter in the last (unusued) row it will ask for validation, but this prevents it
                {
                    string colName = dataGridView1.Columns[e.ColumnIndex].Name;
                    switch (colName)
                    {
                        // The internal code must be unique among the real rows and, when not
                        // empty, an integer no greater than 500. An empty code passes here.
                        case "InterCode":
                            if (dataGridView1.Rows.Count > 1)
                            {
                                // An empty typed code skips the duplicate scan, so several rows
                                // may all have no code.
                                bool hasCode = e.FormattedValue.ToString() != "";
                                if (hasCode)
                                {
                                    // Compares with the stored Value of every other real row; the
                                    // new row at Rows.Count - 1 is left out. A null cell compares
                                    // as "", which cannot equal the non-empty typed text, so empty
                                    // cells never clash.
                                    for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                                    {
                                        if (i != e.RowIndex)
                                        {
                                            string value = dataGridView1.Rows[i].Cells[e.ColumnIndex].Value == null ? "" : dataGridView1.Rows[i].Cells[e.ColumnIndex].Value.ToString();
                                            if (value == e.FormattedValue.ToString())
                                            {
                                                e.Cancel = true;// cancels the event only if this row contains an error otherwise it will ask for validation all the time - ATTENTION
                                                MessageBox.Show(String.Format(ECR.Properties.Resources.sGreskaDupliranIndeks, e.FormattedValue.ToString(), ECR.Properties.Resources.sInterCode), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                            }
                                        }
                                    }
                                }
                                // 501 is a start value above the limit. When Convert.ToInt32
                                // throws, for text such as "12a" or a number too large for an int,
                                // it stays 501 and the value is rejected with the over-500
                                // message. Example: "250" becomes 250 and passes; "600" is
                                // rejected.
                                int compareVlaue = 501;
                                if (e.FormattedValue.ToString() == "")
                                    break;
                                try
                                {
                                    compareVlaue = Convert.ToInt32(e.FormattedValue.ToString());
                                }
                                catch (Exception exc) { }

                                // Any integer up to 500 passes this test; the typed text itself is
                                // kept in the cell, not the converted number.
                                if (compareVlaue > 500)
                                {
                                    e.Cancel = true;
                                    MessageBox.Show("Interni kod ne sme biti veci od 500.", ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                            }
                            break;
                        // Printer mode accepts names of 1 to 32 characters. An empty name cancels
                        // the edit, so once a name cell is validated it cannot be left blank.
                        case "Item":
                            if (e.FormattedValue.ToString().Length > 32 || e.FormattedValue.ToString().Length == 0)
                            {
                                e.Cancel = true;
                                MessageBox.Show(ECR.Properties.Resources.sGreskaOperatorDuzinaNazivaItema32, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            break;
                        // A barcode must be unique among the other real rows and at most 15
                        // characters long. The comparison is on text, so "0123" and "123" count as
                        // different barcodes.
                        case "Barcode":
                            // The first scan needs at least one real row besides the new row. The
                            // length test below runs whether or not a duplicate was found.
                            if(dataGridView1.Rows.Count>1)
                                for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                                {
                                    if (i != e.RowIndex)
                                    {
                                        if (dataGridView1.Rows[i].Cells[e.ColumnIndex].Value != null && dataGridView1.Rows[i].Cells[e.ColumnIndex].Value.ToString() == e.FormattedValue.ToString())
                                        {
                                            e.Cancel = true;
                                            MessageBox.Show(String.Format(ECR.Properties.Resources.sGreskaDupliranIndeks, e.FormattedValue.ToString(), ECR.Properties.Resources.sBarcod), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }
                                }
                            // Example: a 13-digit barcode passes; a 16-character one such as
                            // "1234567890123456" is rejected.
                            if (e.FormattedValue.ToString().Length > 15)
                            {
                                e.Cancel = true;
                                MessageBox.Show("Bar kod ne sme imati više od 15 karaktera.", ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error); 
                            }
                            break;
                        case "Price":
                            try
                            {

                                #region Format
                                // The price is normalised here and written back as text. Export
                                // and write code later read this text and pass it to
                                // FormatPriceGridToEcr.
                                // The text being validated, as typed.
                                string value = e.FormattedValue.ToString();


                                // Comma and dot are both accepted as the decimal mark: "12,50"
                                // becomes "12.50" before parsing with the dot-separator format.
                                if (value.Contains(","))
                                {
                                    value = value.Replace(',', '.');
                                }

                                // An empty or non-numeric price makes Parse throw. The catch below
                                // then cancels the edit with sGreskaPrice, so a real row cannot
                                // keep an empty price once its price cell is validated.
                                double tempPrice = double.Parse(value, ci.NumberFormat);

                                // Prices of 21000000 or more are refused with sGreskaPriceLimit1;
                                // 20999999.99 still passes.
                                if (tempPrice >= 21000000d)
                                {
                                    e.Cancel = true;
                                    MessageBox.Show(String.Format(ECR.Properties.Resources.sGreskaPriceLimit1, e.FormattedValue.ToString(), ECR.Properties.Resources.sCena), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                {
                                    // Dots are kept only in the last five characters, which leaves
                                    // room for a decimal point and up to four digits after it.
                                    // Traced on the text alone: "1.234.50" splits into "1.2" and
                                    // "34.50", the head loses its dot, and the result is
                                    // "1234.50". A text of five characters or fewer, such as
                                    // "12.50", stays unchanged.
                                    if (value.Length > 5)
                                    {
                                        string sPom;
                                        string sPom2;

                                        // value.Length > 5 guarantees both Substring calls stay in
                                        // range: the head has at least one character and the tail
                                        // exactly five.
                                        sPom = value.Substring(0, value.Length - 5);
                                        sPom2 = value.Substring(value.Length - 5, 5);
                                        sPom = sPom.Replace(".", "");

                                        value = sPom + sPom2;
                                    }

                                    // The normalised text replaces the cell value, so the grid
                                    // holds the cleaned price and not the one the user typed. An
                                    // edit commits the typed text after this event, so it is put
                                    // into the cell once the edit has.
                                    BeginInvoke(new MethodInvoker(delegate () { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = value; }));
                                }


                                #endregion

                            }
                            catch (Exception ex)
                            {
                                // Reached for empty or non-numeric text. The message quotes the
                                // text as the user typed it, before the comma replacement.
                                e.Cancel = true;
                                MessageBox.Show(String.Format(ECR.Properties.Resources.sGreskaPrice, e.FormattedValue.ToString(), ECR.Properties.Resources.sCena), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            break;
                    }
                }
            }
            else
            {
                // Same new-row skip as in the restaurant branch. Outside printer mode the internal
                // code column is not validated at all.
                if (e.RowIndex + 1 < dataGridView1.Rows.Count) // this is a bit of a hack; when you enter in the last (unusued) row it will ask for validation, but this prevents it
                {
                    string colName = dataGridView1.Columns[e.ColumnIndex].Name;
                    switch (colName)
                    {
                            case "Item":
                            // The limit here is 28 characters, not the 32 used in printer mode, and an
                            // empty name is still rejected.
                            if (e.FormattedValue.ToString().Length > 28 || e.FormattedValue.ToString().Length == 0)
                            {
                                e.Cancel = true;
                                MessageBox.Show(ECR.Properties.Resources.sGreskaOperatorDuzinaNazivaItema28, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            break;
                        // As in printer mode, a duplicate and an over-long barcode can each show
                        // their own message for the same edit.
                        case "Barcode":
                             // Same barcode duplicate and 15-character checks as in the printer-mode
                             // branch.
                             if(dataGridView1.Rows.Count>1)
                                for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                                {
                                    if (i != e.RowIndex)
                                    {
                                        if (dataGridView1.Rows[i].Cells[e.ColumnIndex].Value != null && dataGridView1.Rows[i].Cells[e.ColumnIndex].Value.ToString() == e.FormattedValue.ToString())
                                        {
                                            e.Cancel = true;
                                            MessageBox.Show(String.Format(ECR.Properties.Resources.sGreskaDupliranIndeks, e.FormattedValue.ToString(), ECR.Properties.Resources.sBarcod), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        }
                                    }
                                }
                             // The 15-character limit is the same in both modes.
                             if (e.FormattedValue.ToString().Length > 15)
                             {
                                 e.Cancel = true;
                                 MessageBox.Show("Bar kod ne sme imati više od 15 karaktera.", ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                             }
                            break;
                        // Same price rules as in the printer-mode branch: comma becomes dot, the price
                        // must be below 21000000, and dots before the last five characters are
                        // removed.
                        case "Price":
                            try
                            {

                                #region Format
                                string value = e.FormattedValue.ToString();


                                if (value.Contains(","))
                                {
                                    value = value.Replace(',', '.');
                                }

                                // Parsing goes through ci.NumberFormat, the format whose decimal
                                // separator the constructor set to a dot; without that, "12.50"
                                // would not parse as twelve and a half.
                                double tempPrice = double.Parse(value, ci.NumberFormat);

                                if (tempPrice >= 21000000d)
                                {
                                    e.Cancel = true;
                                    MessageBox.Show(String.Format(ECR.Properties.Resources.sGreskaPriceLimit1, e.FormattedValue.ToString(), ECR.Properties.Resources.sCena), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                }
                                else
                                {
                                    if (value.Length > 5)
                                    {
                                        string sPom;
                                        string sPom2;

                                        sPom = value.Substring(0, value.Length - 5);
                                        sPom2 = value.Substring(value.Length - 5, 5);
                                        sPom = sPom.Replace(".", "");

                                        value = sPom + sPom2;
                                    }

                                    // The queued delegate reads e.RowIndex and e.ColumnIndex when
                                    // it runs, which is after the edit has been committed.
                                    BeginInvoke(new MethodInvoker(delegate () { dataGridView1.Rows[e.RowIndex].Cells[e.ColumnIndex].Value = value; }));
                                }


                                #endregion

                            }
                            catch (Exception ex)
                            {
                                // Same handling as in printer mode: the edit stays open until the
                                // price parses and is below the limit.
                                e.Cancel = true;
                                MessageBox.Show(String.Format(ECR.Properties.Resources.sGreskaPrice, e.FormattedValue.ToString(), ECR.Properties.Resources.sCena), ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            }
                            break;
                    }
                }
            }
            
        }


        private void dataGridView1_RowValidating(object sender, DataGridViewCellCancelEventArgs e)
        {
            
        }

        /// <summary>
        /// Delete or Backspace removes the current row after the user confirms; the new row can
        /// never be removed. Escape removes a half-filled last row, or clears the whole grid when
        /// the current row is the first one and the user confirms it.
        /// </summary>
        private void dataGridView1_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
            {
                // Rows.RemoveAt throws for the grid's uncommitted new row, so that row is excluded
                // before the user is asked.
                if (!dataGridView1.Rows[dataGridView1.CurrentRow.Index].IsNewRow)
                {
                    // The row is removed only after a Yes answer; any other answer leaves the grid
                    // as it was.
                    if (MessageBox.Show(ECR.Properties.Resources.sPotvrdaBrisanja, ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                    {
                        // Only the grid row goes; nothing is sent to the device here, so this is
                        // separate from DeleteSeleted.
                        dataGridView1.Rows.RemoveAt(dataGridView1.CurrentRow.Index);
                    }
                }
            }
            else if (e.KeyCode == Keys.Escape)
            {
                // The try guards against CurrentRow being null when the grid has no current row.
                // The NullReferenceException is swallowed, so Escape then does nothing.
                try
                {
                    // CurrentRow.Index + 2 == Rows.Count means the current row is the last real
                    // row, just above the new row. That row is removed only if at least one of its
                    // cells but the optional internal code and barcode is still null, so a filled
                    // row stays.
                    if ((dataGridView1.CurrentRow.Index + 2) == dataGridView1.Rows.Count)
                    {
                        bool red_za_brisanje = false;
                        // Example: a row with name, price, VAT, measure and group filled but no
                        // barcode has no null among the checked cells and stays. With the price
                        // missing, red_za_brisanje becomes true and the row is removed.
                        for (int i = 0; i < dataGridView1.Columns.Count; i++)
                        {
                            // Columns 0 and 2, internal code and barcode, are left out of the
                            // test. Because VAT, measure and group get defaults in
                            // DefaultValuesNeeded, in practice a missing name or price is what
                            // marks the row.
                            if (i != 0 && i != 2 && dataGridView1.Rows[dataGridView1.CurrentRow.Index].Cells[i].Value == null)
                            {
                                red_za_brisanje = true;
                                break;
                            }
                        }

                        if (red_za_brisanje)
                        {
                            dataGridView1.Rows.RemoveAt(dataGridView1.CurrentRow.Index);
                        }
                    }
                    else
                    {
                        // Escape on row 0, when row 0 is not the last real row, clears every row,
                        // including ones that were already filled, once the user confirms it.
                        if (dataGridView1.CurrentRow.Index == 0 && MessageBox.Show(ECR.Properties.Resources.sPotvrdaSvihBrisanja, ECR.Properties.Resources.sPitanje, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
                        {
                            // Rows.Clear affects only the grid. The device keeps whatever it holds
                            // until a delete operation is run.
                            dataGridView1.Rows.Clear();
                        }
                    }
                }
                catch (NullReferenceException ex) { }
            }
        }

      
        /// <summary>
        /// Runs after a cell passed validation and turns one column to upper case. In printer mode that
        /// is the barcode (column 2); otherwise it is the item name (column 1). When the cell value
        /// is null, ToString throws; the exception is caught and the cell is left as it is.
        /// </summary>
        private void dataGridView1_CellValidated(object sender, DataGridViewCellEventArgs e)
        {
            if (Module.Instance.GPMode == GPMode.PrinterMode)
            {
                try
                {
                    // ToUpper without arguments uses the thread culture, which the constructor set
                    // to ci. Only the printer-mode barcode column is changed.
                    if (e.ColumnIndex == 2) // Barcode
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[2].Value = dataGridView1.Rows[e.RowIndex].Cells[2].Value.ToString().ToUpper();
                    }
                }
                catch (NullReferenceException ex) { }
            }
            else
            {
                try
                {
                    // Outside printer mode the name is upper-cased instead. The new value is
                    // written back into the same cell after validation has passed, so the length
                    // checks saw the text as typed.
                    if (e.ColumnIndex == 1) // Item name
                    {
                        dataGridView1.Rows[e.RowIndex].Cells[1].Value = dataGridView1.Rows[e.RowIndex].Cells[1].Value.ToString().ToUpper();
                    }
                }
                catch (NullReferenceException ex) { }
            }
        }

        /// <summary>
        /// A row whose key column holds 99999999999 becomes read-only. The key column is the
        /// barcode in printer mode and column 1 otherwise. The same value is skipped when articles are
        /// read, written or deleted, so such a row can never be edited or sent.
        /// </summary>
        private void dataGridView1_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            if (Module.Instance.GPMode == GPMode.PrinterMode)
            {
                // The match is on exact text. A cell the user edits later does not trigger this,
                // because the handler runs only when rows are added.
                if (dataGridView1.Rows[e.RowIndex].Cells[2].Value != null && dataGridView1.Rows[e.RowIndex].Cells[2].Value.ToString() == "99999999999")
                    dataGridView1.Rows[e.RowIndex].ReadOnly = true;
            }
            else
            {
                // Outside printer mode the key is column 1, the name column, matching the filter
                // the write methods use in that mode.
                if (dataGridView1.Rows[e.RowIndex].Cells[1].Value != null && dataGridView1.Rows[e.RowIndex].Cells[1].Value.ToString() == "99999999999")
                {
                    dataGridView1.Rows[e.RowIndex].ReadOnly = true;
                }
            }
        }

   
        protected override void ReadAll()
        {
            // Each GP100 operation first checks that the serial port is open and that the model is
            // GP100, and shows sSerijskiPortZatvoren or sInterfejsNijePodrzan otherwise.
            if (Module.Instance.SerialPort.IsOpen)
            {
                // ReadAll reads every article from the device. Replies with CommandType.Items_Read
                // are handled by ResponseCustomListRecieved and ResponseListRecived, which add
                // rows, and by ResponseRecived and ResponseCommandExecuted, which finish the
                // label.
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        // Both caches are emptied before the send, so the Items_Read replies
                        // rebuild them from scratch. They are emptied even when the device then
                        // reports busy.
                        Module.Instance.CurrentArticleList.Clear();
                        Module.Instance.CurrentArticleInternList.Clear();


                        // The command bytes are passed on as they are. Only a Status.ECRBusy
                        // result stops the follow-up steps below.
                        if (Module.Instance.CommunicationObject.SendReadNewSP(new byte[] { 2, 5, 19, 0, 0, 0, 0, 0, 24 }, CommandType.Items_Read) != Status.ECRBusy)
                        {
                            articleCounter = 0;
                            // The grid is cleared only when the send was accepted, so a busy
                            // device leaves the old rows in place.
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                            // button9 stays visible until a response handler for this command
                            // hides it.
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // The cursor is reset before the error box, so the box does not appear
                        // under a wait cursor; the reset after the try repeats it for the normal
                        // path.
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaConfigRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void ReadSelected()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        // ReadSelected asks the device for the selected rows only. The counter
                        // restarts here and ResponseRecived adds one per Items_Read_Selected
                        // reply.
                        articleCounter = 0;
                        // label1 shows the preparation text while the list is built. If no row
                        // qualifies, nothing is sent and the label keeps this text, with no
                        // message.
                        label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sPrepareOperation;
                        Module.Instance.CustomList.Clear();
                        // SelectedRows holds only rows chosen by their headers; see the
                        // constructor's RowHeaderSelect setting.
                        for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
                        {
                            // Rows are identified by column 2, the barcode. Rows with a null
                            // barcode or the value 99999999999 are left out.
                            if (dataGridView1.SelectedRows[i].Cells[2].Value != null && dataGridView1.SelectedRows[i].Cells[2].Value.ToString() != "99999999999")
                                Module.Instance.CustomList.Add(dataGridView1.SelectedRows[i].Cells[2].Value.ToString());
                        }

                        // The list is non-empty only if at least one selected row has a usable
                        // barcode.
                        if (Module.Instance.CustomList.Count > 0)
                        {

                            Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                            label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sCitanje;
                            // The replies update matching rows in ResponseCustomListRecieved under
                            // Items_Read_Selected; they never add rows.
                            if (Module.Instance.CommunicationObject.SendReadNewSP(new byte[] { 10 }, CommandType.Items_Read_Selected) != Status.ECRBusy)
                            {
                                button9.Visible = true;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaConfigRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void WriteAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.GP100 )
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        // WriteAll sends every real row that qualifies as a semicolon record
                        // through CustomList, using Items_Write_Selected even though it covers all
                        // rows. If no row qualifies, an error box appears and nothing is sent.
                        articleCounter = 0;
                        Module.Instance.CustomList.Clear();
                        // Rows.Count - 1 leaves out the grid's new row.
                        for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                        {
                            // In printer mode a row is sent when it has a barcode other than
                            // 99999999999, or when it has no barcode but has an internal code.
                            // "-1" in either cell counts as empty. A row with neither value is
                            // skipped without a message.
                            if (Module.Instance.GPMode == GPMode.PrinterMode)//restoran
                            {
                                // These two values are used only for the send decision; the record
                                // below uses the raw cell texts.
                                string interCode = dataGridView1.Rows[i].Cells[0].Value == null || dataGridView1.Rows[i].Cells[0].Value.ToString() == "-1" ? "" : dataGridView1.Rows[i].Cells[0].Value.ToString();

                                string barcode = dataGridView1.Rows[i].Cells[2].Value == null || dataGridView1.Rows[i].Cells[2].Value.ToString() == "-1" ? "" : dataGridView1.Rows[i].Cells[2].Value.ToString();

                                // Example: code "12" with no barcode is sent; code "-1" with
                                // barcode "-1" is not; barcode "99999999999" is never sent,
                                // whatever the code.
                                bool send = false;
                                if (barcode == "")
                                {
                                    if(interCode!="")
                                        send = true;
                                }
                                else if (barcode != "99999999999")
                                    send = true;

                                if (send)
                                {
                                    string itemText = "";
                                    string barcodeText = "";
                                    string priceText = "";
                                    string vatText = "";
                                    string measureText = "";
                                    string groupText = "";
                                    string internCodeText = "";

                                    if (dataGridView1.Rows[i].Cells[1].Value != null)
                                        itemText = dataGridView1.Rows[i].Cells[1].Value.ToString();
                                    if (dataGridView1.Rows[i].Cells[2].Value != null)
                                        barcodeText = dataGridView1.Rows[i].Cells[2].Value.ToString();
                                    if (dataGridView1.Rows[i].Cells[3].Value != null)
                                        priceText = dataGridView1.Rows[i].Cells[3].Value.ToString();
                                    if (dataGridView1.Rows[i].Cells[4].Value != null)
                                        vatText = dataGridView1.Rows[i].Cells[4].Value.ToString();
                                    if (dataGridView1.Rows[i].Cells[5].Value != null)
                                        measureText = dataGridView1.Rows[i].Cells[5].Value.ToString();
                                    if (dataGridView1.Rows[i].Cells[6].Value != null)
                                        groupText = dataGridView1.Rows[i].Cells[6].Value.ToString();

                                    // The grid holds the dot-separated price that CellValidating
                                    // wrote back. FormatPriceGridToEcr converts that text with
                                    // numberFormat for the record. An empty price cell reaches it
                                    // as "".
                                    string FormatedPrice = Module.Instance.FormatPriceGridToEcr(priceText, numberFormat);

                                   
                                    if (dataGridView1.Rows[i].Cells[0].Value != null)
                                        internCodeText = dataGridView1.Rows[i].Cells[0].Value.ToString();

                                    // The printer-mode record has seven fields,
                                    // barcode;name;price;VAT;measure;group;internal code, the
                                    // order the Items_Read handler expects back. Fields hold raw
                                    // cell text, so a cell holding -1 goes out as -1 although it
                                    // counted as empty above. Example: code 12, name ITEM, no
                                    // barcode, VAT 3, measure 0, group 0 gives
                                    // ";ITEM;<price>;3;0;0;12".
                                    Module.Instance.CustomList.Add(barcodeText + ";" + 
                                                                itemText + ";" +
                                                                FormatedPrice + ";" +
                                                                vatText + ";" +
                                                                measureText + ";" +
                                                                groupText + ";" +
                                                                internCodeText);
                                }
                            }
                            else// obictable artikle
                            {
                                // Outside printer mode a row is sent only when column 1 holds a value
                                // other than 99999999999. Records then have the six fields
                                // barcode;name;price;VAT;measure;group, with no code.
                                if (dataGridView1.Rows[i].Cells[1].Value != null && dataGridView1.Rows[i].Cells[1].Value.ToString() != ""
                                    && dataGridView1.Rows[i].Cells[1].Value.ToString() != "99999999999")
                                {

                                    // Outside printer mode the barcode is read only to exclude
                                    // 99999999999. An empty barcode is still sent.
                                    string barcode = dataGridView1.Rows[i].Cells[2].Value == null || dataGridView1.Rows[i].Cells[2].Value.ToString() == "-1" ? "" : dataGridView1.Rows[i].Cells[2].Value.ToString();

                                    bool send = false;
                                    if (barcode != "99999999999")
                                        send = true;

                                    if (send)
                                    {
                                        string itemText = "";
                                        string barcodeText = "";
                                        string priceText = "";
                                        string vatText = "";
                                        string measureText = "";
                                        string groupText = "";
                                        string internCodeText = "";

                                        // Outside printer mode the internal code is read but does
                                        // not go into the six-field record.
                                        if (dataGridView1.Rows[i].Cells[0].Value != null)
                                            internCodeText = dataGridView1.Rows[i].Cells[0].Value.ToString();
                                        if (dataGridView1.Rows[i].Cells[1].Value != null)
                                            itemText = dataGridView1.Rows[i].Cells[1].Value.ToString();
                                        if (dataGridView1.Rows[i].Cells[2].Value != null)
                                            barcodeText = dataGridView1.Rows[i].Cells[2].Value.ToString();
                                        if (dataGridView1.Rows[i].Cells[3].Value != null)
                                            priceText = dataGridView1.Rows[i].Cells[3].Value.ToString();
                                        if (dataGridView1.Rows[i].Cells[4].Value != null)
                                            vatText = dataGridView1.Rows[i].Cells[4].Value.ToString();
                                        if (dataGridView1.Rows[i].Cells[5].Value != null)
                                            measureText = dataGridView1.Rows[i].Cells[5].Value.ToString();
                                        if (dataGridView1.Rows[i].Cells[6].Value != null)
                                            groupText = dataGridView1.Rows[i].Cells[6].Value.ToString();

                                        // Price conversion is the same as in printer mode.
                                        string FormatedPrice = Module.Instance.FormatPriceGridToEcr(priceText, numberFormat);

                                        // Example six-field record: name ITEM, barcode 123, VAT 3,
                                        // measure 0, group 0 gives "123;ITEM;<price>;3;0;0".
                                        Module.Instance.CustomList.Add(barcodeText + ";" +
                                                                    itemText + ";" +
                                                                    FormatedPrice + ";" +
                                                                    vatText + ";" +
                                                                    measureText + ";" +
                                                                    groupText);
                                    }
                                }
                            }

                        }

                        // CustomList is the hand-over to CommunicationObject: the send command
                        // itself carries no article data here.
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            // The label and button9 change only when the send was accepted. The
                            // write replies are counted in ResponseRecived and reported in
                            // ResponseCustomListRecieved.
                            if (Module.Instance.CommunicationObject.SendReadNewSP(new byte[] { 10 }, CommandType.Items_Write_Selected) != Status.ECRBusy)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                                label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sUpis;
                                button9.Visible = true;
                            }
                        }
                        else
                        {
                            // This box also appears when rows exist but all of them are filtered
                            // out, for example rows whose only key is 99999999999.
                            MessageBox.Show(ECR.Properties.Resources.sNisteOdabraliNijedan, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception while building records or sending ends up here; CustomList
                        // may then hold a partial list.
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaConfigRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void WriteSelected()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        // WriteSelected builds records exactly as WriteAll does, but over
                        // SelectedRows.
                        articleCounter = 0;
                        Module.Instance.CustomList.Clear();
                        // If the grid's new row is selected, it produces no record: its code, name
                        // and barcode are null, so it fails the key tests in both modes.
                        for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
                        {
                            // The send rules and field order in both branches match WriteAll, so
                            // the read handlers can parse the records back in the same layout.
                            if (Module.Instance.GPMode == GPMode.PrinterMode)//restoran
                            {
                                string interCode = dataGridView1.SelectedRows[i].Cells[0].Value == null || dataGridView1.SelectedRows[i].Cells[0].Value.ToString() == "-1" ? "" : dataGridView1.SelectedRows[i].Cells[0].Value.ToString();

                                string barcode = dataGridView1.SelectedRows[i].Cells[2].Value == null || dataGridView1.SelectedRows[i].Cells[2].Value.ToString() == "-1" ? "" : dataGridView1.SelectedRows[i].Cells[2].Value.ToString();

                                bool send = false;
                                if (barcode == "")
                                {
                                    if (interCode != "")
                                        send = true;
                                }
                                else if (barcode != "99999999999")
                                    send = true;
                                if (send)
                                {
                                    string itemText = "";
                                    string barcodeText = "";
                                    string priceText = "";
                                    string vatText = "";
                                    string measureText = "";
                                    string groupText = "";
                                    string internCodeText = "";

                                    if (dataGridView1.SelectedRows[i].Cells[1].Value != null)
                                        itemText = dataGridView1.SelectedRows[i].Cells[1].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[2].Value != null)
                                        barcodeText = dataGridView1.SelectedRows[i].Cells[2].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[3].Value != null)
                                        priceText = dataGridView1.SelectedRows[i].Cells[3].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[4].Value != null)
                                        vatText = dataGridView1.SelectedRows[i].Cells[4].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[5].Value != null)
                                        measureText = dataGridView1.SelectedRows[i].Cells[5].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[6].Value != null)
                                        groupText = dataGridView1.SelectedRows[i].Cells[6].Value.ToString();

                                    // The price goes through the same conversion as in WriteAll.
                                    string FormatedPrice = Module.Instance.FormatPriceGridToEcr(priceText, numberFormat);

                                   
                                        if (dataGridView1.SelectedRows[i].Cells[0].Value != null)
                                            internCodeText = dataGridView1.SelectedRows[i].Cells[0].Value.ToString();

                                        Module.Instance.CustomList.Add(barcodeText + ";" +
                                                                    itemText + ";" +
                                                                    FormatedPrice + ";" +
                                                                    vatText + ";" +
                                                                    measureText + ";" +
                                                                    groupText + ";" +
                                                                    internCodeText);
                                }
                            }
                            else// obictable artikle
                            {
                            // Outside printer mode, a selected row needs a non-empty name other
                            // than 99999999999.
                            if (dataGridView1.SelectedRows[i].Cells[1].Value != null && dataGridView1.SelectedRows[i].Cells[1].Value.ToString() != ""
                                && dataGridView1.SelectedRows[i].Cells[1].Value.ToString() != "99999999999")
                            {

                                // As in WriteAll, the barcode is checked only against 99999999999
                                // and may be empty.
                                string barcode = dataGridView1.SelectedRows[i].Cells[2].Value == null || dataGridView1.SelectedRows[i].Cells[2].Value.ToString() == "-1" ? "" : dataGridView1.SelectedRows[i].Cells[2].Value.ToString();

                                bool send = false;
                                if (barcode != "99999999999")
                                    send = true;

                                if (send)
                                {
                                    string itemText = "";
                                    string barcodeText = "";
                                    string priceText = "";
                                    string vatText = "";
                                    string measureText = "";
                                    string groupText = "";
                                    string internCodeText = "";

                                    if (dataGridView1.SelectedRows[i].Cells[0].Value != null)
                                        internCodeText = dataGridView1.SelectedRows[i].Cells[0].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[1].Value != null)
                                        itemText = dataGridView1.SelectedRows[i].Cells[1].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[2].Value != null)
                                        barcodeText = dataGridView1.SelectedRows[i].Cells[2].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[3].Value != null)
                                        priceText = dataGridView1.SelectedRows[i].Cells[3].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[4].Value != null)
                                        vatText = dataGridView1.SelectedRows[i].Cells[4].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[5].Value != null)
                                        measureText = dataGridView1.SelectedRows[i].Cells[5].Value.ToString();
                                    if (dataGridView1.SelectedRows[i].Cells[6].Value != null)
                                        groupText = dataGridView1.SelectedRows[i].Cells[6].Value.ToString();
                                    

                                    string FormatedPrice = Module.Instance.FormatPriceGridToEcr(priceText, numberFormat);

                                    Module.Instance.CustomList.Add(barcodeText + ";" +
                                                                itemText + ";" +
                                                                FormatedPrice + ";" +
                                                                vatText + ";" +
                                                                measureText + ";" +
                                                                groupText);
                                }
                            }
                            }
                        }

                        // The record list is sent only when it has at least one entry; otherwise
                        // sNisteOdabraliNijedan tells the user that nothing suitable was selected.
                        if (Module.Instance.CustomList.Count > 0)
                        {
                            // The command is the same as WriteAll's, so ResponseRecived and
                            // ResponseCustomListRecieved treat both the same way.
                            if (Module.Instance.CommunicationObject.SendReadNewSP(new byte[] { 10 }, CommandType.Items_Write_Selected) != Status.ECRBusy)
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
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaConfigRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        protected override void DeleteAllNo()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                // DeleteAllNo serves the DP500, DP50D, MP55LD, MP55 and DP50 models only; a GP100
                // gets sInterfejsNijePodrzan here. It sends a list of article numbers with
                // Items_Delete_Selected through SendReadSP rather than SendReadNewSP.
                if (Module.Instance.ECRModel == ECRModel.DP500 || Module.Instance.ECRModel == ECRModel.DP50D || Module.Instance.ECRModel == ECRModel.MP55LD || Module.Instance.ECRModel == ECRModel.MP55 || Module.Instance.ECRModel == ECRModel.DP50)
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        
                        // It does not touch articleCounter or the grid; only CustomList and the
                        // label change.
                        Module.Instance.CustomList.Clear();
                        // Module.Instance.PluSize chooses how many numbers go into the list. Any
                        // value other than 0, 1 or 2 leaves the list empty, and nothing is sent.
                        if (Module.Instance.PluSize == 0)
                        {
                            // PluSize 0 gives the strings "1" to "2100", 2100 entries.
                            for (int i = 1; i < 2101; i++)
                            {
                                Module.Instance.CustomList.Add(i.ToString());
                            }
                        }
                        else if (Module.Instance.PluSize == 1)
                        {
                            // PluSize 1 gives "1" to "5000", 5000 entries.
                            for (int i = 1; i < 5001; i++)
                            {
                                Module.Instance.CustomList.Add(i.ToString());
                            }
                        }
                        else if(Module.Instance.PluSize == 2)
                        {
                            // PluSize 2 gives "1" to "9999", 9999 entries, because the bound 10000
                            // is excluded.
                            for (int i = 1; i < 10000; i++)
                            {
                                Module.Instance.CustomList.Add(i.ToString());
                            }
                        }

                        if (Module.Instance.CustomList.Count > 0)
                        {
                            // Thread.Sleep blocks the UI thread for 500 ms before sending, so the
                            // window does not repaint during that time.
                            System.Threading.Thread.Sleep(500);
                            // The label and button9 change only when the send was accepted, as in
                            // the GP100 methods.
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
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaConfigRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }



        protected override void DeleteAll()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                // DeleteAll sends GP100.CommandBytes.DELETE_ALL_PLU as Items_Delete.
                // ResponseRecived handles the OK and FiscalDay replies, and
                // ResponseCustomListRecieved handles the ERROR and FiscalDay strings.
                if (Module.Instance.ECRModel == ECRModel.GP100 )
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        //Brisanje

                        label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrisanje;

                        // The command bytes come from the GP100 library as they are.
                        if (Module.Instance.CommunicationObject.SendReadNewSP(GP100.CommandBytes.DELETE_ALL_PLU, CommandType.Items_Delete) != Status.ECRBusy)
                        {
                            articleCounter = 0;
                            // The grid is emptied as soon as the send is accepted, before any
                            // reply arrives.
                            dataGridView1.Rows.Clear();
                            Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                            button9.Visible = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaConfigRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        protected override void DeleteSeleted()
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                if (Module.Instance.ECRModel == ECRModel.GP100)
                {
                    this.Cursor = Cursors.WaitCursor;
                    try
                    {
                        // DeleteSeleted deletes the selected articles by barcode. Grid rows are
                        // removed only when the matching "OK;barcode" reply arrives in
                        // ResponseCustomListRecieved, so a refused delete leaves its row in place.
                        articleCounter = 0;

                        //Brisanje

                        label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sPrepareOperation;
                        // CustomList gets the barcodes to delete; the counter restarts above and
                        // ResponseRecived adds one per Items_Delete_Selected reply.
                        Module.Instance.CustomList.Clear();
                        for (int i = 0; i < dataGridView1.SelectedRows.Count; i++)
                        {
                            // Null, empty and 99999999999 barcodes are skipped. A printer-mode row
                            // known only by its internal code therefore cannot be deleted this
                            // way.
                            if (dataGridView1.SelectedRows[i].Cells[2].Value != null && dataGridView1.SelectedRows[i].Cells[2].Value.ToString() != ""
                                && dataGridView1.SelectedRows[i].Cells[2].Value.ToString() != "99999999999")
                            {
                                Module.Instance.CustomList.Add(dataGridView1.SelectedRows[i].Cells[2].Value.ToString());
                            }
                        }

                        // With no usable barcode among the selected rows, nothing is sent and
                        // sNisteOdabraliNijedan is shown.
                        if (Module.Instance.CustomList.Count > 0)
                        {

                            label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrisanje;
                            // The label already shows the deleting text before the send, and it
                            // stays there if the device is busy.
                            if (Module.Instance.CommunicationObject.SendReadNewSP(new byte[] { 10 }, CommandType.Items_Delete_Selected) != Status.ECRBusy)
                            {
                                Module.Instance.LastLabelText = ECR.Properties.Resources.sArtikli;
                                button9.Visible = true;
                            }
                        }
                        else
                        {
                            // This box also covers a selection made of cells rather than whole
                            // rows, since SelectedRows is then empty.
                            MessageBox.Show(ECR.Properties.Resources.sNisteOdabraliNijedan, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                    catch (Exception ex)
                    {
                        this.Cursor = Cursors.Default;
                        MessageBox.Show(ECR.Properties.Resources.sGreskaConfigRead + ex.Message, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    this.Cursor = Cursors.Default;
                }
                else
                {
                    MessageBox.Show(ECR.Properties.Resources.sInterfejsNijePodrzan, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                }
            }
            else
                MessageBox.Show(ECR.Properties.Resources.sSerijskiPortZatvoren, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }


        // For new communication

          protected override void CommunicationObject_ResponseRecived(object sender, RREventArgs e)
        {
            // Each call carries one reply. Every UI change goes through Invoke, which throws
            // InvalidOperationException when the panel has no window handle; the catches swallow
            // it, so a reply arriving then changes nothing on screen.
            if (e.CommandType == CommandType.Items_Read)
            {
                try
                {
                    // For Items_Read this only writes the final count with sCitanjeUspesno; the
                    // rows themselves come from the list handlers.
                    this.Invoke((MethodInvoker)(() =>
                {
                    label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + articleCounter.ToString() + ". " + ECR.Properties.Resources.sCitanjeUspesno;
                }));
                    this.Invoke((MethodInvoker)(() =>
                    {
                        button9.Visible = false;
                    }));
                }
                catch (InvalidOperationException ex) { }
            }
            else if (e.CommandType == CommandType.Items_Read_Selected)
            {
                // One Items_Read_Selected reply counts as one article read.
                try
                {
                    // The counter is incremented outside Invoke, on whichever thread raised the
                    // event. The label shows the value at the moment the delegate runs.
                    articleCounter++;
                    this.Invoke((MethodInvoker)(() =>
                        {
                            label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + articleCounter.ToString();
                        }));
                }
                catch (InvalidOperationException ex) { }
            }
            else if (e.CommandType == CommandType.Items_Write_Selected || e.CommandType == CommandType.Items_Write)
            {
                // Items_Write and Items_Write_Selected replies share one counter, shown with
                // sBrojUpisanih.
                try
                {
                    articleCounter++;
                    this.Invoke((MethodInvoker)(() =>
                    {
                        label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + articleCounter.ToString();
                    }));
                }
                catch (InvalidOperationException ex) { }
            }
            else if (e.CommandType == CommandType.Items_Delete_Selected)
            {
                // Each Items_Delete_Selected reply counts one deleted article. The grid row itself
                // is removed in ResponseCustomListRecieved.
                try
                {
                    articleCounter++;
                    this.Invoke((MethodInvoker)(() =>
                    {
                        label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojIzbrisanih + " " + articleCounter.ToString();
                    }));

                }
                catch (InvalidOperationException ex) { }
            }
            else if (e.CommandType == CommandType.Items_Delete)
            {
                // Items_Delete is the delete-all command sent by DeleteAll.
                try
                {

                    // Only "OK" and "FiscalDay" change the label and show a box. Any other reply
                    // string only hides button9 below.
                    if (e.RecievedString == "OK")
                    {
                        this.Invoke((MethodInvoker)(() =>
                        {
                            label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrisanjeUspesano;
                            MessageBox.Show(ECR.Properties.Resources.sBrisanjeArtikala, ECR.Properties.Resources.sInfo, MessageBoxButtons.OK, MessageBoxIcon.Information);
                        }));


                    }
                    else if (e.RecievedString == "FiscalDay")
                    {
                        // FiscalDay means the device refused the delete. The grid was already
                        // cleared by DeleteAll when the command was sent.
                        this.Invoke((MethodInvoker)(() =>
                        {
                            label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrisanjeNeUspesano;
                            MessageBox.Show(ECR.Properties.Resources.sGreskaFiskalniDan, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }));
                    }
                    // button9 is hidden whichever reply arrived, ending the operation on screen.
                    this.Invoke((MethodInvoker)(() =>
                    {
                        button9.Visible = false;
                    }));
                }
                catch (InvalidOperationException ex) { }
            }
        }

          protected override void CommunicationObject_ResponseCommandExecuted(object sender, CommExeEventArgs e)
        {
            // This does the same end-of-read label update as the Items_Read branch of
            // ResponseRecived. The count shown is whatever ResponseCustomListRecieved has reached
            // by then. Other command types are ignored here.
            if (e.CommandType == CommandType.Items_Read)
            {
                try
                {
                    this.Invoke((MethodInvoker)(() =>
                    {
                        label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + articleCounter.ToString() + ". " + ECR.Properties.Resources.sCitanjeUspesno;
                    }));
                    this.Invoke((MethodInvoker)(() =>
                    {
                        button9.Visible = false;
                    }));
                }
                catch (InvalidOperationException ex) { }
            }
        }

          /// <summary>
          /// Handles Items_Read replies that arrive as byte arrays, one array per record. The whole
          /// batch runs in one Invoke on the UI thread, and records are added to the grid in the
          /// order received. Unlike ResponseCustomListRecieved, it does not count articles or fill
          /// the caches.
          /// </summary>
          protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
          {
              if (e.CommandType == CommandType.Items_Read)
              {
                  try
                  {
                      // button9 is hidden first, whatever the status; rows are added only when
                      // CommandStatus is Success.
                      this.Invoke((MethodInvoker)(() =>
                      {
                          button9.Visible = false;
                      
                          if (e.CommandStatus == Status.Success)
                          {
                              foreach (byte[] recievedBytes in e.RecievedBytes)
                              {
                                  // Each record is decoded as ASCII and split on ';'. The fields
                                  // used are 1 internal code, 2 name, 3 barcode, 5 price, 6 VAT, 7
                                  // measure and 8 group; fields 0 and 4 are not read.
                                  string[] sArr = System.Text.Encoding.ASCII.GetString(recievedBytes).Split(new char[] { ';' });
                                  // A record needs at least nine fields because index 8 is read.
                                  if (sArr.Length > 8)
                                  {
                                      // A record with an empty name is skipped without any
                                      // message.
                                      if (sArr[2] != "")
                                      {
                                          // Empty fields get defaults: barcode "0", price "0.00",
                                          // VAT "0". The price goes into the grid as received,
                                          // without FormatPrice.
                                          string barcode= "0";
                                          string price ="0.00";
                                          string vat="0";

                                          if(sArr[3]!="")
                                              barcode= sArr[3];
                                          if(sArr[5]!="")
                                              price=sArr[5];
                                          if(sArr[6]!="")
                                              vat=sArr[6];

                                          string itemName = sArr[2];
                                          // The name is converted by HARCodeTable.EncodeToType for
                                          // the two Serbian encodings. Any other EncodingType
                                          // keeps the decoded text.
                                          if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                                              itemName = HARCodeTable.EncodeToType(sArr[2], CodeType.SerbianCyrillic);

                                          else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                                              itemName = HARCodeTable.EncodeToType(sArr[2], CodeType.SerbianLatin);

                                          // The object array follows the column order, so field 1
                                          // lands in the internal code column and field 8 in the
                                          // group column.
                                          dataGridView1.Rows.Add(new object[] { sArr[1], itemName, barcode, price, vat, sArr[7], sArr[8] });
                                      }
                                  }
                                  else
                                  {
                                      // The first record with fewer than nine fields is written to
                                      // the log file with its full text, reported in a box, and
                                      // ends the loop. Rows added before it stay.
                                      EventLogger.WriteInfoToFile("String koji je napravio gresku na: " + e.CommandType.ToString() + "  str-> " + System.Text.Encoding.ASCII.GetString(recievedBytes), true);
                                      MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                      break;
                                  }
                              }
                              // The success text is appended to whatever label1 holds once the
                              // loop is done, whether the loop ran to the end or stopped at a bad
                              // record.
                              label1.Text = label1.Text + ". " + ECR.Properties.Resources.sCitanjeUspesno;
                              button9.Visible = false;

                              

                          }
                      }));
                  }
                  catch (InvalidOperationException ex) { }
              }
          }

          /// <summary>
          /// Handles lists of reply strings. Items_Read adds rows and fills the caches,
          /// Items_Read_Selected updates matching rows, Items_Delete_Selected removes rows, and the
          /// write and Items_Delete branches only report progress. Read records use the field order
          /// barcode;name;price;VAT;measure;group, plus the internal code in printer mode, which is
          /// the order the write methods send.
          /// </summary>
          protected override void CommunicationObject_ResponseCustomListRecieved(object sender, RRListEventArgs e)
          {

              // After Reading From ECR
              if (e.CommandType == CommandType.Items_Read)
              {
                  try
                  {
                      this.Invoke((MethodInvoker)(() =>
                      {
                          // Items_Read records are processed only when CommandStatus is Success;
                          // otherwise the grid and caches stay as ReadAll left them.
                          if (e.CommandStatus == Status.Success)
                          {
                              foreach (string str in e.RecievedStrings)
                              {
                                  string[] sArr = str.Split(new char[] { ';' });

                                  // A valid read record has 6 fields, and 7 in printer mode, where
                                  // field 6 is the internal code. The first record of any other
                                  // length is logged, reported and stops the loop.
                                  if ((sArr.Length == 6 && Module.Instance.GPMode != GPMode.PrinterMode) || (sArr.Length == 7 && Module.Instance.GPMode == GPMode.PrinterMode))//restoran
				  			      {

                                      // The counter and label are updated for each valid record
                                      // inside the same Invoke.
                                      articleCounter++;
                                      label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + articleCounter.ToString();

                                      // FormatPrice converts the device's price text with
                                      // numberFormat for the grid. The same FormatedPrice is used
                                      // for the row and for both cache entries.
                                      string FormatedPrice = Module.Instance.FormatPrice(sArr[2], numberFormat,false);

                                      if (Module.Instance.GPMode == GPMode.PrinterMode)//restoran
                                      {
                                          // "-1" in the code or barcode field becomes empty text
                                          // in the grid.
                                          string interCode = sArr[6] == "-1" ? "" : sArr[6];
                                          string barcode = sArr[0] == "-1" ? "" : sArr[0];

                                          // The converted barcode goes into the grid and into the
                                          // internal-code cache entry, but the barcode cache below
                                          // is keyed by the raw field sArr[0].
                                          barcode = EANChecker.BarcodeConversion(barcode);

                                          // The array follows the column order: internal code,
                                          // name, barcode, price, VAT, measure, group.
                                          dataGridView1.Rows.Add(new object[] {interCode,
                                                                            sArr[1],
                                                                            barcode,
                                                                            FormatedPrice,
                                                                            sArr[3],
                                                                            sArr[4],
                                                                            sArr[5]
                                                                        }
                                                                    );

                                          // A code already in the cache keeps its earlier article,
                                          // and only the Description is replaced. Example: two
                                          // records with code 7, names A then B, leave one entry
                                          // with Description B and the first record's price.
                                          if (interCode != "")
                                          {
                                              if (Module.Instance.CurrentArticleInternList.ContainsKey(interCode))
                                              {
                                                  EleCasRegCom.GP100.Article tempArt = null;
                                                  Module.Instance.CurrentArticleInternList.TryGetValue(interCode, out tempArt);
                                                  if (tempArt != null)
                                                      tempArt.Description = sArr[1];
                                              }
                                              else
                                                  Module.Instance.CurrentArticleInternList.Add(interCode, new EleCasRegCom.GP100.Article(sArr[1],
                                                                                                                                                    barcode,
                                                                                                                                                    FormatedPrice,
                                                                                                                                                    sArr[3],
                                                                                                                                                    sArr[4],
                                                                                                                                                    sArr[5],
                                                                                                                                                    interCode));

                                          }

                                          // The barcode cache follows the same rule. ReadAll
                                          // emptied both caches, so duplicates can only come from
                                          // within this read.
                                          if (barcode != "")
                                          {
                                              if (Module.Instance.CurrentArticleList.ContainsKey(sArr[0]))
                                              {
                                                  EleCasRegCom.GP100.Article tempArt = null;
                                                  Module.Instance.CurrentArticleList.TryGetValue(sArr[0], out tempArt);
                                                  if (tempArt != null)
                                                      tempArt.Description = sArr[1];
                                              }
                                              else
                                                  Module.Instance.CurrentArticleList.Add(sArr[0], new EleCasRegCom.GP100.Article(sArr[1],
                                                                                                                                    sArr[0],
                                                                                                                                    FormatedPrice,
                                                                                                                                    sArr[3],
                                                                                                                                    sArr[4],
                                                                                                                                    sArr[5],
                                                                                                                                    interCode));

                                          }
                                      }
                                      else//obicni
                                      {
                                          // Outside printer mode column 0 gets "" and the raw
                                          // barcode field goes into column 2, with no "-1" mapping
                                          // or conversion.
                                          dataGridView1.Rows.Add(new object[] { "",
                                                  sArr[1],
                                                  sArr[0],
                                                  FormatedPrice,
                                                  sArr[3],
                                                  sArr[4],
                                                  sArr[5] });
                                          // Outside printer mode every record is cached by barcode,
                                          // even an empty one.
                                          if (Module.Instance.CurrentArticleList.ContainsKey(sArr[0]))
                                          {
                                              EleCasRegCom.GP100.Article tempArt = null;
                                              Module.Instance.CurrentArticleList.TryGetValue(sArr[0], out tempArt);
                                              if (tempArt != null)
                                                  tempArt.Description = sArr[1];
                                          }
                                          else
                                              Module.Instance.CurrentArticleList.Add(sArr[0], new EleCasRegCom.GP100.Article(sArr[1], sArr[0], FormatedPrice, sArr[3], sArr[4], sArr[5]));
                                      }
                              }
                                  else
                                  {
                                      // The first record of the wrong length is logged with its
                                      // text, reported, and ends the loop. Rows added before it
                                      // stay, and so do their cache entries.
                                      EventLogger.WriteInfoToFile("String koji je napravio gresku na: " + e.CommandType.ToString() + "  str-> " + str, true);
                                      MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                      break;

                                  }
                              }

                          }
                      }));
                  }
                  catch (InvalidOperationException ex) { }
              }
              else if (e.CommandType == CommandType.Items_Read_Selected)
              {
                  // Each record updates the first grid row with the same key. A record that
                  // matches no row is dropped without a message, since this branch never adds
                  // rows. The count shown comes from ResponseRecived.
                  this.Invoke((MethodInvoker)(() =>
                      {
                          foreach (string str in e.RecievedStrings)
                          {
                              // The same field order as Items_Read.
                              string[] sArr = str.Split(new char[] { ';' });

                              // Printer mode matches on field 6, the internal code, so it needs 7 fields.
                              if ((sArr.Length == 6 && Module.Instance.GPMode != GPMode.PrinterMode) || sArr.Length == 7)
                              {

                                  // articleCounter is not changed here, only displayed.
                                  label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + articleCounter.ToString();

                                  string FormatedPrice = Module.Instance.FormatPrice(sArr[2], numberFormat,false);

                                  // Only real rows are scanned. interCode and barcode depend only
                                  // on the record, yet they are recomputed for every row.
                                  for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                                  {
                                      if (Module.Instance.GPMode == GPMode.PrinterMode)//restoran
                                      {
                                          string interCode = sArr[6] == "-1" ? "" : sArr[6];
                                          string barcode = sArr[0] == "-1" ? "" : sArr[0];

                                          // The conversion affects the grid value and the
                                          // internal-code cache entry. The match below on column 2
                                          // still uses the raw field.
                                          barcode = EANChecker.BarcodeConversion(barcode);

                                          bool found = false;
                                          // In printer mode a record without a barcode is matched on
                                          // the internal code; otherwise it is matched on the raw
                                          // barcode field. A grid row whose key cell is empty
                                          // (null) is no match.
                                          if (barcode == "")
                                          {
                                              if (dataGridView1.Rows[i].Cells[0].Value != null && dataGridView1.Rows[i].Cells[0].Value.ToString() == interCode)
                                                  found = true;
                                          }
                                          else if (dataGridView1.Rows[i].Cells[2].Value != null && dataGridView1.Rows[i].Cells[2].Value.ToString() == sArr[0])
                                              found = true;


                                          // After a match, the loop's break means later rows with
                                          // the same key stay unchanged.
                                          if (found)
                                          {
                                              // Every cell of the row is rewritten, so local edits
                                              // in that row are replaced by the device values.
                                              dataGridView1.Rows[i].Cells[1].Value = sArr[1];
                                              dataGridView1.Rows[i].Cells[2].Value = barcode;
                                              dataGridView1.Rows[i].Cells[3].Value = FormatedPrice;
                                              dataGridView1.Rows[i].Cells[4].Value = sArr[3];
                                              dataGridView1.Rows[i].Cells[5].Value = sArr[4];
                                              dataGridView1.Rows[i].Cells[6].Value = sArr[5];
                                              dataGridView1.Rows[i].Cells[0].Value = interCode;

                                              // The cache rules are the same as for Items_Read: an
                                              // existing key keeps its article and gets the new
                                              // Description.
                                              if (interCode != "")
                                              {
                                                  if (Module.Instance.CurrentArticleInternList.ContainsKey(sArr[6]))
                                                  {
                                                      EleCasRegCom.GP100.Article tempArt = null;
                                                      Module.Instance.CurrentArticleInternList.TryGetValue(sArr[6], out tempArt);
                                                      if (tempArt != null)
                                                          tempArt.Description = sArr[1];
                                                  }
                                                  else
                                                      Module.Instance.CurrentArticleInternList.Add(sArr[6], new EleCasRegCom.GP100.Article(sArr[1],
                                                                                                                                                        barcode,
                                                                                                                                                        FormatedPrice,
                                                                                                                                                        sArr[3],
                                                                                                                                                        sArr[4],
                                                                                                                                                        sArr[5],
                                                                                                                                                        sArr[6]));

                                              }

                                              // In this branch the barcode cache entry is created
                                              // without the internal code argument.
                                              if (barcode != "")
                                              {
                                                  if (Module.Instance.CurrentArticleList.ContainsKey(sArr[0]))
                                                  {
                                                      EleCasRegCom.GP100.Article tempArt = null;
                                                      Module.Instance.CurrentArticleList.TryGetValue(sArr[0], out tempArt);
                                                      if (tempArt != null)
                                                          tempArt.Description = sArr[1];
                                                  }
                                                  else
                                                      Module.Instance.CurrentArticleList.Add(sArr[0], new EleCasRegCom.GP100.Article(sArr[1],
                                                                                                                                        sArr[0],
                                                                                                                                        FormatedPrice,
                                                                                                                                        sArr[3],
                                                                                                                                        sArr[4],
                                                                                                                                        sArr[5]));

                                              }

                                              break;
                                          }
                                      }
                                      else//obicni
                                      {
                                          // Outside printer mode the match is made on column 2 against
                                          // the barcode field.
                                          if (dataGridView1.Rows[i].Cells[2].Value != null && dataGridView1.Rows[i].Cells[2].Value.ToString() == sArr[0])
                                          {

                                              // Outside printer mode column 0 is set to "", and
                                              // the barcode field is written back as received.
                                              dataGridView1.Rows[i].Cells[0].Value = "";
                                              dataGridView1.Rows[i].Cells[1].Value = sArr[1];
                                              dataGridView1.Rows[i].Cells[2].Value = sArr[0];
                                              dataGridView1.Rows[i].Cells[3].Value = FormatedPrice;
                                              dataGridView1.Rows[i].Cells[4].Value = sArr[3];
                                              dataGridView1.Rows[i].Cells[5].Value = sArr[4];
                                              dataGridView1.Rows[i].Cells[6].Value = sArr[5];

                                              // Same cache rule: an existing barcode only gets its
                                              // Description replaced.
                                              if (Module.Instance.CurrentArticleList.ContainsKey(sArr[0]))
                                              {
                                                  EleCasRegCom.GP100.Article tempArt = null;
                                                  Module.Instance.CurrentArticleList.TryGetValue(sArr[0], out tempArt);
                                                  if (tempArt != null)
                                                      tempArt.Description = sArr[1];
                                              }
                                              else
                                                  Module.Instance.CurrentArticleList.Add(sArr[0], new EleCasRegCom.GP100.Article(sArr[1], sArr[0], FormatedPrice, sArr[3], sArr[4], sArr[5]));
                                              break;
                                          }
                                      }

                                  }

                              }
                              else
                              {
                                  // An "ERROR;barcode" reply puts the barcode into the label and
                                  // ends the loop. It needs at least two fields, since sArr[1] is
                                  // read.
                                  if (sArr[0] == "ERROR")
                                  {
                                      label1.Text = ECR.Properties.Resources.sArtikli + " -> " +
                                          ECR.Properties.Resources.sGreskaProcitaniString + " " + ECR.Properties.Resources.sBarcod + ": " + sArr[1];
                                      break;
                                  }

                                  // Any other malformed record is logged with its text, reported
                                  // in a box, and ends the loop.
                                  EventLogger.WriteInfoToFile("String koji je napravio gresku na: " + e.CommandType.ToString() + "  str-> " + str, true);
                                  MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                  break;
                              }
                          }
                          // This final label is written after the loop in every case.
                          label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojProcitanih + " " + articleCounter.ToString() + ". " + ECR.Properties.Resources.sCitanjeUspesno;

                          // button9 is hidden at the end of the batch, ending the operation on
                          // screen.
                          button9.Visible = false;
                      }));
              }
              //Za Brisanje
              else if (e.CommandType == CommandType.Items_Delete_Selected)
              {
                  // The whole delete batch runs in one Invoke on the UI thread.
                  this.Invoke((MethodInvoker)(() =>
                      {
                          foreach (string str in e.RecievedStrings)
                          {
                              string[] sArr = str.Split(new char[] { ';' });

                              // A delete confirmation is "OK;barcode"; any other reply (a
                              // refusal such as "BarcodeNotValid;barcode") is reported below.
                              // Only the first grid row with that barcode is removed. The success
                              // message is shown for every confirmed record.
                              if (sArr.Length == 2 && sArr[0] == "OK")
                              {
                                  // The count shown comes from ResponseRecived, which counts each
                                  // Items_Delete_Selected reply.
                                  label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojIzbrisanih + " " + articleCounter.ToString();

                                  // Matching compares the raw text in column 2 with sArr[1], the
                                  // barcode in the reply.
                                  for (int i = 0; i < dataGridView1.Rows.Count - 1; i++)
                                  {
                                      if (dataGridView1.Rows[i].Cells[2].Value != null && dataGridView1.Rows[i].Cells[2].Value.ToString() == sArr[1])
                                      {
                                          // After RemoveAt, the loop breaks at once, so the
                                          // indices of the remaining rows do not matter.
                                          dataGridView1.Rows.RemoveAt(i);
                                          break;
                                      }
                                  }

                                  // The label shows the count and the success text after each
                                  // confirmed record.
                                  label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojIzbrisanih + " " + articleCounter.ToString() + ". " + ECR.Properties.Resources.sBrisanjeUspesano;
                                  MessageBox.Show(ECR.Properties.Resources.sBrisanjeArtikala, ECR.Properties.Resources.sObavestenje, MessageBoxButtons.OK, MessageBoxIcon.Information);
                              }
                              else
                              {
                                  // "ERROR;barcode" shows the barcode in the label and ends the
                                  // loop. Rows already removed in this batch stay removed.
                                  if (sArr[0] == "ERROR")
                                  {
                                      label1.Text = ECR.Properties.Resources.sArtikli + " -> " +
                                          ECR.Properties.Resources.sGreskaProcitaniString + " " + ECR.Properties.Resources.sBarcod + ": " + sArr[1];
                                      break;
                                  }

                                  EventLogger.WriteInfoToFile("String koji je napravio gresku na: " + e.CommandType.ToString() + "  str-> " + str, true);
                                  MessageBox.Show(ECR.Properties.Resources.sGreskaProcitaniString, ECR.Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                  break;
                              }
                          }

                          // button9 is hidden after the batch however the loop ended.
                          button9.Visible = false;
                      }));
              }
              else if (e.CommandType == CommandType.Items_Write || e.CommandType == CommandType.Items_Write_Selected)
              {
                  // The write loop runs outside Invoke on the calling thread, and each label
                  // change is marshalled on its own. stopped records whether the loop ended on
                  // ERROR or FiscalDay.
                  bool stopped = false;
                  foreach (string str in e.RecievedStrings)
                  {
                      // Only field 0, and field 1 in the ERROR case, are inspected; the rest of
                      // each reply is not read.
                      string[] sArr = str.Split(new char[] { ';' });

                      // "ERROR;barcode" aborts the report and shows the barcode. Strings after it
                      // are not examined.
                      if (sArr[0] == "ERROR")
                      {
                          this.Invoke((MethodInvoker)(() =>
                          {
                              label1.Text = ECR.Properties.Resources.sArtikli + " -> Greška prilikom upisa! " + ECR.Properties.Resources.sBarcod + ": " + sArr[1];
                              MessageBox.Show("Operacija prekinuta - Greška prilikom upisa!", "Obaveštenje", MessageBoxButtons.OK, MessageBoxIcon.Information);
                          }));
                          stopped = true;
                          break;
                      }

                      // A FiscalDay reply also aborts, with its own label and box.
                      if (sArr[0] == "FiscalDay")
                      {
                          this.Invoke((MethodInvoker)(() =>
                          {
                              label1.Text = ECR.Properties.Resources.sArtikli + " -> Fiskalni dan je započet.";
                              MessageBox.Show("Operacija prekinuta - Fiskalni dan je započet!", "Obaveštenje", MessageBoxButtons.OK, MessageBoxIcon.Information);
                          }));
                          stopped = true;
                          break;
                      }

                      // For any other string only the count label is refreshed. Example:
                      // articleCounter 5 gives the count 5 followed by sUpisUspesan; 0 gives the
                      // count 0 with no success text.
                      this.Invoke((MethodInvoker)(() =>
                      {
                          if (articleCounter > 0)
                              label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + articleCounter.ToString() + ". " + ECR.Properties.Resources.sUpisUspesan;
                          else
                              label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + articleCounter.ToString() + ". ";
                      }));
                  }
                  // After the loop the count label is written again, unless an ERROR or FiscalDay
                  // reply stopped it: the label then keeps that text.
                  if (!stopped)
                      this.Invoke((MethodInvoker)(() =>
                      {
                          if (articleCounter > 0)
                              label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + articleCounter.ToString() + ". " + ECR.Properties.Resources.sUpisUspesan;
                          else
                              label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojUpisanih + " " + articleCounter.ToString() + ". ";
                      }));
                  // button9 is hidden in every case, including after an abort.
                  this.Invoke((MethodInvoker)(() =>
                  {
                      button9.Visible = false;
                  }));
              }
              else if (e.CommandType == CommandType.Items_Delete)
              {
                  // Items_Delete string replies follow the write pattern but have no stopped flag:
                  // after an abort the label keeps the error text.
                  foreach (string str in e.RecievedStrings)
                  {
                      string[] sArr = str.Split(new char[] { ';' });

                      // "ERROR;barcode" shows the barcode and ends the loop; it needs two fields.
                      if (sArr[0] == "ERROR")
                      {
                          this.Invoke((MethodInvoker)(() =>
                          {
                              label1.Text = ECR.Properties.Resources.sArtikli + " -> Greška prilikom brisanja! " + ECR.Properties.Resources.sBarcod + ": " + sArr[1];
                              MessageBox.Show("Operacija prekinuta - Greška prilikom brisanja!", "Obaveštenje", MessageBoxButtons.OK, MessageBoxIcon.Information);
                          }));
                          break;
                      }

                      // FiscalDay ends the loop with its own label and box.
                      if (sArr[0] == "FiscalDay")
                      {
                          this.Invoke((MethodInvoker)(() =>
                          {
                              label1.Text = ECR.Properties.Resources.sArtikli + " -> Fiskalni dan je započet.";
                              MessageBox.Show("Operacija prekinuta - Fiskalni dan je započet!", "Obaveštenje", MessageBoxButtons.OK, MessageBoxIcon.Information);
                          }));
                          break;
                      }

                      // Every other string rewrites the label with the count and
                      // sBrisanjeUspesano.
                      this.Invoke((MethodInvoker)(() =>
                      {
                          label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojIzbrisanih + " " + articleCounter.ToString() + ". " + ECR.Properties.Resources.sBrisanjeUspesano;
                      }));
                  }
                  // With no reply strings the loop never ran, so only the plain count is written.
                  if (e.RecievedStrings.Count == 0)
                  {
                      this.Invoke((MethodInvoker)(() =>
                      {
                          label1.Text = ECR.Properties.Resources.sArtikli + " -> " + ECR.Properties.Resources.sBrojIzbrisanih + " " + articleCounter.ToString() + ". ";
                      }));
                  }
                  // button9 is hidden at the end whatever the replies were.
                  this.Invoke((MethodInvoker)(() =>
                  {
                      button9.Visible = false;
                  }));
              }
          }

        /// <summary>
        /// Fills a new row when the user starts editing it: VAT from Module.Instance.DefaultVAT,
        /// and measure and group "0", the first entries of their lists. Code, name, barcode and
        /// price stay null, which is what the Escape handler and the write filters test for. Both
        /// modes set the same values.
        /// </summary>
        private void dataGridView1_DefaultValuesNeeded(object sender, DataGridViewRowEventArgs e)
        {
            if (Module.Instance.GPMode == GPMode.PrinterMode)
            {
                // DefaultVAT must be one of the VAT data values "0" to "8" for the combo cell to
                // show it.
                e.Row.Cells[4].Value = Module.Instance.DefaultVAT;
                e.Row.Cells[5].Value = "0";
                e.Row.Cells[6].Value = "0";
            }
            else
            {
                e.Row.Cells[4].Value = Module.Instance.DefaultVAT;
                e.Row.Cells[5].Value = "0";
                e.Row.Cells[6].Value = "0";
            }
        }

        /// <summary>
        /// Standard Dispose pattern: components is disposed only on an explicit dispose, then the
        /// base class releases the rest.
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
        /// Creates the grid, its seven columns and the two dialogs, and wires button7 to import,
        /// button8 to export and the grid events to the handlers above. It sets CellSelect and
        /// hides the InterCode column; the constructor later switches to RowHeaderSelect and shows
        /// InterCode in printer mode, so those two settings only hold until the constructor
        /// finishes.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle3 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle4 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle5 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle6 = new System.Windows.Forms.DataGridViewCellStyle();
            System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle7 = new System.Windows.Forms.DataGridViewCellStyle();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.InterCode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Item = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Barcode = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Price = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.VAT = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Stand = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.Group = new System.Windows.Forms.DataGridViewComboBoxColumn();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // button7
            this.button7.Click += new System.EventHandler(this.button7_Click);
            // button8
            this.button8.Click += new System.EventHandler(this.button8_Click);
            // tool tips
            this.toolTip1.SetToolTip(this.button9, "Prekini operaciju");
            this.toolTip1.SetToolTip(this.button2, "Poravnjaj desno");
            this.toolTip1.SetToolTip(this.button3, "Poravnja po sredini");
            this.toolTip1.SetToolTip(this.button4, "Poravnjaj levo");
            // dataGridView1
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.Azure;
            this.dataGridView1.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.BackgroundColor = System.Drawing.Color.White;
            this.dataGridView1.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.InterCode,
            this.Item,
            this.Barcode,
            this.Price,
            this.VAT,
            this.Stand,
            this.Group});
            this.dataGridView1.GridColor = System.Drawing.SystemColors.AppWorkspace;
            this.dataGridView1.Location = new System.Drawing.Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.None;
            this.dataGridView1.RowHeadersWidth = 25;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.Size = new System.Drawing.Size(730, 300);
            this.dataGridView1.TabIndex = 1;
            this.dataGridView1.CellValidated += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellValidated);
            this.dataGridView1.CellValidating += new System.Windows.Forms.DataGridViewCellValidatingEventHandler(this.dataGridView1_CellValidating);
            this.dataGridView1.DefaultValuesNeeded += new System.Windows.Forms.DataGridViewRowEventHandler(this.dataGridView1_DefaultValuesNeeded);
            this.dataGridView1.RowsAdded += new System.Windows.Forms.DataGridViewRowsAddedEventHandler(this.dataGridView1_RowsAdded);
            this.dataGridView1.RowValidating += new System.Windows.Forms.DataGridViewCellCancelEventHandler(this.dataGridView1_RowValidating);
            this.dataGridView1.KeyDown += new System.Windows.Forms.KeyEventHandler(this.dataGridView1_KeyDown);
            // InterCode
            this.InterCode.HeaderText = "Interni kod";
            this.InterCode.Name = "InterCode";
            this.InterCode.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.InterCode.Visible = false;
            this.InterCode.Width = 47;
            // Item
            dataGridViewCellStyle2.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
            this.Item.DefaultCellStyle = dataGridViewCellStyle2;
            this.Item.HeaderText = "Item";
            this.Item.Name = "Item";
            this.Item.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Item.Width = 190;
            // Barcode
            dataGridViewCellStyle3.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Barcode.DefaultCellStyle = dataGridViewCellStyle3;
            this.Barcode.HeaderText = "Barcode";
            this.Barcode.Name = "Barcode";
            this.Barcode.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Barcode.Width = 150;
            // Price
            dataGridViewCellStyle4.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            dataGridViewCellStyle4.NullValue = null;
            this.Price.DefaultCellStyle = dataGridViewCellStyle4;
            this.Price.HeaderText = "Price";
            this.Price.Name = "Price";
            this.Price.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            this.Price.Width = 90;
            // VAT
            dataGridViewCellStyle5.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.VAT.DefaultCellStyle = dataGridViewCellStyle5;
            this.VAT.HeaderText = "VAT";
            this.VAT.Name = "VAT";
            this.VAT.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.VAT.Width = 70;
            // Stand
            dataGridViewCellStyle6.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Stand.DefaultCellStyle = dataGridViewCellStyle6;
            this.Stand.HeaderText = "Stand";
            this.Stand.Name = "Stand";
            this.Stand.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Stand.Width = 50;
            // Group
            dataGridViewCellStyle7.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleRight;
            this.Group.DefaultCellStyle = dataGridViewCellStyle7;
            this.Group.HeaderText = "Group";
            this.Group.Name = "Group";
            this.Group.Resizable = System.Windows.Forms.DataGridViewTriState.True;
            this.Group.Width = 80;
            // openFileDialog1
            this.openFileDialog1.FileName = "openFileDialog1";
            // ContainerItemsGP100
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Name = "ContainerItemsGP100";
            this.Controls.SetChildIndex(this.splitButton3, 0);
            this.Controls.SetChildIndex(this.splitButton2, 0);
            this.Controls.SetChildIndex(this.button1, 0);
            this.Controls.SetChildIndex(this.splitButton1, 0);
            this.Controls.SetChildIndex(this.button2, 0);
            this.Controls.SetChildIndex(this.button3, 0);
            this.Controls.SetChildIndex(this.button4, 0);
            this.Controls.SetChildIndex(this.dataGridView1, 0);
            this.Controls.SetChildIndex(this.button9, 0);
            this.Controls.SetChildIndex(this.button7, 0);
            this.Controls.SetChildIndex(this.button8, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);

        }

    }
}
