/*
 * Geometry helpers for drawing arrows and filling gradient backgrounds with System.Drawing. Both
 * ArrowPoints overloads build a seven-point polygon for an arrow that points up, toward smaller Y,
 * with its base midpoint at center. They then rotate it about center by angle degrees. PravacPoint
 * uses the same angle convention, clockwise from straight up on screen, to find a point length
 * away from center. The gradient methods fill a rectangle with a LinearGradientBrush that they
 * dispose at once.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace EleCasRegCom
{
    public class Drawing
    {

        /// <summary>
        /// Points 0 and 6 are the base corners, 1 and 5 are where the shaft meets the head, 2 and 4
        /// are the head's outer tips, and 3 is the apex. All offsets use integer arithmetic: height
        /// 20 and width 4 give a shaft up to Y-14 (3*4/2 = 6), head tips at X-6 and X+6, and the
        /// apex at Y-20.
        /// </summary>
        public static PointF[] ArrowPoints(Point center, int height, int width, int angle)
        {
            PointF [] drawPoints=new PointF[7];
            drawPoints[0] = new PointF(center.X - width / 2, center.Y);
            drawPoints[1] = new PointF(drawPoints[0].X, drawPoints[0].Y - (height-3 * width / 2 ));
            drawPoints[2] = new PointF(drawPoints[1].X - width, drawPoints[1].Y);
            drawPoints[6] = new PointF(center.X + width / 2, center.Y);
            drawPoints[5] = new PointF(drawPoints[6].X ,drawPoints[6].Y - (height-3* width / 2));
            drawPoints[4] = new PointF(drawPoints[5].X + width, drawPoints[5].Y);
            drawPoints[3] = new PointF(center.X, center.Y - height);

            if (angle != 0)
            {
                
                double  uPerDegree = (angle*Math.PI)/180;  
                for (int i = 0; i < drawPoints.Length; i++)
                {
                
                    // When width is under 2, width/2 is 0 and points 0 and 6 sit on center. Such a
                    // point stays where it is; the division below would yield NaN.
                    double distanceFromCenter=Math.Sqrt(Math.Pow((drawPoints[i].X-center.X),2)+Math.Pow((drawPoints[i].Y-center.Y),2));
                    if (distanceFromCenter == 0)
                        continue;

                    // Acos gives an unsigned angle in 0..π, which matches here because every
                    // unrotated point lies at or above center (dy <= 0). Subtracting it from the
                    // turn then rotates clockwise on screen. For the apex at angle 90, temp is π/2
                    // and temp2 is 0, so the apex lands at (center.X + height, center.Y), pointing
                    // right.
                    double temp = Math.Acos((drawPoints[i].X - center.X) / distanceFromCenter);
                    double temp2 = uPerDegree-temp;
                    PointF point = new PointF();
                    point.X = (float)( distanceFromCenter * Math.Cos(temp2) + center.X); 
                    point.Y = (float)(distanceFromCenter * Math.Sin(temp2) + center.Y);
                    drawPoints[i]=point;
                }
            }

            return drawPoints;
        }

        public static Point PravacPoint(Point center, int length ,  int angle)
        {
            // Angle 0 gives the point straight above center and 90 the point to its right. Offsets
            // are truncated to int: length 10 at 45 degrees gives (+7, -7).
            double uPerDegree = (angle * Math.PI) / 180; 
            Point p = new Point
            {
                X = center.X + (int)(length * Math.Sin(uPerDegree)),
                Y = center.Y - (int)(length * Math.Cos(uPerDegree))
            };
            return p;
        }

        /// <summary>
        /// Head and body sizes are given separately. The head tips stand (arrowHeadWidth -
        /// arrowBodyWidth)/2 outside the shaft, using integer division. The apex sits
        /// arrowBodyHeight + arrowHeadHeight above center. Rotation works as in the first overload.
        /// </summary>
        public static PointF[] ArrowPoints(Point center, int arrowHeadWidth, int arrowHeadHeight, int arrowBodyWidth, int arrowBodyHeight, int angle)
        {
            PointF[] drawPoints = new PointF[7];
            drawPoints[0] = new PointF(center.X - arrowBodyWidth / 2, center.Y);
            drawPoints[1] = new PointF(drawPoints[0].X, drawPoints[0].Y - (arrowBodyHeight));
            drawPoints[2] = new PointF(drawPoints[1].X - (arrowHeadWidth - arrowBodyWidth) / 2, drawPoints[1].Y);
            drawPoints[6] = new PointF(center.X + arrowBodyWidth / 2, center.Y);
            drawPoints[5] = new PointF(drawPoints[6].X, drawPoints[6].Y -(arrowBodyHeight));
            drawPoints[4] = new PointF(drawPoints[5].X + (arrowHeadWidth - arrowBodyWidth) / 2, drawPoints[5].Y);
            drawPoints[3] = new PointF(center.X, center.Y - (arrowHeadHeight + arrowBodyHeight));

            if (angle != 0)
            {

                double uPerDegree = (angle * Math.PI) / 180;
                for (int i = 0; i < drawPoints.Length; i++)
                {

                    double distanceFromCenter = Math.Sqrt(Math.Pow((drawPoints[i].X - center.X), 2) + Math.Pow((drawPoints[i].Y - center.Y), 2));
                    // A point on center (body width under 2) stays there.
                    if (distanceFromCenter == 0)
                        continue;

                    double temp = Math.Acos((drawPoints[i].X - center.X) / distanceFromCenter);
                    double temp2 = uPerDegree - temp;
                    PointF point = new PointF();
                    point.X = (float)(distanceFromCenter * Math.Cos(temp2) + center.X);
                    point.Y = (float)(distanceFromCenter * Math.Sin(temp2) + center.Y);
                    drawPoints[i] = point;
                }
            }

            return drawPoints;
        }

        public static void GradientBackgroundPaint(Graphics g, System.Drawing.Rectangle rectangle, Color lightColor, Color darkColor, LinearGradientMode linearGradientMode)
        {
            
            // The brush is disposed right after the single fill; the gradient runs from lightColor
            // to darkColor across the rectangle in the given mode.
            using (Brush grayBrush = new LinearGradientBrush(rectangle, lightColor, darkColor,linearGradientMode))
                g.FillRectangle(grayBrush, rectangle); 
        }

        public static void GradientBackgroundPaint(Graphics g, System.Drawing.Rectangle rectangle, Color lightColor, Color darkColor, float angle)
        {
            
            // Here the gradient direction is an angle in degrees, measured clockwise from the
            // x-axis, as LinearGradientBrush takes it.
            using (Brush grayBrush = new LinearGradientBrush(rectangle, lightColor, darkColor,angle))
                g.FillRectangle(grayBrush, rectangle); 
        }
    }
}
