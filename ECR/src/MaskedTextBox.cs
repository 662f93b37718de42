/*
 * A TextBox that reformats its text into a grouped two-decimal number after each key release and
 * puts the caret back near where the user was typing. KeyUp records the caret, trims stray
 * separators, converts and reformats the value, then picks a caret position by comparing the new
 * length with the length after the previous key. prevText and prevLen carry that state. TextValue
 * hands callers the text with commas removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ECR
{
    public class MaskedTextBox : TextBox
    {
        private string prevText = "";
        private int prevIndex = 0;
        private int prevLen = 0;

        private System.ComponentModel.IContainer components = null;
        public MaskedTextBox()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Only this constructor starts at 0.00 with the first digit selected, so the first key
        /// replaces that zero.
        /// </summary>
        public MaskedTextBox(System.ComponentModel.IContainer container)
        {
            container.Add(this);
            InitializeComponent();
            this.Text = "0.00";
            if (this.Text == "0.00")
                this.Select(0, 1);
        }

        private void OnKeyPress(object sender, KeyPressEventArgs e)
        {
        }

        private void OnLeave(object sender, EventArgs e)
        {
        }

        private void MaskedTextBox_KeyUp(object sender, KeyEventArgs e)
        {
            try
            {
                // Split on the text as typed, before trimming and reformatting; only the last
                // else-if reads it.
                string[] pom = this.Text.Split('.');
                // Captured before Text is rewritten, since every caret position chosen below is
                // derived from it.
                prevIndex = this.SelectionStart;

                while (this.Text.StartsWith(",") || this.Text.StartsWith("."))
                {
                    this.Text = this.Text.Remove(0, 1);
                }

                while (this.Text.EndsWith(",") || this.Text.EndsWith("."))
                {
                    this.Text = this.Text.Remove(this.Text.Length - 1, 1);
                }

                if (this.Text.StartsWith("-"))
                {
                    // The minus sign is put back when formatting drops it, as it can for zero, so
                    // "-0" ends as -0.00.
                    this.Text = string.Format("{0:n}", Convert.ToDouble(this.Text));

                    if (!this.Text.StartsWith("-"))
                    {
                        this.Text = "-" + string.Format("{0:n}", Convert.ToDouble(this.Text));
                    }
                }
                else
                    // An empty box reads as zero, as TextValue has it.
                    this.Text = string.Format("{0:n}", Convert.ToDouble(this.Text == "" ? "0" : this.Text));

                // At zero the first digit is selected so the next key replaces it; at -0.00 the
                // caret goes to index 1, after the sign.
                if (this.Text == "0.00")
                    this.Select(0, 1);
                else if (this.Text == "-0.00")
                    this.SelectionStart = this.Text.Length - this.Text.Length + 1;
                else
                {
                    if (this.Text != prevText)
                    {
                        if (this.Text == "-0.00")
                            this.SelectionStart = this.Text.Length - this.Text.Length + 1;
                        else
                        {
                            // With comma grouping: from 0.00 typing 5 gives 5.00, same length, and
                            // the caret stays at 1. Typing 2 then 3 gives 52.00 and 523.00, one
                            // character longer each, and the caret stays put. Typing 4 gives
                            // 5,234.00, two longer because a comma appeared, so the caret moves to
                            // prevIndex + 1 = 5.
                            if (this.Text.Length == prevLen)
                            {
                                if (prevIndex > this.Text.Length - 2)
                                    this.SelectionStart = prevIndex;
                                else
                                {
                                    if (prevText == "0.00")
                                        this.SelectionStart = prevIndex;
                                    else
                                        this.SelectionStart = prevIndex - 1;
                                }
                            }
                            else if (this.Text.Length == prevLen + 1)
                            {
                                this.SelectionStart = prevIndex;
                            }
                            else if (this.Text.Length == prevLen + 2)
                            {
                                this.SelectionStart = prevIndex + 1;
                            }
                            else if (this.Text.Length == prevLen - 2)
                            {
                                // Deleting the 4 from 5,234.00 leaves 5,23.00 with the caret at 4;
                                // it formats to 523.00, two shorter, and the caret goes to 3.
                                if (prevIndex == 0)
                                    this.SelectionStart = prevIndex;
                                else
                                    this.SelectionStart = prevIndex - 1;
                            }
                            else
                            {
                                if (prevIndex == 0)
                                    this.SelectionStart = prevIndex;
                                else
                                    this.SelectionStart = prevIndex;
                            }
                        }
                    }
                    else if (pom.Length > 1 && pom[1].Length == 3 && prevIndex == this.Text.Length - 1)
                    {
                        this.SelectionStart = prevIndex;
                    }
                }

                prevText = this.Text;
                prevLen = this.Text.Length;
            }
            catch (Exception)
            {
                MessageBox.Show("Neispravan format zapisa.", "Greška", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Text = prevText;
            }
        }

        /// <summary>
        /// Commas are stripped, so 1,234.50 becomes 1234.50.
        /// </summary>
        public string TextValue
        {
            get
            {
                if (Text == "")
                    return "0";
                else
                {
                    return (Text.Replace(",", ""));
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
            this.components = new System.ComponentModel.Container();
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.MaskedTextBox_KeyUp);
        }
    }
}
