/*
 * Builds the controls every screen shares in code and routes the menu items and the read and align
 * buttons to virtual methods that do nothing until a screen overrides them. It also connects each
 * screen to the one communication object held by Module.Instance. The four response events are
 * subscribed in the constructor and removed in Dispose. Between the two, a screen receives every
 * reply meant for any screen and has to filter by command type. SplitButton, below, decides from
 * where the mouse was released whether a click opens its menu or runs the button's own action.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using EleCasRegCom;

namespace ECR.Containers
{
    /// <summary>
    /// Common base of the screens: the caption label, the read/write/delete split buttons, the
    /// single read, align, import, export and cancel buttons, and the four communication events,
    /// which every screen receives and filters by command type.
    /// </summary>
    public class ContainerBase : UserControl
    {
        protected Label label1;
        protected SplitButton splitButton1;
        protected SplitButton splitButton2;
        protected SplitButton splitButton3;
        protected ToolStripMenuItem readArticlesToolStripMenuItem;
        protected ToolStripMenuItem writeArticlesToolStripMenuItem;
        protected ToolStripMenuItem witeAllToolStripMenuItem;
        protected ToolStripMenuItem writeSelToolStripMenuItem;
        protected ToolStripMenuItem delAllToolStripMenuItem;
        protected ToolStripMenuItem delSelToolStripMenuItem;
        protected Button button1;
        protected Button button2;
        protected Button button3;
        protected Button button4;
        protected Button button7;
        protected Button button8;
        protected Button button9;
        protected ToolTip toolTip1;

        public ContainerBase()
        {
            toolTip1 = new ToolTip();
            label1 = new Label();
            label1.AutoSize = true;
            label1.Font = new Font(Font, FontStyle.Bold);
            label1.Location = new Point(3, 5);
            label1.Text = "";

            // Each menu item calls a virtual method, so the screen's override decides the action.
            // writeArticlesToolStripMenuItem, the second read-menu item, calls ReadSelected.
            readArticlesToolStripMenuItem = new ToolStripMenuItem(ECR.Properties.Resources.sProcitajSevArtikle, null, delegate { ReadAll(); });
            writeArticlesToolStripMenuItem = new ToolStripMenuItem(ECR.Properties.Resources.sProcitajSelArtikle, null, delegate { ReadSelected(); });
            witeAllToolStripMenuItem = new ToolStripMenuItem(ECR.Properties.Resources.sUpisiSveArtikle, null, delegate { WriteAll(); });
            writeSelToolStripMenuItem = new ToolStripMenuItem(ECR.Properties.Resources.sUpisiSelArtikle, null, delegate { WriteSelected(); });
            delAllToolStripMenuItem = new ToolStripMenuItem(ECR.Properties.Resources.sIzbrisiSveArtikle, null, delegate { DeleteAll(); });
            delSelToolStripMenuItem = new ToolStripMenuItem(ECR.Properties.Resources.sIzbrisiSelArtikle, null, delegate { DeleteSeleted(); });
            splitButton1 = NewSplitButton(ECR.Properties.Resources.sCitanje, 3, readArticlesToolStripMenuItem, writeArticlesToolStripMenuItem);
            splitButton2 = NewSplitButton(ECR.Properties.Resources.sUpisi, 133, witeAllToolStripMenuItem, writeSelToolStripMenuItem);
            splitButton3 = NewSplitButton(ECR.Properties.Resources.sBrisanje, 263, delAllToolStripMenuItem, delSelToolStripMenuItem);
            // The read and write buttons open their menu wherever they are clicked. The delete
            // button's body calls DeleteAllNo, and only its arrow opens the menu.
            splitButton1.Click += delegate { splitButton1.ShowMenu(); };
            splitButton2.Click += delegate { splitButton2.ShowMenu(); };
            splitButton3.Click += delegate { DeleteAllNo(); };

            // All buttons sit in one row at y 402, 28 pixels high. button1 shares splitButton1's
            // place and starts hidden, as do the align buttons and cancel; only the two CSV
            // buttons start visible.
            button1 = NewButton(ECR.Properties.Resources.sProcitaj, 3, 125, false);
            button1.Click += delegate { ReadAll(); };
            button2 = NewButton("", 400, 26, false);
            button2.Image = ECR.Properties.Resources.align_right;
            button2.Click += delegate { AlignRight(); };
            button3 = NewButton("", 430, 26, false);
            button3.Image = ECR.Properties.Resources.align_center;
            button3.Click += delegate { AlignCenter(); };
            button4 = NewButton("", 460, 26, false);
            button4.Image = ECR.Properties.Resources.align_left;
            button4.Click += delegate { AlignLeft(); };
            button7 = NewButton(ECR.Properties.Resources.sFromCSV, 500, 110, true);
            button8 = NewButton(ECR.Properties.Resources.sToCSV, 615, 110, true);
            button9 = NewButton("", 365, 26, false);
            button9.Image = ECR.Properties.Resources._1310471025_cancel;
            toolTip1.SetToolTip(button9, "Prekini operaciju");
            button9.Click += new EventHandler(button9_Click);

            Controls.AddRange(new Control[] { label1, splitButton1, splitButton2, splitButton3, button1, button2, button3, button4, button7, button8, button9 });
            Size = new Size(736, 440);

            // The handlers are bound as virtual methods, so each event reaches the most derived
            // override, even though this subscription runs before the derived constructor body.
            Module.Instance.CommunicationObject.ResponseRecived += CommunicationObject_ResponseRecived;
            Module.Instance.CommunicationObject.ResponseListRecived += CommunicationObject_ResponseListRecived;
            Module.Instance.CommunicationObject.ResponseCommandExecuted += CommunicationObject_ResponseCommandExecuted;
            Module.Instance.CommunicationObject.ResponseCustomListRecieved += CommunicationObject_ResponseCustomListRecieved;
        }

        /// <summary>
        /// Split buttons are 125 by 28 at the given left edge, and the items go into the button's
        /// own context menu.
        /// </summary>
        private SplitButton NewSplitButton(string text, int left, params ToolStripItem[] items)
        {
            SplitButton button = new SplitButton();
            button.Text = text;
            button.Bounds = new Rectangle(left, 402, 125, 28);
            button.Menu.Items.AddRange(items);
            return button;
        }

        private Button NewButton(string text, int left, int width, bool visible)
        {
            Button button = new Button();
            button.Text = text;
            button.Bounds = new Rectangle(left, 402, width, 28);
            button.Visible = visible;
            return button;
        }

        /// <summary>
        /// Stops the running command and puts the caption back to what it was before it started.
        /// </summary>
        private void button9_Click(object sender, EventArgs e)
        {
            // A screen sets LastLabelText when the communication object accepts its request, so
            // the caption returns to the screen name instead of the in-progress text.
            Module.Instance.CommunicationObject.DestroyWorker(true);
            button9.Visible = false;
            Cursor = Cursors.Default;
            label1.Text = Module.Instance.LastLabelText;
        }

        /// <summary>
        /// These are default no-op hooks: a screen that does not override one ignores that menu
        /// item, button or event.
        /// </summary>
        protected virtual void ReadAll() { }
        protected virtual void ReadSelected() { }
        protected virtual void WriteAll() { }
        protected virtual void WriteSelected() { }
        protected virtual void DeleteAll() { }
        protected virtual void DeleteAllNo() { }
        protected virtual void DeleteSeleted() { }
        protected virtual void AlignLeft() { }
        protected virtual void AlignCenter() { }
        protected virtual void AlignRight() { }
        protected virtual void CommunicationObject_ResponseRecived(object sender, RREventArgs e) { }
        protected virtual void CommunicationObject_ResponseListRecived(object sender, RRListEventArgs e) { }
        protected virtual void CommunicationObject_ResponseCommandExecuted(object sender, CommExeEventArgs e) { }
        protected virtual void CommunicationObject_ResponseCustomListRecieved(object sender, RRListEventArgs e) { }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // While subscribed, the shared communication object holds references to these
                // handlers. Removing them stops replies from reaching a disposed screen and lets
                // it be collected.
                Module.Instance.CommunicationObject.ResponseRecived -= CommunicationObject_ResponseRecived;
                Module.Instance.CommunicationObject.ResponseListRecived -= CommunicationObject_ResponseListRecived;
                Module.Instance.CommunicationObject.ResponseCommandExecuted -= CommunicationObject_ResponseCommandExecuted;
                Module.Instance.CommunicationObject.ResponseCustomListRecieved -= CommunicationObject_ResponseCustomListRecieved;
                toolTip1.Dispose();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// A button with a drop-down menu: a click on the arrow at its right edge opens the menu, a
    /// click elsewhere is the button's own action.
    /// </summary>
    public class SplitButton : Button
    {
        /// <summary>
        /// This is the width in pixels of the right-edge strip that opens the menu and holds the
        /// drawn arrow.
        /// </summary>
        private const int ArrowWidth = 18;
        public readonly ContextMenuStrip Menu = new ContextMenuStrip();

        public void ShowMenu()
        {
            // The menu opens below the button, at its bottom-left corner.
            Menu.Show(this, new Point(0, Height));
        }

        private bool onArrow;

        protected override void OnMouseUp(MouseEventArgs mevent)
        {
            // Button raises Click from inside OnMouseUp, so the flag is set just before that call
            // and cleared just after it. A keyboard or PerformClick click therefore sees false and
            // runs the button's own action. For example, a width of 125 puts the strip at X 107
            // and beyond.
            onArrow = mevent.X >= Width - ArrowWidth;
            base.OnMouseUp(mevent);
            onArrow = false;
        }

        protected override void OnClick(EventArgs e)
        {
            // An arrow click shows the menu instead of raising Click, so Click handlers do not run
            // for it.
            if (onArrow)
                ShowMenu();
            else
                base.OnClick(e);
        }

        protected override void OnPaint(PaintEventArgs pevent)
        {
            base.OnPaint(pevent);
            // The arrow is centred in the strip and painted over the button face. At 125 × 28, x =
            // 116 and y = 14, which gives a downward triangle through (112,12), (120,12) and
            // (116,16).
            int x = Width - ArrowWidth / 2, y = Height / 2;
            pevent.Graphics.FillPolygon(SystemBrushes.ControlText, new Point[] { new Point(x - 4, y - 2), new Point(x + 4, y - 2), new Point(x, y + 2) });
        }
    }
}
