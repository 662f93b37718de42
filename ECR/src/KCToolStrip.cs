using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using EleCasRegCom;

namespace ECR
{
    /// <summary>
    /// A tool strip whose background is a gradient from LightColor to DarkColor: in the direction
    /// GradientMode gives when GradientModeEnabled is set, else at Angle degrees.
    /// </summary>
    public class KCToolStrip : ToolStrip
    {
        public float Angle { get; set; }
        public Color DarkColor { get; set; }
        public Color LightColor { get; set; }
        public LinearGradientMode GradientMode { get; set; }
        public bool GradientModeEnabled { get; set; }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (ClientRectangle.Width == 0 || ClientRectangle.Height == 0)
                return;
            if (GradientModeEnabled)
                Drawing.GradientBackgroundPaint(e.Graphics, ClientRectangle, LightColor, DarkColor, GradientMode);
            else
                Drawing.GradientBackgroundPaint(e.Graphics, ClientRectangle, LightColor, DarkColor, Angle);
        }
    }
}
