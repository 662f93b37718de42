/*
 * Base window for the application's forms. The constructor runs the designer setup, which gives a
 * 284x262 client area, font-based scaling and a centered start position, then applies the icon
 * from the resources; Dispose frees the designer components along with the form.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ECR
{
    public class BaseForm : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        public BaseForm()
        {
            InitializeComponent();
            Icon = ECR.Properties.Resources.zennovik;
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
            this.SuspendLayout();
            // 
            // BaseForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Name = "BaseForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "BaseForm";
            this.ResumeLayout(false);

        }

        #endregion
    }
}
