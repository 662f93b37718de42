/*
 * Edits the register's eight advertisement lines and eight header lines in two fixed grids, and
 * moves them to and from a GP100 register over the shared serial link. The base class's menu items
 * call ReadAll or ReadSelected to send a read, and WriteAll or WriteSelected to pack a grid with
 * BuildFrame and send it. Send only starts the request. The reply comes back through the
 * overridden response handlers, which use Invoke to fill the matching grid or set the caption on
 * the UI thread. Row order is line order in both directions, so each grid holds exactly eight
 * unsortable rows.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using EleCasRegCom;
using GP100 = EleCasRegCom.GP100;

namespace ECR.Containers
{
    /// <summary>
    /// GP100 advertisement lines (left grid) and header lines (right grid): 8 lines each, a flag
    /// ("B", "R" or "F", as the library reads the flag byte) and 18 characters of text. Both are
    /// written back in the layout the read returns: per line the flag byte and the text; the
    /// advertisement frame carries one leading byte more.
    /// </summary>
    public class ContainerAdvertisement : ContainerBase
    {
        private DataGridView dataGridView1;
        private DataGridView dataGridView2;
        private DataGridViewTextBoxColumn Flag1;
        private DataGridViewTextBoxColumn Text1;
        private DataGridViewTextBoxColumn Flag2;
        private DataGridViewTextBoxColumn Text2;
        private System.ComponentModel.IContainer components = null;

        public ContainerAdvertisement()
        {
            InitializeComponent();
            label1.Text += ECR.Properties.Resources.sReklamnePoruke;
            Localization();
            CustomizeButtons();
        }

        private void Localization()
        {
            dataGridView1.Columns[0].HeaderText = "";
            dataGridView1.Columns[1].HeaderText = ECR.Properties.Resources.sReklamnaPoruka;
            dataGridView2.Columns[0].HeaderText = "";
            dataGridView2.Columns[1].HeaderText = ECR.Properties.Resources.sHeader;
            // The eight rows per grid are added once here, and users cannot add or delete rows.
            // That keeps BuildFrame's 8 × 19 byte body and the reply handler's Rows[0..7] indexing
            // in range.
            for (int i = 0; i < 8; i++)
            {
                dataGridView1.Rows.Add("F", "");
                dataGridView2.Rows.Add("F", "");
            }
        }

        /// <summary>
        /// splitButton1 reads, splitButton2 writes; the first item of each is the advertisement,
        /// the second the header.
        /// </summary>
        private void CustomizeButtons()
        {
            splitButton1.Text = ECR.Properties.Resources.sProcitaj;
            readArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sReklamnePoruke;
            writeArticlesToolStripMenuItem.Text = ECR.Properties.Resources.sHeader;
            witeAllToolStripMenuItem.Text = ECR.Properties.Resources.sReklamnePoruke;
            writeSelToolStripMenuItem.Text = ECR.Properties.Resources.sHeader;
            splitButton3.Visible = false;
            button7.Visible = false;
            button8.Visible = false;
        }

        /// <summary>
        /// Sends one request; the reply comes back through the response events.
        /// </summary>
        private void Send(byte[] command, CommandType type, string action)
        {
            if (Module.Instance.SerialPort.IsOpen)
            {
                Cursor = Cursors.WaitCursor;
                try
                {
                    label1.Text = ECR.Properties.Resources.sReklamnePoruke + " -> " + action;
                    // If the register is busy, the cancel button stays hidden. Any other status
                    // stores the caption that button9_Click in the base restores, and shows the
                    // cancel button. The cursor is reset as soon as this call returns, not when
                    // the reply arrives.
                    if (Module.Instance.CommunicationObject.SendReadNewSP(command, type) != Status.ECRBusy)
                    {
                        Module.Instance.LastLabelText = ECR.Properties.Resources.sReklamnePoruke;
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

        /// <summary>
        /// Builds the write frame: 02, N, the command, the leading bytes, then per grid row the
        /// flag byte ('?' for B, 127 for R, a space for F) and the text padded or cut to 18
        /// characters, then the checksum.
        /// </summary>
        private byte[] BuildFrame(DataGridView grid, byte command, byte[] leading)
        {
            // The frame holds a start byte, a length byte, the command, the leading bytes, 8 rows
            // of 19 bytes and 2 checksum bytes. With the one advertisement leading byte that is 5
            // + 1 + 152 = 158; for the header it is 5 + 0 + 152 = 157.
            byte[] frame = new byte[5 + leading.Length + 8 * 19];
            // The length byte counts everything except the start byte, itself and the two checksum
            // bytes: 154 for the advertisement, 153 for the header.
            frame[1] = (byte)(frame.Length - 4);
            frame[2] = command;
            Array.Copy(leading, 0, frame, 3, leading.Length);
            int index = 3 + leading.Length;
            foreach (DataGridViewRow row in grid.Rows)
            {
                string flag = Convert.ToString(row.Cells[0].Value);
                // Any flag other than exactly "B" or "R" is sent as a space. That includes
                // lowercase, empty or null values, since Convert.ToString gives "" for null.
                frame[index] = flag == "B" ? (byte)'?' : flag == "R" ? (byte)127 : (byte)' ';
                string text = Convert.ToString(row.Cells[1].Value);
                // For example, "SALE" gets 14 spaces to reach 18 characters. A 25-character value
                // keeps its first 18; such a value can come from a read, because MaxInputLength
                // only limits typing.
                if (text.Length < 18)
                {
                    for (; text.Length < 18; text += " ") ;
                }
                else if (text.Length > 18)
                    text = text.Substring(0, 18);
                Array.Copy(HARCodeTable.DecodeGp100Bytes(text), 0, frame, index + 1, 18);
                index += 19;
            }
            // The checksum is taken while byte 0 and the two trailing bytes are still zero.
            // Setting the start byte before this call would change the bytes GetGP100CRC receives.
            byte[] crcc = CRCalculator.GetGP100CRC(frame);
            frame[0] = 2;
            frame[frame.Length - 2] = crcc[0];
            frame[frame.Length - 1] = crcc[1];
            return frame;
        }

        protected override void ReadAll()
        {
            Send(GP100.CommandBytes.READ_ADVERTISEMENT, CommandType.ReadAdvertisement, ECR.Properties.Resources.sCitanje);
        }

        protected override void ReadSelected()
        {
            Send(GP100.CommandBytes.READ_HEADER, CommandType.ReadHeader, ECR.Properties.Resources.sCitanje);
        }

        protected override void WriteAll()
        {
            // The single zero leading byte becomes frame[3]. The advertisement lines therefore
            // start at index 4, while the header lines written by WriteSelected start at 3.
            Send(BuildFrame(dataGridView1, (byte)GP100.CommandList.ProgramAdvertisementMessage, new byte[] { 0 }), CommandType.WriteAdvertisement, ECR.Properties.Resources.sUpis);
        }

        protected override void WriteSelected()
        {
            Send(BuildFrame(dataGridView2, (byte)GP100.CommandList.ProgramHeader, new byte[0]), CommandType.WriteHeader, ECR.Properties.Resources.sUpis);
        }

        /// <summary>
        /// A read gives 8 "flag;text" lines, or a single status name (for example
        /// "AdvertisementNotDefined"), which is shown and leaves the grid as it was.
        /// </summary>
        protected override void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e)
        {
            // Every open screen gets every reply from the shared communication object, so only the
            // two reads are handled here.
            if (e.CommandType == CommandType.ReadAdvertisement || e.CommandType == CommandType.ReadHeader)
            {
                try
                {
                    // Invoke runs the body on the UI thread and waits for it. It throws
                    // InvalidOperationException when the control has no window handle, for example
                    // after it is closed, and that reply is then dropped.
                    this.Invoke((MethodInvoker)(() =>
                    {
                        button9.Visible = false;
                        DataGridView grid = e.CommandType == CommandType.ReadAdvertisement ? dataGridView1 : dataGridView2;
                        string caption = e.CommandType == CommandType.ReadAdvertisement ? ECR.Properties.Resources.sReklamnePoruke : ECR.Properties.Resources.sHeader;
                        if (e.RecievedStrings.Count == 8)
                        {
                            for (int i = 0; i < 8; i++)
                            {
                                // The split stops at the first ';', so a ';' inside the text stays
                                // in the text: "B;A;B" gives flag "B" and text "A;B".
                                string[] line = e.RecievedStrings[i].Split(new char[] { ';' }, 2);
                                grid.Rows[i].Cells[0].Value = line[0];
                                grid.Rows[i].Cells[1].Value = line[1];
                            }
                            label1.Text = caption + " -> " + ECR.Properties.Resources.sCitanjeUspesno;
                        }
                        else
                            label1.Text = caption + " -> " + string.Join(" ", e.RecievedStrings.ToArray());
                    }));
                }
                catch (InvalidOperationException)
                {
                }
            }
        }

        protected override void CommunicationObject_ResponseRecived(object sender, RREventArgs e)
        {
            // Only the two writes are handled. A reply of exactly "OK" counts as success; anything
            // else is appended to the failure text.
            if (e.CommandType == CommandType.WriteAdvertisement || e.CommandType == CommandType.WriteHeader)
            {
                try
                {
                    this.Invoke((MethodInvoker)(() =>
                    {
                        button9.Visible = false;
                        string caption = e.CommandType == CommandType.WriteAdvertisement ? ECR.Properties.Resources.sReklamnePoruke : ECR.Properties.Resources.sHeader;
                        if (e.RecievedString == "OK")
                            label1.Text = caption + " -> " + ECR.Properties.Resources.sUpisUspesan;
                        else
                            label1.Text = caption + " -> " + ECR.Properties.Resources.sUpisNeUspesan + " " + e.RecievedString;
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

        /// <summary>
        /// Both grids share one alternating-row style and sit side by side under the caption. Their
        /// columns cannot be sorted and their input limits (1 flag character, 18 text characters)
        /// match the frame layout, so row i always stays line i.
        /// </summary>
        private void InitializeComponent()
        {
            DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
            this.dataGridView1 = new DataGridView();
            this.dataGridView2 = new DataGridView();
            this.Flag1 = new DataGridViewTextBoxColumn();
            this.Text1 = new DataGridViewTextBoxColumn();
            this.Flag2 = new DataGridViewTextBoxColumn();
            this.Text2 = new DataGridViewTextBoxColumn();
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
                this.Flag1,
                this.Text1});
            this.dataGridView1.Location = new Point(3, 26);
            this.dataGridView1.Name = "dataGridView1";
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
                this.Flag2,
                this.Text2});
            this.dataGridView2.Location = new Point(371, 26);
            this.dataGridView2.Name = "dataGridView2";
            this.dataGridView2.RowHeadersWidth = 25;
            this.dataGridView2.Size = new Size(362, 370);
            this.dataGridView2.TabIndex = 10;
            // 
            // Flag1, Flag2
            // 
            this.Flag1.MaxInputLength = 1;
            this.Flag1.Name = "Flag1";
            this.Flag1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Flag1.Width = 30;
            this.Flag2.MaxInputLength = 1;
            this.Flag2.Name = "Flag2";
            this.Flag2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Flag2.Width = 30;
            // 
            // Text1, Text2
            // 
            this.Text1.MaxInputLength = 18;
            this.Text1.Name = "Text1";
            this.Text1.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Text1.Width = 280;
            this.Text2.MaxInputLength = 18;
            this.Text2.Name = "Text2";
            this.Text2.SortMode = DataGridViewColumnSortMode.NotSortable;
            this.Text2.Width = 280;
            // 
            // ContainerAdvertisement
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.dataGridView2);
            this.Name = "ContainerAdvertisement";
            ((ISupportInitialize)(this.dataGridView1)).EndInit();
            ((ISupportInitialize)(this.dataGridView2)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
