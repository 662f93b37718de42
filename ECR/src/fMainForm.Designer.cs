namespace ECR
{
    partial class fMainForm
    {
        System.Windows.Forms.PictureBox pictureBox1;

        private System.Windows.Forms.SplitContainer splitContainer1;
        private KCToolStrip toolStrip1;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton1;
        private System.Windows.Forms.ToolStripMenuItem artikliToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem operToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zaglaToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton2;
        private System.Windows.Forms.ToolStripMenuItem formIsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem configToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButton3;
        private System.Windows.Forms.ToolStripButton toolStripButton1;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripButton toolStripButton2;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton toolStripButton3;
        private System.Windows.Forms.ToolStripMenuItem promeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem izvestajArtToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem izvGrupeToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem izvStandToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem operRegToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem zennovikRegToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem odeljToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem jounralToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gprsToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem reklameToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem paramsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem gprsToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem memoryToolStripMenuItem;

        private System.ComponentModel.IContainer components = null;

        #region Windows Form Designer generated code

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fMainForm));
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.toolStrip1 = new KCToolStrip();
            this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
            this.artikliToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.operToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zaglaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.odeljToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.jounralToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gprsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.reklameToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.paramsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton2 = new System.Windows.Forms.ToolStripDropDownButton();
            this.formIsToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.configToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gprsToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.memoryToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripDropDownButton3 = new System.Windows.Forms.ToolStripDropDownButton();
            this.promeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.izvestajArtToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.izvGrupeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.izvStandToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.operRegToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.zennovikRegToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripButton3 = new System.Windows.Forms.ToolStripButton();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.toolStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.IsSplitterFixed = true;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.BackColor = System.Drawing.SystemColors.Control;
            this.splitContainer1.Panel1.Controls.Add(this.toolStrip1);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.BackColor = System.Drawing.Color.AliceBlue;
            this.splitContainer1.Panel2.Controls.Add(this.pictureBox1);
            this.splitContainer1.Size = new System.Drawing.Size(736, 471);
            this.splitContainer1.SplitterDistance = 25;
            this.splitContainer1.SplitterWidth = 5;
            this.splitContainer1.TabIndex = 0;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pictureBox1.Image = global::ECR.Properties.Resources.ECRbackground;
            this.pictureBox1.Location = new System.Drawing.Point(0, 0);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(736, 441);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // toolStrip1
            // 
            this.toolStrip1.Angle = 90F;
            this.toolStrip1.DarkColor = System.Drawing.Color.FromArgb(((int)(((byte)(159)))), ((int)(((byte)(191)))), ((int)(((byte)(236)))));
            this.toolStrip1.GradientMode = System.Drawing.Drawing2D.LinearGradientMode.Vertical;
            this.toolStrip1.GradientModeEnabled = true;
            this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButton1,
            this.toolStripDropDownButton2,
            this.toolStripDropDownButton3,
            this.toolStripSeparator2,
            this.toolStripButton1,
            this.toolStripButton2,
            this.toolStripSeparator1,
            this.toolStripButton3});
            this.toolStrip1.LightColor = System.Drawing.Color.FromArgb(((int)(((byte)(203)))), ((int)(((byte)(225)))), ((int)(((byte)(252)))));
            this.toolStrip1.Location = new System.Drawing.Point(0, 0);
            this.toolStrip1.Name = "toolStrip1";
            this.toolStrip1.Size = new System.Drawing.Size(736, 25);
            this.toolStrip1.TabIndex = 15;
            this.toolStrip1.Text = "toolStrip1";
            // 
            // toolStripDropDownButton1
            // 
            this.toolStripDropDownButton1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.artikliToolStripMenuItem,
            this.operToolStripMenuItem,
            this.zaglaToolStripMenuItem,
            this.odeljToolStripMenuItem,
            this.jounralToolStripMenuItem,
            this.gprsToolStripMenuItem,
            this.reklameToolStripMenuItem,
            this.paramsToolStripMenuItem1});
            this.toolStripDropDownButton1.Image = global::ECR.Properties.Resources.cash_register;
            this.toolStripDropDownButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
            this.toolStripDropDownButton1.Size = new System.Drawing.Size(112, 22);
            this.toolStripDropDownButton1.Text = "Administracija";
            // 
            // artikliToolStripMenuItem
            // 
            this.artikliToolStripMenuItem.Name = "artikliToolStripMenuItem";
            this.artikliToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.artikliToolStripMenuItem.Text = "Artikli";
            this.artikliToolStripMenuItem.Click += new System.EventHandler(this.artikliToolStripMenuItem_Click);
            // 
            // operToolStripMenuItem
            // 
            this.operToolStripMenuItem.Name = "operToolStripMenuItem";
            this.operToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.operToolStripMenuItem.Text = "Oper";
            this.operToolStripMenuItem.Click += new System.EventHandler(this.operToolStripMenuItem_Click);
            // 
            // zaglaToolStripMenuItem
            // 
            this.zaglaToolStripMenuItem.Name = "zaglaToolStripMenuItem";
            this.zaglaToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.zaglaToolStripMenuItem.Text = "Zagla";
            this.zaglaToolStripMenuItem.Click += new System.EventHandler(this.zaglaToolStripMenuItem_Click);
            // 
            // odeljToolStripMenuItem
            // 
            this.odeljToolStripMenuItem.Name = "odeljToolStripMenuItem";
            this.odeljToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.odeljToolStripMenuItem.Text = "Odelj";
            this.odeljToolStripMenuItem.Click += new System.EventHandler(this.odeljToolStripMenuItem_Click);
            // 
            // jounralToolStripMenuItem
            // 
            this.jounralToolStripMenuItem.Name = "jounralToolStripMenuItem";
            this.jounralToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.jounralToolStripMenuItem.Text = "Jounral";
            this.jounralToolStripMenuItem.Click += new System.EventHandler(this.jounralToolStripMenuItem_Click);
            // 
            // gprsToolStripMenuItem
            // 
            this.gprsToolStripMenuItem.Name = "gprsToolStripMenuItem";
            this.gprsToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.gprsToolStripMenuItem.Text = "Gprs";
            this.gprsToolStripMenuItem.Click += new System.EventHandler(this.gprsToolStripMenuItem_Click);
            // 
            // reklameToolStripMenuItem
            // 
            this.reklameToolStripMenuItem.Name = "reklameToolStripMenuItem";
            this.reklameToolStripMenuItem.Size = new System.Drawing.Size(125, 22);
            this.reklameToolStripMenuItem.Text = "Reklame";
            this.reklameToolStripMenuItem.Click += new System.EventHandler(this.reklameToolStripMenuItem_Click);
            // 
            // paramsToolStripMenuItem1
            // 
            this.paramsToolStripMenuItem1.Name = "paramsToolStripMenuItem1";
            this.paramsToolStripMenuItem1.Size = new System.Drawing.Size(125, 22);
            this.paramsToolStripMenuItem1.Text = "Parametri";
            this.paramsToolStripMenuItem1.Click += new System.EventHandler(this.paramsToolStripMenuItem1_Click);
            // 
            // toolStripDropDownButton2
            // 
            this.toolStripDropDownButton2.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.formIsToolStripMenuItem,
            this.configToolStripMenuItem,
            this.gprsToolStripMenuItem1,
            this.memoryToolStripMenuItem});
            this.toolStripDropDownButton2.Image = global::ECR.Properties.Resources.cash_register_copy;
            this.toolStripDropDownButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton2.Name = "toolStripDropDownButton2";
            this.toolStripDropDownButton2.Size = new System.Drawing.Size(106, 22);
            this.toolStripDropDownButton2.Text = "Konfiguracija";
            // 
            // formIsToolStripMenuItem
            // 
            this.formIsToolStripMenuItem.Name = "formIsToolStripMenuItem";
            this.formIsToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.formIsToolStripMenuItem.Text = "Form Is";
            this.formIsToolStripMenuItem.Click += new System.EventHandler(this.formIsToolStripMenuItem_Click);
            // 
            // configToolStripMenuItem
            // 
            this.configToolStripMenuItem.Name = "configToolStripMenuItem";
            this.configToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.configToolStripMenuItem.Text = "Config";
            this.configToolStripMenuItem.Click += new System.EventHandler(this.configToolStripMenuItem_Click);
            // 
            // gprsToolStripMenuItem1
            // 
            this.gprsToolStripMenuItem1.Name = "gprsToolStripMenuItem1";
            this.gprsToolStripMenuItem1.Size = new System.Drawing.Size(152, 22);
            this.gprsToolStripMenuItem1.Text = "Gprs";
            this.gprsToolStripMenuItem1.Click += new System.EventHandler(this.gprsToolStripMenuItem1_Click);
            // 
            // memoryToolStripMenuItem
            // 
            this.memoryToolStripMenuItem.Name = "memoryToolStripMenuItem";
            this.memoryToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.memoryToolStripMenuItem.Text = "Memory";
            this.memoryToolStripMenuItem.Click += new System.EventHandler(this.memoryToolStripMenuItem_Click);
            // 
            // toolStripDropDownButton3
            // 
            this.toolStripDropDownButton3.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.promeToolStripMenuItem,
            this.izvestajArtToolStripMenuItem,
            this.izvGrupeToolStripMenuItem,
            this.izvStandToolStripMenuItem,
            this.operRegToolStripMenuItem,
            this.zennovikRegToolStripMenuItem});
            this.toolStripDropDownButton3.Image = global::ECR.Properties.Resources.Reo3;
            this.toolStripDropDownButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButton3.Name = "toolStripDropDownButton3";
            this.toolStripDropDownButton3.Size = new System.Drawing.Size(77, 22);
            this.toolStripDropDownButton3.Text = "Izvestaji";
            // 
            // promeToolStripMenuItem
            // 
            this.promeToolStripMenuItem.Name = "promeToolStripMenuItem";
            this.promeToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.promeToolStripMenuItem.Text = "Prome";
            this.promeToolStripMenuItem.Click += new System.EventHandler(this.promeToolStripMenuItem_Click);
            // 
            // izvestajArtToolStripMenuItem
            // 
            this.izvestajArtToolStripMenuItem.Name = "izvestajArtToolStripMenuItem";
            this.izvestajArtToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.izvestajArtToolStripMenuItem.Text = "IzvestajArt";
            this.izvestajArtToolStripMenuItem.Click += new System.EventHandler(this.izvestajArtToolStripMenuItem_Click);
            // 
            // izvGrupeToolStripMenuItem
            // 
            this.izvGrupeToolStripMenuItem.Name = "izvGrupeToolStripMenuItem";
            this.izvGrupeToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.izvGrupeToolStripMenuItem.Text = "IzvGrupe";
            this.izvGrupeToolStripMenuItem.Click += new System.EventHandler(this.izvGrupeToolStripMenuItem_Click);
            // 
            // izvStandToolStripMenuItem
            // 
            this.izvStandToolStripMenuItem.Name = "izvStandToolStripMenuItem";
            this.izvStandToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.izvStandToolStripMenuItem.Text = "IzvStand";
            this.izvStandToolStripMenuItem.Click += new System.EventHandler(this.izvStandToolStripMenuItem_Click);
            // 
            // operRegToolStripMenuItem
            // 
            this.operRegToolStripMenuItem.Name = "operRegToolStripMenuItem";
            this.operRegToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.operRegToolStripMenuItem.Text = "OperReg";
            this.operRegToolStripMenuItem.Click += new System.EventHandler(this.operRegToolStripMenuItem_Click);
            // 
            // zennovikRegToolStripMenuItem
            // 
            this.zennovikRegToolStripMenuItem.Name = "zennovikRegToolStripMenuItem";
            this.zennovikRegToolStripMenuItem.Size = new System.Drawing.Size(128, 22);
            this.zennovikRegToolStripMenuItem.Text = "ZennovikReg";
            this.zennovikRegToolStripMenuItem.Click += new System.EventHandler(this.zennovikRegToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton1
            // 
            this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripButton1.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton1.Image")));
            this.toolStripButton1.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton1.Name = "toolStripButton1";
            this.toolStripButton1.Size = new System.Drawing.Size(58, 22);
            this.toolStripButton1.Text = "Konektuj";
            this.toolStripButton1.Click += new System.EventHandler(this.toolStripButton1_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this.toolStripButton2.Image = global::ECR.Properties.Resources.Help2;
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(23, 22);
            this.toolStripButton2.Text = "Help";
            this.toolStripButton2.Click += new System.EventHandler(this.toolStripButton2_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // toolStripButton3
            // 
            this.toolStripButton3.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripButton3.Image = global::ECR.Properties.Resources.Service_Manager;
            this.toolStripButton3.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton3.Name = "toolStripButton3";
            this.toolStripButton3.Size = new System.Drawing.Size(93, 22);
            this.toolStripButton3.Text = "Podesavanja";
            this.toolStripButton3.Click += new System.EventHandler(this.toolStripButton3_Click);
            // 
            // fMainForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(736, 471);
            this.Controls.Add(this.splitContainer1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimumSize = new System.Drawing.Size(752, 509);
            this.Name = "fMainForm";
            this.Text = "fMainForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.fMainForm_FormClosed);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel1.PerformLayout();
            this.splitContainer1.Panel2.ResumeLayout(false);
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.toolStrip1.ResumeLayout(false);
            this.toolStrip1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion
    }
}
