/*
 * Moves article, operator, cliché, receipt-format and journal data between WinForms DataGridView
 * controls and CSV, XML or plain-text files, as static methods that return a bool. The imports
 * clear the grid first and check each record. Several of them also add or rename entries in the
 * shared CurrentArticleList and CurrentArticleInternList dictionaries on Module.Instance, and
 * append rejected records to its ImportErrors list. Module.Instance also supplies the code page
 * choice, GPMode and the StatusErrorsVisible switch that decides whether most bad fields reject a
 * record. ExportToXMLGP100 and ImportFromXMLGP100 share attribute names and grid column order, and
 * ExportToCSV writes the header and ';' layout that ImportFromCSV reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Data;
using System.Xml;
using System.Linq;
using EleCasRegCom.GP100;

namespace EleCasRegCom
{
    /// <summary>
    /// Class DataExportImport.....
    /// </summary>
    public class DataExportImport
    {



        /// <summary>
        /// Eksportuje sve redove DataGridView-a, sa nazivima kolona u zaglavlju, u csv fajl sa separatorom ';'.
        /// </summary>
        /// <param name="dgw">datagrid koji se izvozi u CSV</param>
        /// <param name="filePath">Putanja do .csv fajla koja se kreira.</param>
        public static bool ExportToCSVFullGrid(ref DataGridView dgw, string filePath)
        {
            // Writes a header line of column Name values (not header texts), then one line per
            // grid row, with fields joined by ';' and no quoting. Any ';' inside a name or value
            // is deleted so that the field count stays fixed: a cell holding a;b is written as ab.
            // Null and DBNull cells become empty fields, so a row with cells 5, null and x is
            // written as 5;;x. Unlike ExportToCSV, every row is written, the last one included.
            try
            {
                // The code page follows Module.Instance.EncodingType: 1251 (Windows Cyrillic) for
                // SerbianCyrillic, 1250 (Windows Central European) for SerbianLatin, and otherwise
                // the StreamWriter default, UTF-8 without a byte order mark. ImportFromCSV picks
                // its reader's code page by the same rule, so a file written under one setting
                // should be read under the same setting. The false argument overwrites an existing
                // file instead of appending to it.
                StreamWriter sw;
                if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                    sw = new StreamWriter(filePath, false, Encoding.GetEncoding(1251));
                else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                    sw = new StreamWriter(filePath, false, Encoding.GetEncoding(1250));
                else
                    sw = new StreamWriter(filePath);
                // The count is taken once and used for the header and for every data row, so each
                // line has iColCount - 1 separators; with 4 columns, each line holds 3 ';'. A grid
                // with no columns gives only empty lines.
                int iColCount = dgw.Columns.Count;

                // Prvo citamo redom svaki znak iz tabele - 
                for (int i = 0; i < iColCount; i++)
                {
                    sw.Write(dgw.Columns[i].Name.Replace(";",string.Empty));
                    // The separator goes only between fields, never after the last one.
                    if (i < iColCount - 1)
                    {
                        sw.Write(';');
                    }
                }
                // Ends the line with the writer's NewLine, which defaults to Environment.NewLine,
                // CRLF on Windows.
                sw.Write(sw.NewLine);
                for (int i = 0; i < dgw.Rows.Count; i++)
                {
                    for (int j = 0; j < iColCount; j++)
                    {
                        // A cell that was never set holds null, while a cell bound to a DataTable
                        // column can hold DBNull.Value. Both kinds are written as an empty field.
                        if (dgw.Rows[i].Cells[j].Value != null && !Convert.IsDBNull(dgw.Rows[i].Cells[j].Value))
                        {
                            sw.Write(dgw.Rows[i].Cells[j].Value.ToString().Replace(";", string.Empty));
                        }
                        if (j < iColCount - 1)
                        {
                            sw.Write(';');
                        }
                    }
                    sw.Write(sw.NewLine);
                }
                // Close flushes the buffered text, so the file is complete only after this call.
                sw.Close();
                return true;
            }
            catch (Exception e)
            {
                // Any exception, such as an invalid path, a locked file or a code page the runtime
                // cannot supply, is logged and reported as false. Text already written may remain
                // in a partial file.
                EventLogger.WriteInfoToFile("Doslo je do greske prilikom kreiranja csv fajla. " + e.Message, true);
                return false;
            }
        }

        /// <summary>
        /// Eksportuje DataGridView, sa nazivima kolona u zaglavlju i bez poslednjeg reda, u csv fajl sa separatorom ';'.
        /// </summary>
        /// <param name="dgw">datagrid koji se izvozi u CSV</param>
        /// <param name="filePath">Putanja do .csv fajla koja se kreira.</param>
        public static bool ExportToCSV(ref DataGridView dgw, string filePath)
        {
            // Produces the same layout as ExportToCSVFullGrid: a header of column names,
            // ';'-joined fields, ';' stripped from values, and null or DBNull written as empty.
            // The difference is that the grid's last row is left out. When the grid lets users add
            // rows, that row is the blank new-row placeholder: a grid showing 3 entries plus the
            // placeholder has Rows.Count 4 and yields 3 data lines.
            try
            {
                StreamWriter sw;
                if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                    sw = new StreamWriter(filePath, false, Encoding.GetEncoding(1251));
                else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                    sw = new StreamWriter(filePath, false, Encoding.GetEncoding(1250));
                else
                    sw = new StreamWriter(filePath);
                // As in the full-grid export, the header and the rows share this count, so
                // ImportFromCSV, which splits on ';', finds the same number of fields on every
                // data line.
                int iColCount = dgw.Columns.Count;
 
                // Prvo citamo redom svaki znak iz tabele - 
                for (int i = 0; i < iColCount; i++)
                {
                    sw.Write(dgw.Columns[i].Name.Replace(";", string.Empty));
                    if (i < iColCount - 1)
                    {
                        sw.Write(';');
                    }
                }
                sw.Write(sw.NewLine);
                // Stops one short of Rows.Count. With an empty grid the bound is -1, the loop body
                // never runs, and only the header is written.
                for (int i = 0; i < dgw.Rows.Count-1; i++)
                {
                    for (int j = 0; j < iColCount; j++)
                    {
                        if (dgw.Rows[i].Cells[j].Value != null && !Convert.IsDBNull(dgw.Rows[i].Cells[j].Value))
                        {
                            sw.Write(dgw.Rows[i].Cells[j].Value.ToString().Replace(";", string.Empty));
                        }
                        if (j < iColCount - 1)
                        {
                            sw.Write(';');
                        }
                    }
                    sw.Write(sw.NewLine);
                }
                sw.Close();
                return true;
            }
            catch (Exception e)
            {
                // Failure is logged with the same text as in the full-grid export and reported to
                // the caller as false.
                EventLogger.WriteInfoToFile("Doslo je do greske prilikom kreiranja csv fajla. " + e.Message, true);
                return false;
            }
        }

        /// <summary>
        /// Eksportuje FiscalJournal u csv fajl.
        /// </summary>
        /// <param name="filePath">Putanja do .csv fajla koja se kreira.</param>
        public static bool ExportGP100Journal(string filePath, System.Globalization.NumberFormatInfo numberFormat)
        {
            // Declared here so that the catch can close the file.
            StreamWriter sw = null;
            // Writes each receipt in Module.Instance.JournalReceiptsList as a plain-text block: a
            // line of '=' signs, the items, a line of '-' signs, the due and paid totals with the
            // change, the receipt's date text, its number after BI:, and a closing '=' line. The
            // writer uses the StreamWriter default, UTF-8 without a byte order mark, whatever
            // EncodingType says, so the Cyrillic storno marker and the labels with Ć or Č are
            // written as they are.
            try
            {
                // receiptDateTime receives each receipt's ReceiptDateTime text, written below the
                // totals. billNumber holds the key, written after "BI:".
                string receiptDateTime = "";
                string billNumber = "";
                // Per-receipt totals, all zeroed at the start of each receipt so nothing carries
                // over from the one before. za_uplatu sums the item summaries, with storno items
                // subtracted. The four payment totals sum the payments by type, and sum and
                // povratak are derived from them once all items and payments are read.
                decimal za_uplatu = 0;
                decimal sum = 0;
                decimal povratak = 0;

                decimal cash = 0;
                decimal card = 0;
                decimal cheque = 0;
                decimal voucher = 0;

                // Opening the writer this way creates the file or overwrites an existing one.
                sw = new StreamWriter(filePath);

                // Receipts are ordered by ReceiptDT, earliest first, and copied into a new
                // dictionary keyed by receipt number; the loop walks that copy, and
                // JournalReceiptsList itself is not reordered. An empty list gives an empty file
                // and still returns true.
                Dictionary<int, Receipt> sortedReceipts = Module.Instance.JournalReceiptsList.OrderBy(r => r.Value.ReceiptDT).ToDictionary(r => r.Key, r => r.Value);
                foreach (KeyValuePair<int, Receipt> rec in sortedReceipts)
                {
                    // The dictionary key, not a field of the receipt, is printed as the bill
                    // number. The date line uses the stored ReceiptDateTime text, not ReceiptDT.
                    billNumber = rec.Key.ToString();
                    receiptDateTime = rec.Value.ReceiptDateTime;

                    za_uplatu = 0;
                    sum = 0;
                    povratak = 0;

                    cash = 0;
                    card = 0;
                    cheque = 0;
                    voucher = 0;

                    // The opening '=' line has no line break after it. The break that ends it is
                    // written at the start of the first item, or after the item loop when the
                    // receipt has no items.
                    sw.Write("=========================================");
                    foreach (SellingItem item in rec.Value.Sellingitems)
                    {
                        // The printed name is, in order of preference, the Description of the
                        // article with the same barcode in CurrentArticleList, then the item's own
                        // Description. If the chosen text is empty, the fallback Bar kod [barcode]
                        // is used, so barcode 123 with no name prints Bar kod [123].
                        string itemName = item.Description;
                        if (Module.Instance.CurrentArticleList.ContainsKey(item.Barcode))
                        {
                            Article art = null;
                            Module.Instance.CurrentArticleList.TryGetValue(item.Barcode, out art);
                            // The null check keeps the item's own description when the barcode is
                            // stored with a null article.
                            if (art != null)
                                itemName = art.Description;
                        }
                        // Each item starts with a line break, which also ends the previous item's
                        // amount line; the amount line itself is written without one.
                        sw.Write(sw.NewLine);
                        if (itemName == "")
                            itemName = "Bar kod [" + item.Barcode + "]";

                        sw.Write(itemName);
                        sw.Write(sw.NewLine);
                        // A storno item prints the marker on its own line above the amount line,
                        // and its summary is subtracted from the due total instead of added. For
                        // two items whose formatted summaries read 5.00 and 2.00, with the second
                        // one storno, za_uplatu ends at 3.00.
                        if (item.IsStorno)
                        {
                            sw.Write("СТОРНО");
                            sw.Write(sw.NewLine);
                            // The summary is first formatted with FormatPrice (flag false), and
                            // that text is parsed back with Convert.ToDecimal, which uses the
                            // current culture. Text it cannot parse throws, and the whole export
                            // ends through the catch with false.
                            za_uplatu -= System.Convert.ToDecimal(Module.Instance.FormatPrice(item.Summary, numberFormat, false));
                        }
                        else
                            za_uplatu += System.Convert.ToDecimal(Module.Instance.FormatPrice(item.Summary, numberFormat, false));
                        // The amount line reads Amount, then x, a space and Price, then two tabs,
                        // the formatted summary, a tab and the first character of item.VAT. Amount
                        // and Price are concatenated as they are, unformatted. An empty VAT text
                        // makes Substring throw ArgumentOutOfRangeException, which also ends the
                        // export with false.
                        sw.Write(item.Amount + "x " + item.Price + "\t\t" + Module.Instance.FormatPrice(item.Summary, numberFormat, false));
                        sw.Write("\t" + item.VAT.Substring(0, 1));
                    }

                    sw.Write(sw.NewLine);
                    // Payment type ids 0 to 3 are added to cash, card, cheque and voucher. A
                    // payment with any other id is ignored and counts neither in the paid total
                    // nor in the change. Amounts go through the same
                    // FormatPrice-then-Convert.ToDecimal round trip as the items.
                    foreach (Payment pay in rec.Value.Payments)
                    {
                        if (pay.PaymentTypeId == 0)
                            cash += System.Convert.ToDecimal(Module.Instance.FormatPrice(pay.Amount, numberFormat, false));
                        else if (pay.PaymentTypeId == 1)
                            card += System.Convert.ToDecimal(Module.Instance.FormatPrice(pay.Amount, numberFormat, false));
                        else if (pay.PaymentTypeId == 2)
                            cheque += System.Convert.ToDecimal(Module.Instance.FormatPrice(pay.Amount, numberFormat, false));
                        else if (pay.PaymentTypeId == 3)
                            voucher += System.Convert.ToDecimal(Module.Instance.FormatPrice(pay.Amount, numberFormat, false));
                    }
                    // With za_uplatu 7.50 and one cash payment of 10.00, sum is 10.00 and povratak
                    // is 2.50. When payments fall short, povratak is negative, and a receipt with
                    // only storno items has a negative za_uplatu.
                    sum = cash + card + cheque + voucher;
                    povratak = sum - za_uplatu;

                    sw.Write("-----------------------------------------");
                    sw.Write(sw.NewLine);
                    // The totals are formatted from decimal.ToString under the current culture
                    // through FormatPrice with the true flag, while the item lines use the false
                    // flag.
                    sw.Write("Za uplatu: \t\t" + Module.Instance.FormatPrice(za_uplatu.ToString(), numberFormat, true));
                    sw.Write(sw.NewLine);

                    // The cash, card and cheque lines appear only when their total is non-zero.
                    // Voucher has no line of its own but is included in the paid total below. Tabs
                    // align the values, and the shorter cheque label gets one extra tab.
                    if (cash != 0)
                    {
                        sw.Write("Gotovina: \t\t" + Module.Instance.FormatPrice(cash.ToString(), numberFormat, true));
                        sw.Write(sw.NewLine);

                    }
                    if (card != 0)
                    {
                        sw.Write("Kartica: \t\t" + Module.Instance.FormatPrice(card.ToString(), numberFormat, true));
                        sw.Write(sw.NewLine);
                    }
                    if (cheque != 0)
                    {
                        sw.Write("Ček: \t\t\t" + Module.Instance.FormatPrice(cheque.ToString(), numberFormat, true));
                        sw.Write(sw.NewLine);
                    }
                    sw.Write("Uplaćeno: \t\t" + Module.Instance.FormatPrice(sum.ToString(), numberFormat, true));
                    sw.Write(sw.NewLine);
                    sw.Write("Povraćaj: \t\t" + Module.Instance.FormatPrice(povratak.ToString(), numberFormat, true));
                    sw.Write(sw.NewLine);

                    // A blank line separates the totals from the date text.
                    sw.Write(sw.NewLine);
                    sw.Write(receiptDateTime);
                    sw.Write(sw.NewLine);
                    sw.Write("BI: " + billNumber);
                    sw.Write(sw.NewLine);
                    // The closing '=' line, unlike the opening one, ends with its own line break,
                    // so the next receipt's block starts on a fresh line.
                    sw.Write("=========================================");
                    sw.Write(sw.NewLine);
                }

                sw.Close();
                return true;
            }
            catch (Exception e)
            {
                // The failure is logged and the writer closed so the file handle is released.
                // Blocks already written stay in the file, and false is returned.
                EventLogger.WriteInfoToFile("Doslo je do greske prilikom kreiranja csv fajla. " + e.Message, true);
                if (sw != null)
                    sw.Close();
                return false;
            }
        }

        /// <summary>
        /// U ovoj void je core import iz fajla u GP100 - takodje svi formati za import u standu 
        /// </summary>
        /// <param name="dgw">DataGridView u koji se importuju podaci iz fajla</param>
        /// <param name="lab">Label u kom se ispisuje koliko je linija uspesno importovano</param> 
        /// <param name="labVal">Literal koji se ispisuje uz broj linija.</param>
        /// <param name="type">Tip fajla koji se importuje.</param>
        /// <param name="filePath">Putanja do fajla koji se importuje.</param>
        public static bool ImportFromCSV(ref DataGridView dgw, ref Label lab, string labVal, FileType type, string filePath)
        {

            // Clears the grid, then reads the file line by line. The first line is taken as a
            // header and skipped. Each later line has its double quotes removed, is split on ';',
            // and is checked and added as a row whose layout depends on type. A rejected line or a
            // duplicate key shows a message box, clears the grid and returns false, so the import
            // is all or nothing.
            dgw.Rows.Clear();
            String line;
            bool headerSkipped = false;
            // i counts the data lines after the header and is shown in the label as the number
            // read so far; for ReceiptFormat it must reach exactly 8.
            int i = 0;

                if (File.Exists(filePath))
                {
                    // The reader is closed in the finally below, whichever way the method leaves.
                    StreamReader sr = null;
                    try
                    {
                        // The reader's code page follows the same EncodingType rule as the CSV
                        // exports: 1251 for SerbianCyrillic, 1250 for SerbianLatin, and otherwise
                        // the StreamReader default of UTF-8 with byte order mark detection.
                        if (Module.Instance.EncodingType == CodeType.SerbianCyrillic)
                            sr = new StreamReader(filePath, Encoding.GetEncoding(1251));
                        else if (Module.Instance.EncodingType == CodeType.SerbianLatin)
                            sr = new StreamReader(filePath, Encoding.GetEncoding(1250));
                        else
                            sr = new StreamReader(filePath);
                    //Continue to read until you reach end of file
                    while ((line = sr.ReadLine()) != null)
                    {
                        // The first line, whatever it holds, only sets headerSkipped. A file with
                        // only a header leaves the grid empty and, for types other than
                        // ReceiptFormat, returns true.
                        if (headerSkipped)
                        {
                            i++;
                            string result = "OK";
                            // Every double quote is removed, not just enclosing ones, so "A""B"
                            // becomes AB. No CSV quoting is honoured, and a ';' inside a field
                            // always splits it.
                            line = line.Replace("\"", "");
                            string[] separators = { ";" };
                            // StringSplitOptions.None keeps empty fields, so 1;;3 gives three
                            // fields with an empty middle one, and field positions stay fixed.
                            string[] arrItem = line.Split(separators, StringSplitOptions.None);
                            int tempInt;
                            // For a FileType other than these four, lines are read but nothing is
                            // checked or added, and the method returns true.
                            switch (type)
                            {
                                // Items lines carry eight fields: 0 an integer, 1 text of 1 to 22
                                // characters, 2 an integer below 9, 3 up to 13 characters, 4 a
                                // number below 1,000,000, 5 exactly 0 or 1, 6 an integer up to 9,
                                // and 7 an integer up to 99. Failed checks overwrite each other's
                                // result, so the message names the last one. A line with a bad
                                // field 0 and a 14-character field 3 reports the barcode length.
                                case FileType.Items:
                                    try
                                    {
                                        // Convert.ToInt32 of a string accepts surrounding white
                                        // space and a leading sign but no decimal part, so " 12"
                                        // passes and 12.0 fails.
                                        tempInt = Convert.ToInt32(arrItem[0]);
                                    }
                                    catch (Exception e)
                                    {
                                        // The error text, and with it the rejection at the result
                                        // check further down, is set only when StatusErrorsVisible
                                        // is on. With it off a bad field is only logged and the
                                        // row is still added. The same holds for every field check
                                        // in this switch but the item price (see there).
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[0], Properties.Resources.sPLU);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format PLUItem. " + e.Message, true);
                                    }
                                    // Length counts the UTF-16 characters of the raw field, before
                                    // the upper-casing applied when the row is added. An empty
                                    // name fails as well.
                                    if (arrItem[1].Length > 22 || arrItem[1].Length == 0)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = Properties.Resources.sGreskaItemDuzina;
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format NameItem. ", true);
                                    }
                                    try
                                    {
                                        tempInt = Convert.ToInt32(arrItem[2]);
                                        // Only an upper bound is tested: values up to 8 pass, and
                                        // 9 or more fail.
                                        if (tempInt >= 9)
                                        {
                                            if (Module.Instance.StatusErrorsVisible)
                                            {
                                                result = String.Format(Properties.Resources.sGreskaItemVal, arrItem[2], Properties.Resources.sVrednost);
                                                lab.Text = labVal + " -> " + result;
                                            }
                                            EventLogger.WriteInfoToFile("Neispravna vrednost VATItem. ", true);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[2], Properties.Resources.sVrednost);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format VATItem. " + e.Message, true);
                                    }
                                    // Only the length of the barcode text is checked, not whether
                                    // it holds digits.
                                    if (arrItem[3].Length > 13)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = Properties.Resources.sGreskaBarcodeDuzina;
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format BarcodeItem. ", true);
                                    }
                                    try
                                    {
                                        double tempD = Convert.ToDouble(arrItem[4]);
                                        // The price is parsed under the current culture and must
                                        // stay below 1,000,000. With StatusErrorsVisible off a
                                        // price that is not a number reaches the row's formatting
                                        // below, and the import ends with the wrong-format warning.
                                        if (tempD >= 1000000)
                                        {
                                            if (Module.Instance.StatusErrorsVisible)
                                            {
                                                result = String.Format(Properties.Resources.sGreskaItemPrice, arrItem[4], Properties.Resources.sCena);
                                                lab.Text = labVal + " -> " + result;
                                            }
                                            EventLogger.WriteInfoToFile("Neispravna vrednost PriceItem. ", true);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[4], Properties.Resources.sCena);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format PriceItem. " + e.Message, true);
                                    }
                                    // The comparison is exact text, so " 1" or 01 fails.
                                    if (arrItem[5] != "0" && arrItem[5] != "1")
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[5], Properties.Resources.sCena);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format PriceType. ", true);
                                    }
                                    try
                                    {
                                        tempInt = Convert.ToInt32(arrItem[6]);
                                        // Field 6 allows values up to 9, one more than field 2,
                                        // which stops at 8.
                                        if (tempInt > 9)
                                        {
                                            if (Module.Instance.StatusErrorsVisible)
                                            {
                                                result = String.Format(Properties.Resources.sGreskaItemVal, arrItem[6], Properties.Resources.sStand);
                                                lab.Text = labVal + " -> " + result;
                                            }
                                            EventLogger.WriteInfoToFile("Neispravna vrednost StandItem. ", true);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[6], Properties.Resources.sStand);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format StandItem. " + e.Message, true);
                                    }
                                    try
                                    {
                                        tempInt = Convert.ToInt32(arrItem[7]);
                                        // Field 7 accepts values up to 99.
                                        if (tempInt > 99)
                                        {
                                            if (Module.Instance.StatusErrorsVisible)
                                            {
                                                result = String.Format(Properties.Resources.sGreskaItemGroup, arrItem[7], Properties.Resources.sGrupa);
                                                lab.Text = labVal + " -> " + result;
                                            }
                                            EventLogger.WriteInfoToFile("Neispravna vrednost GrooupItem. ", true);
                                        }
                                    }
                                    catch (Exception e)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[7], Properties.Resources.sGrupa);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format GroupItem. " + e.Message, true);
                                    }
                                    // Duplicate checks compare against the rows already in the
                                    // grid, skipping its last row, and run only once the grid
                                    // holds at least two rows. A repeat ends the import whatever
                                    // StatusErrorsVisible says: a message box, an emptied grid and
                                    // false. The compared cells are read with Value.ToString(), so
                                    // those rows need non-null first and second cells.
                                    if (dgw.Rows.Count > 1)
                                    {
                                        for (int j = 0; j < dgw.Rows.Count - 1; j++)
                                        {
                                            // The key text is compared as written, so 7 and 07
                                            // count as different numbers.
                                            if (dgw.Rows[j].Cells[0].Value.ToString() == arrItem[0])
                                            {
                                                if (Module.Instance.StatusErrorsVisible)
                                                    lab.Text = labVal + " -> " + String.Format(Properties.Resources.sGreskaDupliranIndeks, arrItem[0], Properties.Resources.sBroj);
                                                MessageBox.Show(String.Format(Properties.Resources.sGreskaDupliranIndeks, arrItem[0], Properties.Resources.sBroj), Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                dgw.Rows.Clear();
                                                return false;
                                            }
                                            // Names are stored upper-cased, so the new one is
                                            // compared upper-cased too.
                                            if (dgw.Rows[j].Cells[1].Value.ToString() == arrItem[1].ToUpper())
                                            {
                                                if (Module.Instance.StatusErrorsVisible)
                                                    lab.Text = labVal + " -> " + String.Format(Properties.Resources.sGreskaDupliranIndeks, arrItem[1], Properties.Resources.sItem);
                                                MessageBox.Show(String.Format(Properties.Resources.sGreskaDupliranIndeksName, arrItem[1], arrItem[0], Properties.Resources.sItem), Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                dgw.Rows.Clear();
                                                return false;
                                            }
                                        }
                                    }
                                    // result is still OK when every check passed or when
                                    // StatusErrorsVisible is off. Otherwise the line's last error
                                    // is shown and the whole import is dropped.
                                    if (result == "OK")
                                    {
                                        if (Module.Instance.StatusErrorsVisible) 
                                            lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + i.ToString();
                                        // The row stores the name upper-cased and the price
                                        // re-formatted to two decimals under the current culture.
                                        // Where '.' is the decimal separator, 12.5 is stored as
                                        // 12.50. The other fields are stored as read.
                                        dgw.Rows.Add(arrItem[0], arrItem[1].ToUpper(), arrItem[2], arrItem[3], string.Format("{0:0.00}",Convert.ToDouble(arrItem[4])), arrItem[5], arrItem[6], arrItem[7]);
                                    }
                                    else
                                    {
                                        MessageBox.Show(result, Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        dgw.Rows.Clear();
                                        return false;
                                    }
                                    break;

                                // Operators lines need field 0 (an integer), field 1 (1 to 10
                                // characters) and field 2 (empty or an integer); any later fields
                                // are ignored. Only field 0 is checked for duplicates, so two
                                // operators may share a name.
                                case FileType.Operators:
                                    try
                                    {
                                        tempInt = Convert.ToInt32(arrItem[0]);
                                    }
                                    catch (Exception e)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[0], Properties.Resources.sBroj);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format BrojaOperatera. " + e.Message, true);
                                    }
                                    try
                                    {
                                        // An empty third field passes without parsing and is
                                        // stored empty.
                                        if (arrItem[2] != "") tempInt = Convert.ToInt32(arrItem[2]);
                                    }
                                    catch (Exception e)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[2], Properties.Resources.sLozinka);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format LozinkeOperatera. " + e.Message, true);
                                    }
                                    // Unlike Items names, operator names are stored exactly as
                                    // read, not upper-cased.
                                    if (arrItem[1].Length > 10 || arrItem[1].Length == 0)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = Properties.Resources.sGreskaOperatorDuzinaTeksta;
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format ImenaOperatera. ", true);
                                    }
                                    // As for Items, the duplicate scan skips the grid's last row
                                    // and stops the whole import on the first repeated number.
                                    if (dgw.Rows.Count > 1)
                                    {
                                        for (int j = 0; j < dgw.Rows.Count - 1; j++)
                                        {
                                            if (dgw.Rows[j].Cells[0].Value.ToString() == arrItem[0])
                                            {
                                                MessageBox.Show(String.Format(Properties.Resources.sGreskaDupliranIndeks, arrItem[0], Properties.Resources.sBroj), Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                if (Module.Instance.StatusErrorsVisible)
                                                    lab.Text = labVal + " -> " + String.Format(Properties.Resources.sGreskaDupliranIndeks, arrItem[0], Properties.Resources.sBroj);
                                                dgw.Rows.Clear();
                                                return false;
                                            }
                                        }
                                    }
                                    if (result == "OK")
                                    {
                                        if (Module.Instance.StatusErrorsVisible) 
                                            lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + i.ToString();
                                        dgw.Rows.Add(arrItem[0], arrItem[1], arrItem[2]);
                                    }
                                    else
                                    {
                                        MessageBox.Show(result, Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        dgw.Rows.Clear();
                                        return false;
                                    }
                                    break;

                                // Cliché lines need field 0 (an integer, unique in the file) and
                                // field 1 (1 to 18 characters); the text is stored without
                                // upper-casing.
                                case FileType.Cliches:
                                    try
                                    {
                                        tempInt = Convert.ToInt32(arrItem[0]);
                                    }
                                    catch (Exception e)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[0], Properties.Resources.sRed);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format RedaKlisea. " + e.Message, true);
                                    }
                                    // The limit here is 18 characters, shorter than the 22 allowed
                                    // for Items names and the 10 allowed for operator names.
                                    if (arrItem[1].Length > 18 || arrItem[1].Length == 0)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = Properties.Resources.sGreskaKliseDuzinaTexta;
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format textaKlisea. ", true);
                                    }
                                    if (dgw.Rows.Count > 1)
                                    {
                                        for (int j = 0; j < dgw.Rows.Count - 1; j++)
                                        {
                                            if (dgw.Rows[j].Cells[0].Value.ToString() == arrItem[0])
                                            {
                                                MessageBox.Show(String.Format(Properties.Resources.sGreskaDupliranIndeks, arrItem[0], Properties.Resources.sBroj), Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                                if (Module.Instance.StatusErrorsVisible)
                                                    lab.Text = labVal + " -> " + String.Format(Properties.Resources.sGreskaDupliranIndeks, arrItem[0], Properties.Resources.sBroj);
                                                dgw.Rows.Clear();
                                                return false;
                                            }
                                        }
                                    }
                                    if (result == "OK")
                                    {
                                        if (Module.Instance.StatusErrorsVisible) lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + i.ToString();
                                        dgw.Rows.Add(arrItem[0], arrItem[1]);
                                    }
                                    else
                                    {
                                        MessageBox.Show(result, Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                                        dgw.Rows.Clear();
                                        return false;
                                    }


                                    break;

                                // Receipt-format columns are 0 description and 1 value, the two
                                // columns its export writes; each line is one of the fixed rows.
                                case FileType.ReceiptFormat:
                                    // No field is validated and no duplicate check runs; the count
                                    // of lines is checked only after the whole file has been read.
                                    if (Module.Instance.StatusErrorsVisible) lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + i.ToString();
                                    dgw.Rows.Add(arrItem[0], arrItem[1]);
                                    break;
                            }
                        }
                        else
                            headerSkipped = true;
                    }
                    //close the file
                    sr.Close();
                    sr.Dispose();
                    // A receipt format is the eight fixed rows of its screen, so a file with any
                    // other number of value lines is in the wrong format.
                    if (type == FileType.ReceiptFormat && i != 8)
                    {
                        // The rows already read stay in the grid on this failure; the caller gets
                        // false.
                        MessageBox.Show(Properties.Resources.sFilePogresanFormat, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                        return false;
                    }
                }
                catch (Exception e) when (e is IndexOutOfRangeException || e is FormatException)
                {
                    // Reached when a line has fewer fields than its FileType needs, or when an
                    // item's price is not a number.
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IO.IOException)
                {
                    // IOException covers a file that cannot be opened or read, such as one held
                    // open by another process, and is shown with the busy-file text.
                    MessageBox.Show(Properties.Resources.sFileZauzet, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                }
                    // Reached after a full read with no rejection. For the four handled types, the
                    // grid then holds one row per data line.
                    return true;
                  
                }
                else
                {
                    // A missing file is only logged, without a message box, and the grid stays
                    // empty because it was cleared at the start.
                    EventLogger.WriteInfoToFile("CSV fajl selektovan za citanje ne postoji.", true);
                    return false;
                }

           
        }

        /// <summary>
        /// Writes the grid as XML: a declaration, an OBJ root, and one PLU element per grid row
        /// except the last, each with the text 0 and its data in attributes. Cell 1 goes to Des, 2
        /// to Bar, 3 to Pr, 4 to V, 5 to M and 6 to D, and in PrinterMode cell 0 goes to IK.
        /// ImportFromXMLGP100 reads this layout back into the same columns. The markup is written
        /// as plain text lines, not through an XML writer.
        /// </summary>
        public static bool ExportToXMLGP100(ref DataGridView dgw, string filePath)
        {
            // Declared here so that the catch can close the file.
            StreamWriter sw = null;
            try
            {
                string printString = "";
                // StreamWriter's default encoding is UTF-8 without a byte order mark, matching the
                // encoding named in the declaration; false overwrites any existing file.
                sw = new StreamWriter(filePath, false);
                sw.Write(@"<?xml version=""1.0"" encoding=""utf-8"" standalone=""yes""?>");
                sw.Write(sw.NewLine);
                sw.Write("<OBJ>");
                sw.Write(sw.NewLine);    
                // GPMode picks one of two element templates. Only PrinterMode adds the IK
                // attribute, so a file written in another mode imports with an empty first column.
                if (Module.Instance.GPMode == GPMode.PrinterMode)
                {
                    printString = "<PLU Bar=\"{0}\" Des=\"{1}\" Pr=\"{2}\" V=\"{3}\" M=\"{4}\" D=\"{5}\" IK=\"{6}\" >0</PLU>";
                    // Stops before the grid's last row, as ExportToCSV does. The barcode goes
                    // through EANChecker.BarcodeConversion and the price through
                    // FormatPriceGridToEcr with a null format. The other attributes take the cell
                    // text, and a null cell throws NullReferenceException, which the catch logs
                    // and turns into false.
                    for (int i = 0; i < dgw.Rows.Count - 1; i++)
                    {
                        // '<' and '>' are removed from the name, and the rest escaped, before it
                        // is formatted into the Des attribute, so & and " read back as written.
                        sw.Write(String.Format(printString, EANChecker.BarcodeConversion(dgw.Rows[i].Cells[2].Value.ToString()), System.Security.SecurityElement.Escape(dgw.Rows[i].Cells[1].Value.ToString().Replace("<", "").Replace(">", "")), Module.Instance.FormatPriceGridToEcr(dgw.Rows[i].Cells[3].Value.ToString(), null), dgw.Rows[i].Cells[4].Value.ToString(), dgw.Rows[i].Cells[5].Value.ToString(), dgw.Rows[i].Cells[6].Value.ToString(), dgw.Rows[i].Cells[0].Value.ToString()));
                        sw.Write(sw.NewLine);
                    }
                }
                else
                {
                    printString = "<PLU Bar=\"{0}\" Des=\"{1}\" Pr=\"{2}\" V=\"{3}\" M=\"{4}\" D=\"{5}\" >0</PLU>";
                    for (int i = 0; i < dgw.Rows.Count - 1; i++)
                    {
                        // Same element as the PrinterMode branch without IK, so cell 0 is not read
                        // here.
                        sw.Write(String.Format(printString, EANChecker.BarcodeConversion(dgw.Rows[i].Cells[2].Value.ToString()), System.Security.SecurityElement.Escape(dgw.Rows[i].Cells[1].Value.ToString().Replace("<", "").Replace(">", "")), Module.Instance.FormatPriceGridToEcr(dgw.Rows[i].Cells[3].Value.ToString(), null), dgw.Rows[i].Cells[4].Value.ToString(), dgw.Rows[i].Cells[5].Value.ToString(), dgw.Rows[i].Cells[6].Value.ToString()));
                        sw.Write(sw.NewLine);
                    }
                }
                // The root is closed without a trailing line break, and Close then flushes the
                // file.
                sw.Write("</OBJ>");
                sw.Close();
                return true;
            }
            catch (Exception e)
            {
                // Any failure, a null cell included, is logged and the partial file is closed. If
                // the failure came before the closing tag, that file lacks </OBJ> and will not
                // load as XML.
                EventLogger.WriteInfoToFile("Doslo je do greske prilikom kreiranja csv fajla. " + e.Message, true);
                if (sw != null)
                    sw.Close();
                return false;
            }
        }


        /// <summary>
        /// Loads an XML file whose root holds PLU elements with attributes Bar, Des, Pr, V, M, D
        /// and, optionally, IK, the layout ExportToXMLGP100 writes. Valid elements become grid rows
        /// and are merged into CurrentArticleList by barcode and, in PrinterMode, into
        /// CurrentArticleInternList by IK. Invalid elements and any other child node are appended
        /// to Module.Instance.ImportErrors. Unlike ImportFromCSV, a bad record is skipped instead
        /// of ending the import, which fails only when no record is valid or the file cannot be
        /// read or parsed.
        /// </summary>
        public static bool ImportFromXMLGP100(ref DataGridView dgw, ref Label lab, string labVal, FileType type, string filePath, System.Globalization.NumberFormatInfo numberFormat)
        {
            dgw.Rows.Clear();
            if (File.Exists(filePath))
            {
                try
                {
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    // With XmlResolver set to null, Load does not fetch any external DTD or entity
                    // the file refers to.
                    xDoc.XmlResolver = null;
                    // Load throws XmlException for text that is not well-formed XML, an empty file
                    // included; the first catch below handles it.
                    xDoc.Load(filePath);
                    string result = "OK";
                    // validSavedRows counts the accepted PLU elements and drives the label and the
                    // final empty check. recordsNumber counts each child of the root, accepted or
                    // not, and gives each rejected record its 1-based position.
                    int validSavedRows = 0;
                    int recordsNumber = 0;
                    // These hold the current element's values and, except sInternNO, are not reset
                    // between elements. An element that throws while its attributes are read keeps
                    // some values from the previous element, but it is rejected before they are
                    // used.
                    string sBarcode = "";
                    string sName = "";
                    string sPrice = "";
                    string sVAT = "";
                    string sMeasure = "";
                    string sDepartment = "";
                    string sInternNO = "";
                    // ChildNodes includes comments and processing instructions as well as
                    // elements, while insignificant whitespace is dropped under the default
                    // PreserveWhitespace false. A comment child is named #comment, so it reaches
                    // the else branch and is recorded as an import error.
                    foreach (System.Xml.XmlNode node in xDoc.DocumentElement.ChildNodes)
                    {
                        if (node.Name == "PLU")
                        {
                            result = "OK";
                            try
                            {
                                // A missing attribute yields null from Attributes[...], and the
                                // InnerText access throws. The catch turns that into a
                                // wrong-format result for this node only. IK is optional and is
                                // read only in PrinterMode; a PLU without it has none.
                                sBarcode = node.Attributes["Bar"].InnerText;
                                sName = node.Attributes["Des"].InnerText;
                                sPrice = node.Attributes["Pr"].InnerText;
                                sVAT = node.Attributes["V"].InnerText;
                                sMeasure = node.Attributes["M"].InnerText;
                                sDepartment = node.Attributes["D"].InnerText;
                                sInternNO = "";
                                if (Module.Instance.GPMode == GPMode.PrinterMode && node.Attributes["IK"] != null)
                                    sInternNO = node.Attributes["IK"].InnerText;
                            }
                            catch (Exception er)
                            {
                                result = Properties.Resources.sFilePogresanFormat + " " + node.OuterXml;
                            }
                            // Some checks set result whatever StatusErrorsVisible says: an IK
                            // outside 0 to 500 or not a number, a barcode that is not a whole
                            // number, and a price of zero or less. The name length and the price,
                            // VAT, measure and department format checks set it only when
                            // StatusErrorsVisible is on, and otherwise only log.
                            if (result == "OK")
                            {
                                if (Module.Instance.GPMode == GPMode.PrinterMode)
                                {
                                    try
                                    {
                                        // An empty IK is allowed and means the record is not
                                        // entered in CurrentArticleInternList. Values 0 to 500 are
                                        // accepted, so 500 passes and 501 is rejected.
                                        if (sInternNO != "")
                                        {
                                            int internalCode = Convert.ToInt32(sInternNO);
                                            if (internalCode < 0 || internalCode > 500)
                                                result = Properties.Resources.sGreskaInterniKod + " " + node.OuterXml;
                                        }
                                    }
                                    catch (Exception er)
                                    {
                                        result = Properties.Resources.sGreskaInterniKod + " " + node.OuterXml;
                                    }

                                    // In PrinterMode an empty barcode is accepted, so a record can
                                    // rely on its IK. In the other mode every record needs a
                                    // barcode that Convert.ToInt64 parses, which rejects empty
                                    // text and letters such as ABC123. The parsed number is
                                    // discarded and the barcode is kept as text, so leading zeros
                                    // survive.
                                    if (sBarcode != "")
                                    {
                                        try
                                        {
                                            long tempL = Convert.ToInt64(sBarcode);
                                        }
                                        catch (Exception er)
                                        {
                                            result = Properties.Resources.sGreskaBarcodeDuzina + " " + node.OuterXml;
                                        }
                                    }
                                }
                                else
                                {
                                    try
                                    {
                                        long tempL = Convert.ToInt64(sBarcode);
                                    }
                                    catch (Exception er)
                                    {
                                        result = Properties.Resources.sGreskaBarcodeDuzina + " " + node.OuterXml;
                                    }
                                }

                                // Names may be 1 to 28 characters here, longer than the 22 allowed
                                // by the Items CSV import.
                                if (sName.Length > 28 || sName.Length == 0)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = Properties.Resources.sGreskaItemDuzina + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format NameItem. ", true);
                                }

                                try
                                {
                                    // Pr must be an integer: 150 passes, while 1.50 fails the
                                    // parse and, with StatusErrorsVisible off, is only logged.
                                    // Zero or a negative value is always rejected.
                                    int temp = Convert.ToInt32(sPrice);
                                    if (temp <= 0)
                                        result = string.Format(Properties.Resources.sGreskaFormatPLC, sPrice, Properties.Resources.sCena) + " " + node.OuterXml;
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = string.Format(Properties.Resources.sGreskaFormatPLC, sPrice, Properties.Resources.sCena) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format VATItem. " + e.Message, true);
                                }

                                // VAT, measure and department are only tested for being integers,
                                // with no range check. The parsed values are discarded, and the
                                // original text is what gets stored.
                                try
                                {
                                    int temp = Convert.ToInt32(sVAT);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaItemVal, sVAT, Properties.Resources.sVat) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format vat. " + e.Message, true);
                                }

                                try
                                {
                                    int temp = Convert.ToInt32(sMeasure);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaLimit16, sMeasure, Properties.Resources.sMeasure) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format measure. " + e.Message, true);
                                }

                                try
                                {
                                    int temp = Convert.ToInt32(sDepartment);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaItemVal, sDepartment, Properties.Resources.sDepartment) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format department. " + e.Message, true);
                                }
                            }
                            if (result == "OK")
                            {
                                // An accepted record advances both counters, and the label shows
                                // the accepted count.
                                validSavedRows++;
                                recordsNumber++;
                                if (Module.Instance.StatusErrorsVisible)
                                    lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + validSavedRows.ToString();
                               // The price is reformatted with FormatPrice (flag false) before it
                               // is shown and stored, so the grid and the articles hold the
                               // formatted text rather than the Pr value from the file.
                               sPrice = Module.Instance.FormatPrice(sPrice, numberFormat, false);
                               // The first column gets the IK text only in PrinterMode; in other
                               // modes it is left empty even when the file carries IK.
                               if (Module.Instance.GPMode == GPMode.PrinterMode)
                                   dgw.Rows.Add(sInternNO, sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment);
                               else
                                   dgw.Rows.Add("", sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment); 
                                // Merging into the shared dictionaries: an existing key only has
                                // its Description replaced by the imported name, and its price,
                                // VAT and other fields stay as they were. A new key gets a fresh
                                // Article built from the record. The IK dictionary is touched only
                                // in PrinterMode and only for a non-empty IK.
                                if (Module.Instance.GPMode == GPMode.PrinterMode && sInternNO != "")
                               {
                                   if (Module.Instance.CurrentArticleInternList.ContainsKey(sInternNO))
                                   {
                                       Article art = null;
                                       Module.Instance.CurrentArticleInternList.TryGetValue(sInternNO, out art);
                                       if (art != null)
                                           art.Description = sName;
                                   }
                                   else
                                       Module.Instance.CurrentArticleInternList.Add(sInternNO, new Article(sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment, sInternNO));
                               }
                               // The barcode dictionary is updated for each accepted record, in
                               // either mode, after the IK dictionary.
                               if (Module.Instance.CurrentArticleList.ContainsKey(sBarcode))
                               {
                                   Article art = null;
                                   Module.Instance.CurrentArticleList.TryGetValue(sBarcode, out art);
                                   if (art != null)
                                       art.Description = sName;
                               }
                               else
                                   Module.Instance.CurrentArticleList.Add(sBarcode, new Article(sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment));
                            }
                            else
                            {
                                // A rejected PLU element is stored as a bare Article holding only
                                // its position and its full XML text; if the fourth child of the
                                // root fails, RowNumber is 4.
                                recordsNumber++;
                                Article art = new Article();
                                art.RowNumber = recordsNumber;
                                art.EntireRow = node.OuterXml;
                                Module.Instance.ImportErrors.Add(art);
                            }

                        }
                        else
                        {
                            // Any child that is not named PLU is recorded the same way as a
                            // rejected record and also advances recordsNumber.
                            recordsNumber++;
                            Article art = new Article();
                            art.RowNumber = recordsNumber;
                            art.EntireRow = node.OuterXml;
                            Module.Instance.ImportErrors.Add(art);
                        }
                    }
                    // With no accepted record, the grid is cleared and false returned, while the
                    // entries already added to ImportErrors remain.
                    if (validSavedRows == 0)
                    {
                        result = "Odabrani fajl ne sadrži validne zapise artikala.";
                        MessageBox.Show(result, Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        dgw.Rows.Clear();
                        return false;
                    }                
                }
                catch (System.Xml.XmlException er)
                {
                    // The parser's own message follows the wrong-format text, so the user sees
                    // where the XML breaks.
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat + " " + er.Message, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IndexOutOfRangeException)
                {
                    // Besides XmlException, only IndexOutOfRangeException and IOException are
                    // caught; any other exception leaves the method to the caller.
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show(Properties.Resources.sFileZauzet, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                // Reached when at least one record was accepted; rejected ones stay listed in
                // ImportErrors for the caller.
                return true;
            }
            else
            {
                // A missing file is only logged, and the grid stays empty after the clear at the
                // start.
                EventLogger.WriteInfoToFile("XML fajl selektovan za citanje ne postoji.", true);
                return false;
            }
        }

        /// <summary>
        /// Imports a ';'-separated article file, read as code page 1250 whatever EncodingType says.
        /// The first line is skipped, and each later line with at least seven fields supplies
        /// fields 0 to 4: PLU, name, VAT, barcode and price. Accepted lines become grid rows with
        /// measure and department fixed at 0 and are merged into CurrentArticleList by barcode.
        /// Rejected and short lines go to ImportErrors with their data-line number, and a bad line
        /// is skipped instead of ending the import.
        /// </summary>
        public static bool ImportFromCSVGP100_OldBrarilor(ref DataGridView dgw, ref Label lab, string labVal, FileType type, string filePath, System.Globalization.NumberFormatInfo numberFormat)
        {

            dgw.Rows.Clear();
            String line;
            bool headerSkipped = false;
            int i = 0;
            // result is reset for each line, and after the loop it is reused only for the no-rows
            // message.
            string result = "OK";
            if (File.Exists(filePath))
            {
                try
                {
                    StreamReader sr;
                    // Code page 1250 is used both for reading and for turning the name back into
                    // bytes below, so those bytes match the file's bytes for characters the code
                    // page can hold.
                    sr = new StreamReader(filePath, Encoding.GetEncoding(1250));                
                    //Continue to read until you reach end of file
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (headerSkipped)
                        {
                            // i counts each line after the header, blank and rejected ones
                            // included, so it is the line's position among data lines, starting at
                            // 1.
                            i++;
                            result = "OK";
                            line = line.Replace("\"", "");
                            string[] separators = { ";" };
                            string[] arrItem = line.Split(separators, StringSplitOptions.None);
                            string sBarcode = "";
                            // A line with six fields or fewer, such as 1;Milk;2, is not parsed;
                            // unless it is blank or white space only, it is recorded in
                            // ImportErrors. A line with seven or more fields reads indexes 0 to 4
                            // only, so it cannot run out of range here.
                            if (arrItem.Length > 6)
                            {
                                int tempInt = 1;
                                // The name is converted to code page 1250 bytes and replaced by
                                // the string EncodeGp100Bytes returns; the length check below
                                // applies to that result, not to the text in the file.
                                byte[] bytes = Encoding.GetEncoding(1250).GetBytes(arrItem[1]);
                                arrItem[1] = HARCodeTable.EncodeGp100Bytes(bytes);
                                // tempInt ends as 1 when field 0 parses as an integer and -1 when
                                // it does not, and is later used only to decide whether field 0
                                // may stand in for a missing barcode. A non-integer field 0
                                // rejects the line whatever StatusErrorsVisible says.
                                try
                                {
                                    tempInt = Convert.ToInt32(arrItem[0]);
                                    tempInt = 1;
                                }
                                catch (Exception e)
                                {
                                    tempInt = -1;
                                    result = string.Format(Properties.Resources.sGreskaFormatPLC, arrItem[0], Properties.Resources.sPLU);
                                    EventLogger.WriteInfoToFile("Neispravan format PLUItem. " + e.Message, true);
                                }
                                // Up to 28 characters are allowed for the converted name; an empty
                                // name fails.
                                if (arrItem[1].Length > 28 || arrItem[1].Length == 0)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = Properties.Resources.sGreskaItemDuzina;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format NameItem. ", true);
                                }
                                try
                                {
                                    // VAT is 1-based in this format and stored 0-based, so "3"
                                    // becomes "2". The range check uses the file value, so file
                                    // values 1 to 8 are accepted and stored as 0 to 7. It has its
                                    // own variable, as tempInt keeps the PLU flag.
                                    int vat = Convert.ToInt32(arrItem[2]);
                                    arrItem[2] = (vat - 1).ToString();
                                    if (vat >= 9 || vat < 1)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaItemVal, arrItem[2], Properties.Resources.sVrednost);
                                        }
                                        EventLogger.WriteInfoToFile("Neispravna vrednost VATItem. ", true);
                                    }
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[2], Properties.Resources.sVrednost);
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format VATItem. " + e.Message, true);
                                }
                                // A barcode longer than 13 characters is flagged only when
                                // StatusErrorsVisible is on, but a barcode is still chosen below.
                                if (arrItem[3].Length > 13)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = Properties.Resources.sGreskaBarcodeDuzina;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format BarcodeItem. ", true);
                                }
                                // A field 3 that parses as a non-zero number is used as written. A
                                // zero, or text that does not parse such as an empty field, makes
                                // field 0 the barcode when it is an integer. So a line with PLU
                                // 125 and barcode 0 is stored under 125, and one with barcode
                                // 4001234567890 under that barcode. With a non-integer PLU no
                                // barcode is set, and the line is already rejected.
                                try
                                {
                                    double tempD = Convert.ToDouble(arrItem[3]);
                                    if (tempD != 0)
                                        sBarcode = arrItem[3];
                                    else
                                    {
                                        if (tempInt > 0)
                                            sBarcode = arrItem[0];
                                        else
                                        {
                                            if (Module.Instance.StatusErrorsVisible)
                                            {
                                                result = Properties.Resources.sGreskaBarcodeDuzina;
                                            }
                                            EventLogger.WriteInfoToFile("Neispravan format BarcodeItem. ", true);
                                        }

                                    }
                                }
                                catch (Exception e)
                                {
                                    if (tempInt > 0)
                                        sBarcode = arrItem[0];
                                    else
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[0], Properties.Resources.sPLU);
                                            lab.Text = labVal + " -> " + result;
                                        }
                                        EventLogger.WriteInfoToFile("Neispravan format BarcodeItem. ", true);
                                    }
                                }
                                try
                                {
                                    double tempD = Convert.ToDouble(arrItem[4]);
                                    // The price must be above 0 and below 1,000,000, parsed under
                                    // the current culture; the check and its message are subject
                                    // to StatusErrorsVisible.
                                    if (tempD >= 1000000 || tempD <= 0)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaItemPrice, arrItem[4], Properties.Resources.sCena);
                                        }
                                        EventLogger.WriteInfoToFile("Neispravna vrednost PriceItem. ", true);
                                    }
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[4], Properties.Resources.sCena);
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format PriceItem. " + e.Message, true);
                                }
                                if (result == "OK")
                                {
                                    // Unlike the other CSV imports, the label is updated for every
                                    // accepted line whatever StatusErrorsVisible says. It shows
                                    // the line's position, so the tenth data line, if accepted,
                                    // shows 10 even when earlier lines were rejected.
                                    lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + i.ToString();
                                    string sName = arrItem[1];
                                    // The stored price is FormatPrice of the file text with the
                                    // true flag, whereas ImportFromXMLGP100 and
                                    // ImportFromXMLGP100HCPLC use false.
                                    string sPrice = Module.Instance.FormatPrice(arrItem[4], numberFormat, true);
                                    // An article already in CurrentArticleList keeps all its data
                                    // except Description, which takes the imported name. A new
                                    // barcode gets an Article with the shifted VAT and with
                                    // measure and department set to 0.
                                    if (Module.Instance.CurrentArticleList.ContainsKey(sBarcode))
                                    {
                                        Article art = null;
                                        Module.Instance.CurrentArticleList.TryGetValue(sBarcode, out art);
                                        if (art != null)
                                            art.Description = sName;
                                    }
                                    else
                                        Module.Instance.CurrentArticleList.Add(sBarcode, new Article(sName, sBarcode, sPrice, arrItem[2], "0", "0"));
                                    // Both branches add the same row, with an empty first column.
                                    if (Module.Instance.GPMode == GPMode.PrinterMode)
                                        dgw.Rows.Add("", sName, sBarcode, sPrice, arrItem[2], "0", "0");
                                    else
                                        dgw.Rows.Add("", sName, sBarcode, sPrice, arrItem[2], "0", "0");
                                }
                                else
                                {
                                    // Blank or whitespace-only lines are dropped without being
                                    // recorded, but they still advance i.
                                    if (line.Trim() != "")
                                    {
                                        Article art = new Article();
                                        art.RowNumber = i;
                                        art.EntireRow = line;
                                        Module.Instance.ImportErrors.Add(art);
                                    }
                                }
                            }
                            else
                            {
                                if (line.Trim() != "")
                                {
                                    Article art = new Article();
                                    art.RowNumber = i;
                                    art.EntireRow = line;
                                    Module.Instance.ImportErrors.Add(art);
                                }
                            }
                        }
                        else
                            headerSkipped = true;
                    }
                  
                    //close the file
                    sr.Close();
                    sr.Dispose();

                    // If the grid has no rows after the whole file, the error message is shown and
                    // false returned; ImportErrors keeps whatever was recorded.
                    if (dgw.Rows.Count == 0)
                    {
                        result = "Odabrani fajl ne sadrži validne zapise artikala.";
                        MessageBox.Show(result, Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        dgw.Rows.Clear();
                        return false;
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    // Index-out-of-range is shown as a wrong-format file and I/O errors as a busy
                    // file; other exception types reach the caller.
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show(Properties.Resources.sFileZauzet, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                // Reached when the grid holds rows; lines that were skipped are listed in
                // ImportErrors.
                return true;

            }
            else
            {
                EventLogger.WriteInfoToFile("CSV fajl selektovan za citanje ne postoji.", true);
                return false;
            }


        }

        /// <summary>
        /// Reads another XML article layout: root children named DATA whose attributes PLU, DESC,
        /// PRC, VAT, MES and DEP give barcode, name, price, VAT, measure and department. The checks
        /// and merging follow ImportFromXMLGP100 outside PrinterMode: the PLU attribute must parse
        /// as a whole number, and no internal code is read or stored. Accepted records fill the
        /// grid, with an empty first column, and CurrentArticleList; others go to ImportErrors.
        /// </summary>
        public static bool ImportFromXMLGP100HCPLC(ref DataGridView dgw, ref Label lab, string labVal, FileType type, string filePath, System.Globalization.NumberFormatInfo numberFormat)
        {
            dgw.Rows.Clear();
            if (File.Exists(filePath))
            {
                try
                {
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    xDoc.XmlResolver = null;
                    xDoc.Load(filePath);
                    string result = "OK";
                    int validSavedRows = 0;
                    int recordsNumber = 0;
                    string sBarcode = "";
                    string sName = "";
                    string sPrice = "";
                    string sVAT = "";
                    string sMeasure = "";
                    string sDepartment = "";

                    foreach (System.Xml.XmlNode node in xDoc.DocumentElement.ChildNodes)
                    {
                        if (node.Name == "DATA")
                        {
                            result = "OK";
                            try
                            {
                                // A missing attribute makes the InnerText access throw
                                // NullReferenceException, and the catch below turns it into a
                                // wrong-format result for this element only.
                                sBarcode = node.Attributes["PLU"].InnerText;
                                sName = node.Attributes["DESC"].InnerText;
                                sPrice = node.Attributes["PRC"].InnerText;
                                sVAT = node.Attributes["VAT"].InnerText;
                                sMeasure = node.Attributes["MES"].InnerText;
                                sDepartment = node.Attributes["DEP"].InnerText;
                            }
                            catch (Exception er)
                            {
                                result = Properties.Resources.sFilePogresanFormat + " " + node.OuterXml;
                            }
                            if (result == "OK")
                            {
                                
                                try
                                {
                                    // The PLU attribute serves as the barcode key and must parse
                                    // with Convert.ToInt64 in every mode. This check, like the
                                    // non-positive price check, rejects the record even with
                                    // StatusErrorsVisible off.
                                    long tempL = Convert.ToInt64(sBarcode);
                                }
                                catch (Exception er)
                                {
                                    result = Properties.Resources.sGreskaBarcodeDuzina + " " + node.OuterXml;
                                }

                                // The name must be 1 to 28 characters, the same rule as in
                                // ImportFromXMLGP100.
                                if (sName.Length > 28 || sName.Length == 0)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = Properties.Resources.sGreskaItemDuzina + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format NameItem. ", true);
                                }

                                try
                                {
                                    // PRC must be a positive integer such as 250; 2.50 fails the
                                    // parse.
                                    int temp = Convert.ToInt32(sPrice);
                                    if (temp <= 0)
                                        result = string.Format(Properties.Resources.sGreskaFormatPLC, sPrice, Properties.Resources.sCena) + " " + node.OuterXml;
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = string.Format(Properties.Resources.sGreskaFormatPLC, sPrice, Properties.Resources.sCena) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format VATItem. " + e.Message, true);
                                }

                                try
                                {
                                    int temp = Convert.ToInt32(sVAT);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaItemVal, sVAT, Properties.Resources.sVat) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format vat. " + e.Message, true);
                                }

                                try
                                {
                                    int temp = Convert.ToInt32(sMeasure);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaLimit16, sMeasure, Properties.Resources.sMeasure) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format measure. " + e.Message, true);
                                }

                                try
                                {
                                    int temp = Convert.ToInt32(sDepartment);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaItemVal, sDepartment, Properties.Resources.sDepartment) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format department. " + e.Message, true);
                                }
                            }
                            if (result == "OK")
                            {
                                validSavedRows++;
                                recordsNumber++;
                                if (Module.Instance.StatusErrorsVisible)
                                    lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + validSavedRows.ToString();
                                // The price is reformatted with FormatPrice and the false flag, as
                                // in ImportFromXMLGP100.
                                sPrice = Module.Instance.FormatPrice(sPrice, numberFormat, false);
                                // Both branches add the same row; GPMode makes no difference to
                                // this layout.
                                if (Module.Instance.GPMode == GPMode.PrinterMode)
                                    dgw.Rows.Add("", sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment);
                                else
                                    dgw.Rows.Add("", sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment);                          
                                // An existing article keeps everything but its Description; a new
                                // barcode gets an Article built from the record.
                                if (Module.Instance.CurrentArticleList.ContainsKey(sBarcode))
                                {
                                    Article art = null;
                                    Module.Instance.CurrentArticleList.TryGetValue(sBarcode, out art);
                                    if (art != null)
                                        art.Description = sName;
                                }
                                else
                                    Module.Instance.CurrentArticleList.Add(sBarcode, new Article(sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment));
                            }
                            else
                            {
                                // A rejected DATA element is recorded with its 1-based position
                                // among the root's children and its XML.
                                recordsNumber++;
                                Article art = new Article();
                                art.RowNumber = recordsNumber;
                                art.EntireRow = node.OuterXml;
                                Module.Instance.ImportErrors.Add(art);
                            }

                        }
                        else
                        {
                            // Children with other names, comments included, are recorded as import
                            // errors too and advance recordsNumber.
                            recordsNumber++;
                            Article art = new Article();
                            art.RowNumber = recordsNumber;
                            art.EntireRow = node.OuterXml;
                            Module.Instance.ImportErrors.Add(art);
                        }
                    }
                    // The import fails only when no record was accepted.
                    if (validSavedRows == 0)
                    {
                        result = "Odabrani fajl ne sadrži validne zapise artikala.";
                        MessageBox.Show(result, Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        dgw.Rows.Clear();
                        return false;
                    }
                }
                catch (System.Xml.XmlException er)
                {
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat + " " + er.Message, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IndexOutOfRangeException)
                {
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show(Properties.Resources.sFileZauzet, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                return true;
            }
            else
            {
                EventLogger.WriteInfoToFile("XML fajl selektovan za citanje ne postoji.", true);
                return false;
            }
        }

        /// <summary>
        /// Reads an XML layout whose root holds Artikli elements, each with child elements instead
        /// of attributes: RedBr, BarKod, Naziv, Cena, PoreskaGrupa and Odeljenje, of which RedBr is
        /// optional. BarKod falls back to RedBr when it is empty or 0, PoreskaGrupa is shifted down
        /// by one, and measure is always 0 because no child supplies it. Root children with other
        /// names are skipped without being recorded. Accepted records fill the grid and
        /// CurrentArticleList, and rejected ones go to ImportErrors.
        /// </summary>
        public static bool ImportFromXMLGP100GenSC(ref DataGridView dgw, ref Label lab, string labVal, FileType type, string filePath, System.Globalization.NumberFormatInfo numberFormat)
        {
            dgw.Rows.Clear();
            if (File.Exists(filePath))
            {
                try
                {
                    System.Xml.XmlDocument xDoc = new System.Xml.XmlDocument();
                    xDoc.XmlResolver = null;
                    xDoc.Load(filePath);
                    string result = "OK";
                    int validSavedRows = 0;
                    int recordsNumber = 0;
                    string sBarcode = "";
                    string sName = "";
                    string sPrice = "";
                    string sVAT = "";
                    // sMeasure is never assigned from the file, so each row and each new article
                    // gets measure 0.
                    string sMeasure = "0";
                    string sDepartment = "";
                    string sInternKod = "";
                    // The found flags are reset at the start of each element. The value variables
                    // are not, so a flag is what tells whether the current element supplied a
                    // value or the text is left over from an earlier element.
                    bool barcodeExists = true;
                    bool nameItemExists = true;
                    bool vatExists = true;
                    bool itemPriceExists = true;
                    bool indexExists = true;
                    bool departmentExists = true;
                    int itemVAT;

                    foreach (System.Xml.XmlNode node in xDoc.DocumentElement.ChildNodes)
                    {
                        if (node.Name == "Artikli")
                        {
                            result = "OK";
                            try
                            {
                                barcodeExists = nameItemExists = vatExists = itemPriceExists = indexExists = departmentExists = false;
                                // Child elements with other names are ignored, and if a child
                                // appears twice, the later one's text wins.
                                foreach (System.Xml.XmlNode child in node.ChildNodes)
                                {
                                    switch (child.Name)
                                    {
                                        case "RedBr":
                                            sInternKod = child.InnerText;
                                            indexExists = true;
                                            break;
                                        case "BarKod":
                                            sBarcode = child.InnerText;
                                            barcodeExists = true;
                                            break;
                                        case "Naziv":
                                            sName = child.InnerText;
                                            nameItemExists = true;
                                            break;
                                        case "Cena":
                                            sPrice = child.InnerText;
                                            itemPriceExists = true;
                                            break;
                                        case "PoreskaGrupa":
                                            sVAT = child.InnerText;
                                            vatExists = true;
                                            break;
                                        case "Odeljenje":
                                            sDepartment = child.InnerText;
                                            departmentExists = true;
                                            break;
                                    }
                                }

                                // BarKod, Odeljenje, PoreskaGrupa, Cena and Naziv must all be
                                // present, or the record is rejected with the 2 suffix; an empty
                                // element still counts as present.
                                if (barcodeExists && departmentExists && vatExists && itemPriceExists && nameItemExists)
                                {
                                    
                                    // A missing barcode is taken from RedBr only when this element
                                    // had a RedBr with text other than empty or 0; otherwise the
                                    // record is rejected with the 1 suffix. For example, BarKod 0
                                    // with RedBr 17 gives barcode 17.
                                    if (sBarcode == "" || sBarcode == "0")
                                    {
                                        if (indexExists && sInternKod != "" && sInternKod != "0")
                                            sBarcode = sInternKod;
                                        else
                                            result = Properties.Resources.sFilePogresanFormat + " 1";
                                    }
                                    try
                                    {
                                        // The VAT group is stored one lower than in the file, so 3
                                        // becomes 2. Text that is not an integer rejects the
                                        // record with the 3 suffix, replacing any suffix set just
                                        // above.
                                        itemVAT = Convert.ToInt32(sVAT);
                                        itemVAT = itemVAT - 1;
                                        sVAT = itemVAT.ToString();
                                    }
                                    catch (Exception er)
                                    {
                                        result = Properties.Resources.sFilePogresanFormat + " 3";
                                    }
                                    

                                }
                                else
                                    result = Properties.Resources.sFilePogresanFormat + " 2";

                            }
                            catch (Exception er)
                            {
                                // An exception while the children are walked is turned into a
                                // wrong-format result carrying the element's XML.
                                result = Properties.Resources.sFilePogresanFormat + " " + node.OuterXml;
                            }
                            if (result == "OK")
                            {

                                try
                                {
                                    // The chosen barcode, from BarKod or RedBr, must parse as a
                                    // whole number; failure rejects the record whatever
                                    // StatusErrorsVisible says.
                                    long tempL = Convert.ToInt64(sBarcode);
                                }
                                catch (Exception er)
                                {
                                    result = Properties.Resources.sGreskaBarcodeDuzina + " " + node.OuterXml;
                                }

                                // The name must be 1 to 28 characters, as in the other XML
                                // imports.
                                if (sName.Length > 28 || sName.Length == 0)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = Properties.Resources.sGreskaItemDuzina + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format NameItem. ", true);
                                }

                                try
                                {
                                    // Unlike the attribute-based XML imports, the price may have
                                    // decimals here and is parsed as a double under the current
                                    // culture; zero or less always rejects the record.
                                    double temp = Convert.ToDouble(sPrice);
                                    if (temp <= 0)
                                        result = string.Format(Properties.Resources.sGreskaFormatPLC, sPrice, Properties.Resources.sCena) + " " + node.OuterXml;
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = string.Format(Properties.Resources.sGreskaFormatPLC, sPrice, Properties.Resources.sCena) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format VATItem. " + e.Message, true);
                                }

                                // The shifted VAT text is parsed again as an integer.
                                try
                                {
                                    int temp = Convert.ToInt32(sVAT);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaItemVal, sVAT, Properties.Resources.sVat) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format vat. " + e.Message, true);
                                }

                                try
                                {

                                    int temp = Convert.ToInt32(sMeasure);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaLimit16, sMeasure, Properties.Resources.sMeasure) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format measure. " + e.Message, true);
                                }

                                // Department is only tested for being an integer; no range
                                // applies.
                                try
                                {
                                    int temp = Convert.ToInt32(sDepartment);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaItemVal, sDepartment, Properties.Resources.sDepartment) + " " + node.OuterXml;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format department. " + e.Message, true);
                                }
                            }
                            if (result == "OK")
                            {
                                validSavedRows++;
                                recordsNumber++;
                                if (Module.Instance.StatusErrorsVisible)
                                    lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + validSavedRows.ToString();
                                // The price is formatted with the true flag, as the CSV article
                                // imports do, while ImportFromXMLGP100 and ImportFromXMLGP100HCPLC
                                // use false.
                                sPrice = Module.Instance.FormatPrice(sPrice, numberFormat, true);    
                                // Both branches add the same row with an empty first column; RedBr
                                // serves only as a barcode fallback and is not shown in that
                                // column.
                                if (Module.Instance.GPMode == GPMode.PrinterMode)
                                    dgw.Rows.Add("", sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment);
                                else
                                    dgw.Rows.Add("", sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment);

                                // An existing barcode only has its Description replaced; a new one
                                // gets an Article holding the shifted VAT and measure 0.
                                if (Module.Instance.CurrentArticleList.ContainsKey(sBarcode))
                                {
                                    Article art = null;
                                    Module.Instance.CurrentArticleList.TryGetValue(sBarcode, out art);
                                    if (art != null)
                                        art.Description = sName;
                                }
                                else
                                    Module.Instance.CurrentArticleList.Add(sBarcode, new Article(sName, sBarcode, sPrice, sVAT, sMeasure, sDepartment));
                            }
                            else
                            {
                                // Rejected Artikli elements are numbered by their position among
                                // Artikli elements only, because other children do not advance
                                // recordsNumber.
                                recordsNumber++;
                                Article art = new Article();
                                art.RowNumber = recordsNumber;
                                art.EntireRow = node.OuterXml;
                                Module.Instance.ImportErrors.Add(art);
                            }

                        }
                    }
                    // The import fails only when no Artikli element was accepted.
                    if (validSavedRows == 0)
                    {
                        result = "Odabrani fajl ne sadrži validne zapise artikala.";
                        MessageBox.Show(result, Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        dgw.Rows.Clear();
                        return false;
                    }
                }
                catch (System.Xml.XmlException er)
                {
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat + " " + er.Message, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IndexOutOfRangeException)
                {
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show(Properties.Resources.sFileZauzet, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                return true;
            }
            else
            {
                EventLogger.WriteInfoToFile("XML fajl selektovan za citanje ne postoji.", true);
                return false;
            }
        }

        /// <summary>
        /// Imports the same ';'-separated layout as ImportFromCSVGP100_OldBrarilor, again requiring
        /// at least seven fields, with these differences. The file is read with the StreamReader
        /// default of UTF-8 with byte order mark detection, and the name goes through EncodeToTypeB
        /// for SerbianCyrillic. A non-integer PLU rejects the line only when StatusErrorsVisible is
        /// on, and the barcode and price rules differ. Field 6 is checked as an integer up to 9 but
        /// not stored, and field 5 is not read. Bad lines are recorded in ImportErrors and skipped.
        /// </summary>
        public static bool ImportFromCSVGP100_Cyrenia(ref DataGridView dgw, ref Label lab, string labVal, FileType type, string filePath, System.Globalization.NumberFormatInfo numberFormat)
        {

            dgw.Rows.Clear();
            String line;
            bool headerSkipped = false;
            int i = 0;
            string result = "OK";
            if (File.Exists(filePath))
            {
                try
                {
                    StreamReader sr;
                    sr = new StreamReader(filePath);
                    //Continue to read until you reach end of file
                    while ((line = sr.ReadLine()) != null)
                    {
                        if (headerSkipped)
                        {
                            // i counts each data line after the header, and it becomes the
                            // RowNumber of a recorded error.
                            i++;
                            result = "OK";
                            line = line.Replace("\"", "");
                            string[] separators = { ";" };
                            string[] arrItem = line.Split(separators, StringSplitOptions.None);
                            string sBarcode = "";
                            if (arrItem.Length > 6)
                            {
                                int tempInt = 1;
                                // The name is turned into code page 1250 bytes and replaced by
                                // EncodeToTypeB's result for SerbianCyrillic; the 28-character
                                // limit applies to that result.
                                byte[] bytes = Encoding.GetEncoding(1250).GetBytes(arrItem[1]);
                                arrItem[1] = HARCodeTable.EncodeToTypeB(bytes,CodeType.SerbianCyrillic);
                                try
                                {
                                    // tempInt is reused by the later checks and carries no flag
                                    // here, since the barcode fallback below does not depend on
                                    // it.
                                    tempInt = Convert.ToInt32(arrItem[0]);
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = string.Format(Properties.Resources.sGreskaFormatPLC, arrItem[0], Properties.Resources.sPLU);
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format PLUItem. " + e.Message, true);
                                }
                                if (arrItem[1].Length > 28 || arrItem[1].Length == 0)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = Properties.Resources.sGreskaItemDuzina;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format NameItem. ", true);
                                }
                                try
                                {
                                    // VAT is kept as in the file, with 0 to 8 accepted.
                                    // ImportFromCSVGP100_OldBrarilor shifts it down by one
                                    // instead.
                                    tempInt = Convert.ToInt32(arrItem[2]);
                                    if (tempInt >= 9)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaItemVal, arrItem[2], Properties.Resources.sVrednost);
                                        }
                                        EventLogger.WriteInfoToFile("Neispravna vrednost VATItem. ", true);
                                    }
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[2], Properties.Resources.sVrednost);
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format VATItem. " + e.Message, true);
                                }
                                // A barcode longer than 13 characters is flagged only when
                                // StatusErrorsVisible is on.
                                if (arrItem[3].Length > 13)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = Properties.Resources.sGreskaBarcodeDuzina;
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format BarcodeItem. ", true);
                                }
                                // Field 3 is used as written whenever it parses as a number, zero
                                // included, so 0 is stored as barcode 0. Only text that does not
                                // parse, such as an empty field, makes field 0 the barcode,
                                // whether or not field 0 is an integer.
                                try
                                {
                                    double tempD = Convert.ToDouble(arrItem[3]);
                                    sBarcode = arrItem[3];                                  
                                }
                                catch (Exception e)
                                {
                                    sBarcode = arrItem[0];
                                }
                                try
                                {
                                    // The price must be below 1,000,000; zero and negative prices
                                    // pass here, unlike in ImportFromCSVGP100_OldBrarilor.
                                    double tempD = Convert.ToDouble(arrItem[4]);
                                    if (tempD >= 1000000)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaItemPrice, arrItem[4], Properties.Resources.sCena);
                                        }
                                        EventLogger.WriteInfoToFile("Neispravna vrednost PriceItem. ", true);
                                    }
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[4], Properties.Resources.sCena);
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format PriceItem. " + e.Message, true);
                                }
                                // Field 6 must be an integer up to 9, but it is not stored: the
                                // row's last two columns are fixed at 0.
                                try
                                {
                                    tempInt = Convert.ToInt32(arrItem[6]);
                                    if (tempInt > 9)
                                    {
                                        if (Module.Instance.StatusErrorsVisible)
                                        {
                                            result = String.Format(Properties.Resources.sGreskaItemVal, arrItem[6], Properties.Resources.sStand);
                                        }
                                        EventLogger.WriteInfoToFile("Neispravna vrednost StandItem. ", true);
                                    }
                                }
                                catch (Exception e)
                                {
                                    if (Module.Instance.StatusErrorsVisible)
                                    {
                                        result = String.Format(Properties.Resources.sGreskaFormatPLC, arrItem[6], Properties.Resources.sStand);
                                    }
                                    EventLogger.WriteInfoToFile("Neispravan format StandItem. " + e.Message, true);
                                }
                                if (result == "OK")
                                {
                                    // The label is updated only when StatusErrorsVisible is on,
                                    // and it shows the line's position among data lines.
                                    if (Module.Instance.StatusErrorsVisible)
                                        lab.Text = labVal + " -> " + Properties.Resources.sBrojProcitanih + i.ToString();
                                    string sName = arrItem[1];
                                    string sPrice = Module.Instance.FormatPrice(arrItem[4], numberFormat, true);
                                    // The grid row is added before the dictionary merge; VAT goes
                                    // in as read from the file.
                                    dgw.Rows.Add("", sName, sBarcode, sPrice, arrItem[2], "0", "0");
                                    // An existing barcode only has its Description replaced by the
                                    // imported name; a new one gets an Article with measure and
                                    // department 0.
                                    if (Module.Instance.CurrentArticleList.ContainsKey(sBarcode))
                                    {
                                        Article art = null;
                                        Module.Instance.CurrentArticleList.TryGetValue(sBarcode, out art);
                                        if (art != null)
                                            art.Description = sName;
                                    }
                                    else
                                        Module.Instance.CurrentArticleList.Add(sBarcode, new Article(sName, sBarcode, sPrice, arrItem[2], "0", "0"));
                                }
                                else
                                {
                                    // Blank or whitespace-only lines are dropped without being
                                    // recorded, but they still advance i.
                                    if (line.Trim() != "")
                                    {
                                        Article art = new Article();
                                        art.RowNumber = i;
                                        art.EntireRow = line;
                                        Module.Instance.ImportErrors.Add(art);
                                    }
                                }
                            }
                            else
                            {
                                if (line.Trim() != "")
                                {
                                    Article art = new Article();
                                    art.RowNumber = i;
                                    art.EntireRow = line;
                                    Module.Instance.ImportErrors.Add(art);
                                }
                            }
                        }
                        else
                            headerSkipped = true;
                    }

                    //close the file
                    sr.Close();
                    sr.Dispose();

                    // If the grid has no rows after the whole file, the error message is shown and
                    // false returned; ImportErrors keeps whatever was recorded.
                    if (dgw.Rows.Count == 0)
                    {
                        result = "Odabrani fajl ne sadrži validne zapise artikala.";
                        MessageBox.Show(result, Properties.Resources.sGreska, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        dgw.Rows.Clear();
                        return false;
                    }
                }
                catch (System.IndexOutOfRangeException)
                {
                    // Only index-out-of-range and I/O errors are handled here; other exceptions
                    // reach the caller.
                    MessageBox.Show(Properties.Resources.sFilePogresanFormat, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                catch (System.IO.IOException)
                {
                    MessageBox.Show(Properties.Resources.sFileZauzet, Properties.Resources.sUpozorenje, System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
                    return false;
                }
                return true;

            }
            else
            {
                EventLogger.WriteInfoToFile("CSV fajl selektovan za citanje ne postoji.", true);
                return false;
            }


        }


    }
}
