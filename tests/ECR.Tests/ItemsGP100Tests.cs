/*
 * Drives the GP100 articles screen, hosted in a fresh Form, against a SimulatedRegister, and runs
 * most theories once per record layout. Open starts the register, connects it and sets
 * Module.Instance.GPMode before ShowScreen builds the screen, so each test must open before it
 * touches the grid. Commands start from menu items, and each helper then waits until button9 hides
 * before asserting on the grid rows and the label1 caption. Import and Answer<T> answer the modal
 * ImportDetails and fImportErrors forms from a background thread while the button7 click blocks.
 * Dispose releases the form, the register and the temporary folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using ECR.Containers;
using EleCasRegCom;
using Shared;
using Xunit;
using R = ECR.Properties.Resources;

namespace ECR.Tests
{
    /// <summary>
    /// The GP100 articles screen against the simulated GP100 register, in both record layouts:
    /// status word 0x1B0 (printer mode, 48-byte records) and 0x1A0 (ECR mode, 42-byte records).
    /// The register is seeded with 12 articles HLEB, MLEKO 1L, … priced 11.50, 23.00, ….
    /// </summary>
    public class ItemsGP100Tests : IDisposable
    {
        /// <summary>
        /// Stays null until Open or the DP500 test sets it, which is why Dispose checks it.
        /// </summary>
        private SimulatedRegister register;
        private Form host;
        private ContainerItemsGP100 screen;
        private DataGridView grid;
        /// <summary>
        /// A folder unique to this test instance under the temp path; ShowScreen creates it, and it
        /// holds the import and export files until Dispose deletes it with its contents.
        /// </summary>
        private string dir = Path.Combine(Path.GetTempPath(), "itemsgp100-" + Guid.NewGuid().ToString("N"));

        private void Open(int statusWord)
        {
            // The status word goes to the simulator as hex text: 0x1B0 (432) becomes "0x1B0"
            // through ToString("X").
            register = new SimulatedRegister("GP100", "--status-word", "0x" + statusWord.ToString("X"));
            RegisterPort.OpenConnected(register);
            // As ConnectToECR sets it from the device status word.
            Module.Instance.GPMode = statusWord >= 0x1B0 ? GPMode.PrinterMode : GPMode.ECRMode;
            ShowScreen();
        }

        private void ShowScreen()
        {
            // Cleared before the screen is built, so MessageBoxes.Shown holds only what this test
            // raises.
            MessageBoxes.Clear();
            Directory.CreateDirectory(dir);
            host = new Form();
            screen = new ContainerItemsGP100();
            host.Controls.Add(screen);
            host.Show();
            grid = Ui.Get<DataGridView>(screen, "dataGridView1");
        }

        public void Dispose()
        {
            // The form goes first, then the register, then the folder and every file written into
            // it.
            if (host != null)
                host.Dispose();
            if (register != null)
                register.Dispose();
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private void Click(string item)
        {
            Ui.Get<ToolStripItem>(screen, item).PerformClick();
            // If the wait fails, the label1 caption becomes the assertion message, which shows how
            // far the command got.
            Assert.True(Wait.Until(() => !Ui.Get<Button>(screen, "button9").Visible), Label);
        }

        private void Select(params int[] rows)
        {
            // Clearing first leaves only the listed rows selected, and the selected-row commands
            // act on exactly those.
            grid.ClearSelection();
            foreach (int i in rows)
                grid.Rows[i].Selected = true;
        }

        private string[] Row(int i)
        {
            Ui.Draw(screen);
            // Convert.ToString turns a null cell into "", so an empty internal code compares equal
            // to "".
            return grid.Rows[i].Cells.Cast<DataGridViewCell>().Select(c => Convert.ToString(c.Value)).ToArray();
        }

        private string Label
        {
            get { return Ui.Get<Label>(screen, "label1").Text; }
        }

        /// <summary>
        /// 12 seeded articles plus the grid's new-row line make 13 rows. Only the printer layout
        /// gives MLEKO 1L an internal code ("2"), and the caption reports the count as " 12. ".
        /// </summary>
        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void ReadAllReadsEveryPage(int statusWord)
        {
            Open(statusWord);
            Click("readArticlesToolStripMenuItem");

            Assert.Equal(13, grid.Rows.Count);
            Assert.Equal(new[] { statusWord >= 0x1B0 ? "2" : "", "MLEKO 1L", "8600000000002", "23.00", "3", "1", "2" }, Row(1));
            Assert.Contains(" 12. ", Label);
        }

        /// <summary>Typed rows: an article with an internal code and no barcode above one the
        /// register holds (JOGURT).</summary>
        private void TypeTwoArticles()
        {
            grid.Rows.Add("7", "BUREK", null, "250.00", "3", "0", "2");
            grid.Rows.Add(null, "X", "8600000000003", "1.00", "3", "0", "2");
            // Only the JOGURT row is selected, so the BUREK row above it stays as typed.
            Select(1);
        }

        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void ReadSelectedRefreshesTheSelectedRows(int statusWord)
        {
            Open(statusWord);
            TypeTwoArticles();
            // This item refreshes the selected rows from the register by barcode, so the typed
            // name "X" in row 1 becomes JOGURT and the barcode stays.
            Click("writeArticlesToolStripMenuItem");
            Assert.Equal(new[] { "JOGURT", "8600000000003" }, Row(1).Skip(1).Take(2));

            Click("readArticlesToolStripMenuItem");
            // After a full read, the two local edits are overwritten by the selected-row refresh:
            // row 2 gets JOGURT back, row 3 gets 46.00, and the caption counts 2 rows.
            grid.Rows[2].Cells[1].Value = "X";
            grid.Rows[3].Cells[3].Value = "1.00";
            Select(2, 3);
            Click("writeArticlesToolStripMenuItem");

            Assert.Equal("JOGURT", grid.Rows[2].Cells[1].Value);
            Assert.Equal("46.00", grid.Rows[3].Cells[3].Value);
            Assert.Contains(" 2. ", Label);
        }

        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void WriteAllAndWriteSelectedReadBack(int statusWord)
        {
            Open(statusWord);
            Click("readArticlesToolStripMenuItem");
            grid.Rows[0].Cells[1].Value = "HLEB BELI";
            grid.Rows[11].Cells[3].Value = "99.90";
            // Writing all sends the 12 read rows; writing selected then sends only row 4. The
            // final read proves all three edits reached the register.
            Click("witeAllToolStripMenuItem");
            Assert.Contains(" 12. ", Label);
            grid.Rows[4].Cells[1].Value = "JAJA 30";
            Select(4);
            Click("writeSelToolStripMenuItem");
            Assert.Contains(" 1. ", Label);

            Click("readArticlesToolStripMenuItem");
            Assert.Equal(13, grid.Rows.Count);
            Assert.Equal("HLEB BELI", grid.Rows[0].Cells[1].Value);
            Assert.Equal("JAJA 30", grid.Rows[4].Cells[1].Value);
            Assert.Equal("99.90", grid.Rows[11].Cells[3].Value);
        }

        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void DeleteSelectedThenDeleteAll(int statusWord)
        {
            Open(statusWord);
            // JOGURT goes; an article the register does not hold stays, and no success is shown.
            TypeTwoArticles();
            DeleteSelected();
            Assert.Equal(new[] { R.sBrisanjeArtikala }, MessageBoxes.Shown);
            // BUREK now carries a barcode the register does not hold. Deleting it raises no
            // success box, and its row stays in the grid while the JOGURT row is gone.
            grid.Rows[0].Cells[2].Value = "8600000000099";
            Select(0);
            MessageBoxes.Clear();
            DeleteSelected();
            Assert.DoesNotContain(R.sBrisanjeArtikala, MessageBoxes.Shown);
            Assert.Equal(new[] { "BUREK" }, grid.Rows.Cast<DataGridViewRow>().Where(r => !r.IsNewRow).Select(r => Row(r.Index)[1]));

            Click("readArticlesToolStripMenuItem");
            // Rows 0 and 4 are HLEB and KAFA 200G. With JOGURT already deleted, 12 − 3 = 9
            // articles remain, and the new-row line makes 10.
            Select(0, 4);
            DeleteSelected();
            Click("readArticlesToolStripMenuItem");
            Assert.Equal(10, grid.Rows.Count);
            Assert.DoesNotContain(grid.Rows.Cast<DataGridViewRow>(), r => (string)r.Cells[1].Value == "HLEB" || (string)r.Cells[1].Value == "JOGURT" || (string)r.Cells[1].Value == "KAFA 200G");

            MessageBoxes.Clear();
            // After deleting all, the read leaves only the new-row line.
            Click("delAllToolStripMenuItem");
            Assert.Equal(new[] { R.sBrisanjeArtikala }, MessageBoxes.Shown);
            Click("readArticlesToolStripMenuItem");
            Assert.Equal(1, grid.Rows.Count);
        }

        [Theory]
        [InlineData("GP100", 0x1B0, "<OBJ><PLU Bar=\"8600000000101\" Des=\"BUREK\" Pr=\"25000\" V=\"3\" M=\"0\" D=\"2\" IK=\"7\">0</PLU><PLU Bar=\"8600000000102\" Des=\"PITA\" Pr=\"0\" V=\"3\" M=\"0\" D=\"2\">0</PLU></OBJ>")]
        [InlineData("GP100", 0x1A0, "<OBJ><PLU Bar=\"8600000000101\" Des=\"BUREK\" Pr=\"25000\" V=\"3\" M=\"0\" D=\"2\">0</PLU><PLU Bar=\"8600000000102\" Des=\"PITA\" Pr=\"0\" V=\"3\" M=\"0\" D=\"2\">0</PLU></OBJ>")]
        [InlineData("Gold", 0x1A0, "PLU;Naziv;PDV;Barkod;Cena;Kolicina;Grupa\n101;BUREK;4;8600000000101;250.00;0;0\nX;PITA;4;8600000000102;120.00;0;0\n")]
        [InlineData("GenSC", 0x1B0, "<ROOT><Artikli><BarKod>8600000000101</BarKod><Naziv>BUREK</Naziv><Cena>250.00</Cena><PoreskaGrupa>4</PoreskaGrupa><Odeljenje>2</Odeljenje></Artikli><Artikli><BarKod>8600000000102</BarKod><Naziv>PITA</Naziv><Cena>120.00</Cena><PoreskaGrupa>4</PoreskaGrupa></Artikli></ROOT>")]
        [InlineData("HCPLC", 0x1A0, "<ROOT><DATA PLU=\"8600000000101\" DESC=\"BUREK\" PRC=\"25000\" VAT=\"3\" MES=\"0\" DEP=\"2\"/><DATA PLU=\"8600000000102\" DESC=\"PITA\" PRC=\"0\" VAT=\"3\" MES=\"0\" DEP=\"2\"/></ROOT>")]
        public void ImportListsTheBadRow(string format, int statusWord, string content)
        {
            Open(statusWord);
            // Only the Gold format is read from a .csv file; the other formats use .xml.
            string file = Path.Combine(dir, format == "Gold" ? "artikli.csv" : "artikli.xml");
            File.WriteAllText(file, content);
            string[] errors = Import(format, file);

            // In every format the BUREK record is imported and the PITA record is refused. That
            // leaves one data row plus the new-row line. Only the GP100 printer-mode file has an
            // IK attribute, so only that case gets internal code "7".
            Assert.Equal(2, grid.Rows.Count);
            Assert.Equal(new[] { format == "GP100" && statusWord >= 0x1B0 ? "7" : "", "BUREK", "8600000000101", "250.00", "3", "0", format == "Gold" ? "0" : "2" }, Row(0));
            Assert.Equal(1, errors.Length);
            // Each error line is "row;text". PITA is the second record, so its line starts with
            // "2;".
            Assert.StartsWith("2;", errors[0]);
            Assert.Contains("PITA", errors[0]);
        }

        [Theory, InlineData(0x1B0), InlineData(0x1A0)]
        public void ExportReadsBackByTheGP100Import(int statusWord)
        {
            Open(statusWord);
            Click("readArticlesToolStripMenuItem");
            // The 12 read rows are snapshotted to compare against after the export is imported
            // back.
            string[][] read = Enumerable.Range(0, 12).Select(Row).ToArray();
            string file = Path.Combine(dir, "izvoz.xml");
            FileDialogs.Answer(file, () => Ui.Get<Button>(screen, "button8").PerformClick());
            Assert.Contains(R.sExportToXMLOK, MessageBoxes.Shown);
            // The price is written in hundredths: 23.00 becomes Pr="2300". IK appears only in the
            // printer layout.
            Assert.Contains("<PLU Bar=\"8600000000002\" Des=\"MLEKO 1L\" Pr=\"2300\" V=\"3\" M=\"1\" D=\"2\" " + (statusWord >= 0x1B0 ? "IK=\"2\" " : "") + ">0</PLU>", File.ReadAllText(file));

            grid.Rows.Clear();
            Assert.Empty(Import("GP100", file));
            Assert.Contains(R.sImportFromXMLOK, MessageBoxes.Shown);
            // Count − 1 skips the new-row line, so the re-imported rows must equal the snapshot
            // one for one.
            Assert.Equal(read, Enumerable.Range(0, grid.Rows.Count - 1).Select(Row).ToArray());
        }

        /// <summary>Imports the file through button7 as a user does: the format chosen in
        /// ImportDetails, the file in the open dialog; returns "row;text" of the rows fImportErrors
        /// lists (empty when it does not show).</summary>
        private string[] Import(string format, string file)
        {
            // Stays empty unless the fImportErrors watcher sees that form and fills it.
            string[] errors = new string[0];
            // The wrappers nest outward from the button7 click: the file dialog answer, then the
            // ImportDetails watcher, then the fImportErrors watcher. Every watcher is therefore
            // running before the click opens the first dialog.
            FileDialogs.Answer(file, () =>
                Answer<ImportDetails>(f =>
                {
                    // The radio number is the format's position plus one: GP100 is radioButton1,
                    // Gold 2, GenSC 3, HCPLC 4.
                    Ui.Get<RadioButton>(f, "radioButton" + (Array.IndexOf(new[] { "GP100", "Gold", "GenSC", "HCPLC" }, format) + 1)).Checked = true;
                    Ui.Get<Button>(f, "button1").PerformClick();
                }, () =>
                Answer<fImportErrors>(f =>
                {
                    // Cell 0 holds the row number and cell 1 the text, read before button1 closes
                    // the form.
                    errors = Ui.Get<DataGridView>(f, "dataGridView1").Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + ";" + r.Cells[1].Value).ToArray();
                    Ui.Get<Button>(f, "button1").PerformClick();
                }, () =>
                Ui.Get<Button>(screen, "button7").PerformClick())));
            return errors;
        }

        /// <summary>Runs action; when a T form shows meanwhile, answers it on its own thread.</summary>
        private static void Answer<T>(Action<T> answer, Action action) where T : Form
        {
            // Set in finally, so the watcher stops when the action returns, whether or not a T
            // form appeared.
            bool done = false;
            Thread watcher = new Thread(() =>
            {
                while (!done)
                {
                    // Polls every 30 ms.
                    Thread.Sleep(30);
                    T form = null;
                    try
                    {
                        // Application.OpenForms can change while another thread enumerates it. The
                        // resulting InvalidOperationException is ignored, and the next poll
                        // retries.
                        form = Application.OpenForms.OfType<T>().FirstOrDefault();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                    // Waiting for a visible form with a created handle gives Invoke a window to
                    // marshal the answer to.
                    if (form != null && form.Visible && form.IsHandleCreated)
                    {
                        // The answer runs on the form's thread while the watcher waits; then the
                        // watcher returns, so only the first T form is answered.
                        form.Invoke((MethodInvoker)(() => answer(form)));
                        return;
                    }
                }
            });
            // A background thread cannot keep the test process alive if it never finds its form.
            watcher.IsBackground = true;
            watcher.Start();
            try
            {
                action();
            }
            finally
            {
                done = true;
                // Join makes the caller continue only after any answer has finished.
                watcher.Join();
            }
        }

        /// <summary>
        /// One character over each layout's name limit: 33 is refused in printer mode, 29 in ECR
        /// mode, each with its own message.
        /// </summary>
        [Theory, InlineData(0x1B0, 33), InlineData(0x1A0, 29)]
        public void CellValidationRefusesALongNameAndABadPrice(int statusWord, int tooLong)
        {
            Open(statusWord);
            Click("readArticlesToolStripMenuItem");

            Assert.False(Edit(0, 1, new string('A', tooLong)));
            Assert.Equal(statusWord >= 0x1B0 ? R.sGreskaOperatorDuzinaNazivaItema32 : R.sGreskaOperatorDuzinaNazivaItema28, MessageBoxes.Shown.Single());
            // A new article: its name, then a price the grid checks as typed.
            Assert.True(Edit(12, 1, "BUREK"));
            Assert.False(Edit(12, 3, "12a"));
            Assert.Equal(string.Format(R.sGreskaPrice, "12a", R.sCena), MessageBoxes.Shown.Single());
            // Cancelling the refused edit leaves row 0's name as read.
            grid.CancelEdit();
            Assert.Equal("HLEB", grid.Rows[0].Cells[1].Value);

            // A filled row: the typed price is checked, and "410,5" is kept as "410.5" and written.
            Assert.False(Edit(1, 3, "12a"));
            Assert.Equal(string.Format(R.sGreskaPrice, "12a", R.sCena), MessageBoxes.Shown.Single());
            Assert.True(Edit(1, 3, "410,5"));
            Assert.Equal("410.5", grid.Rows[1].Cells[3].Value);
            // The half-typed new article in row 12 is removed before the write, so only row 1 is
            // selected and sent.
            grid.Rows.RemoveAt(12);
            Select(1);
            Click("writeSelToolStripMenuItem");
            Click("readArticlesToolStripMenuItem");
            // The comma decimal kept as "410.5" comes back from the register as "410.50".
            Assert.Equal("410.50", Row(1)[3]);
        }

        private void DeleteSelected()
        {
            // Its menu item is hidden (CustomizeButtons); the screen offers the job through the handler.
            Ui.Call(screen, "DeleteSeleted");
            // Waits the same way Click does; the label1 caption is the failure message.
            Assert.True(Wait.Until(() => !Ui.Get<Button>(screen, "button9").Visible), Label);
        }

        private bool Edit(int row, int column, string text)
        {
            // True when the grid accepts the typed text; false when validation refuses it and
            // shows a box.
            return Ui.Type(grid, row, column, text);
        }

        [Fact]
        public void DeleteByNumbersSendsOnlyTheNumbers()
        {
            // Line-protocol models delete PLU 1..2100 (PLU size 0) one by one from splitButton3.
            register = new SimulatedRegister("DP500");
            RegisterPort.OpenConnected(register);
            // With PLU size 0 the delete runs over PLU 1 to 2100, as the comment above says.
            Module.Instance.PluSize = 0;
            Module.Instance.CustomList.Add("1;PERA;1");     // as an earlier operators write leaves it
            ShowScreen();
            Ui.Get<Button>(screen, "splitButton3").PerformClick();

            // The list is exactly "1" to "2100", and the leftover "1;PERA;1" is gone, so the
            // command replaces the list rather than appending to it.
            Assert.Equal(Enumerable.Range(1, 2100).Select(n => n.ToString()), Module.Instance.CustomList);
            // button9 is pressed right after the check, without waiting for the deletes to finish.
            Ui.Get<Button>(screen, "button9").PerformClick();
        }
    }
}
