/*
 * Checks the seven corner points Drawing.ArrowPoints returns for an arrow on a base point, and
 * that the tip agrees with PravacPoint.
 */
using System.Drawing;
using Xunit;

namespace EleCasRegCom.Tests
{
    public class DrawingTests
    {
        [Fact]
        public void ArrowPoints()
        {
            var c = new Point(100, 100);
            // Length 40, width 10, angle 0: the shaft spans x 95..105 up to y 75, the head spans x
            // 85..115, and the tip is 40 above the base at (100,60).
            Assert.Equal(new[] { new PointF(95, 100), new PointF(95, 75), new PointF(85, 75), new PointF(100, 60), new PointF(115, 75), new PointF(105, 75), new PointF(105, 100) },
                Drawing.ArrowPoints(c, 40, 10, 0));
            // The longer overload: the shaft is 8 wide and 30 long to y 70, the head is 20 wide
            // and 20 long, and the tip is at (100,50).
            Assert.Equal(new[] { new PointF(96, 100), new PointF(96, 70), new PointF(90, 70), new PointF(100, 50), new PointF(110, 70), new PointF(104, 70), new PointF(104, 100) },
                Drawing.ArrowPoints(c, 20, 20, 8, 30, 0));
            // Turned clockwise: at 90 degrees the arrow points right, its base stands upright.
            PointF[] right = Drawing.ArrowPoints(c, 40, 10, 90);
            // Tip (corner 3) is 40 to the right of the base point.
            Assert.Equal(140, right[3].X, 3); Assert.Equal(100, right[3].Y, 3);
            Assert.Equal(100, right[0].X, 3); Assert.Equal(95, right[0].Y, 3);
            // The tip lies where PravacPoint says the direction goes.
            PointF tip = Drawing.ArrowPoints(c, 40, 10, 30)[3];
            Point dir = Drawing.PravacPoint(c, 40, 30);
            // PravacPoint returns integer coordinates, so a one-pixel tolerance is allowed.
            Assert.InRange(tip.X - dir.X, -1, 1); Assert.InRange(tip.Y - dir.Y, -1, 1);
        }
    }
}
