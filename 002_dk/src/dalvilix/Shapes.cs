/*
 * Static GDI+ helpers draw or fill rounded rectangles and speech bubbles on a Graphics. Each one
 * returns the rectangle inset by radius/3 on every side as the area for content. The bubble
 * methods project a tail from the point from, toward the rectangle's centre, onto the bottom edge.
 * They render a triangle there and then the rounded body. The size helpers convert between the
 * inner area and the outer rectangle, and no state is kept between calls.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace dk.dalvilix
{
    public class Shapes
    {
        /// <summary>
        /// Draws a round rectangle path.
        /// </summary>
        /// <returns>The inner rectangle</returns>
        /// <param name="graphics">Graphics.</param>
        /// <param name="pen">Pen.</param>
        /// <param name="r">Rectangle.</param>
        /// <param name="radius">Radius.</param>
        public static Rectangle DrawRoundedRectangle(Graphics graphics, Pen pen, Rectangle r, int radius)
        {
            // d is the corner diameter; each corner arc sits in a d-by-d square flush with one
            // corner of r, so radius 10 uses 20x20 squares.
            int d = radius * 2;

            // Start angles 180, 270, 0 and 90 with 90-degree sweeps trace the top-left, top-right,
            // bottom-right and bottom-left quarters, since GDI+ measures angles clockwise from the
            // positive x-axis.
            graphics.DrawArc(pen, new Rectangle(r.Left, r.Top, d, d), 180, 90);
            graphics.DrawArc(pen, new Rectangle(r.Right - d, r.Top, d, d), 270, 90);
            graphics.DrawArc(pen, new Rectangle(r.Right - d, r.Bottom - d, d, d), 0, 90);
            graphics.DrawArc(pen, new Rectangle(r.Left, r.Bottom - d, d, d), 90, 90);

            // Each straight edge runs between the tangent points radius in from the corners,
            // reaching one pixel further at its far end.
            graphics.DrawLine(pen, new Point(r.Left + radius, r.Top), new Point((r.Right - radius) + 1, r.Top));
            graphics.DrawLine(pen, new Point(r.Right, r.Top + radius), new Point(r.Right, (r.Bottom - radius) + 1));
            graphics.DrawLine(pen, new Point(r.Left + radius, r.Bottom), new Point((r.Right - radius) + 1, r.Bottom));
            graphics.DrawLine(pen, new Point(r.Left, r.Top + radius), new Point(r.Left, (r.Bottom - radius) + 1));

            // The inset is (-radius)/3 with integer division, so radius 10 shrinks each side by 3
            // and the width and height by 6; RoundRectOuterSize and RoundRectInnerSize use the
            // same amount.
            return Rectangle.Inflate(r, -radius / 3, -radius / 3);
        }

        /// <summary>
        /// Fills a rounded rectangle..
        /// </summary>
        /// <param name="graphics">Graphics.</param>
        /// <param name="brush">Brush.</param>
        /// <param name="r">Rectangle.</param>
        /// <param name="radius">Radius.</param>
        /// <returns>The inner rectangle.</returns>
        public static Rectangle FillRoundedRectangle(Graphics graphics, Brush brush, Rectangle r, int radius)
        {
            int d = radius * 2;

            // Four full circles fill the corners; the two rectangles below cover everything
            // between them.
            graphics.FillEllipse(brush, new Rectangle(r.Left, r.Top, d, d));
            graphics.FillEllipse(brush, new Rectangle(r.Left, r.Bottom - d, d, d));
            graphics.FillEllipse(brush, new Rectangle(r.Right - d, r.Top, d, d));
            graphics.FillEllipse(brush, new Rectangle(r.Right - d, r.Bottom - d, d, d));
            // One band is narrowed by radius on left and right and keeps full height, the other is
            // shortened by radius top and bottom; for r 100x60 and radius 10 they are 80x60 and
            // 100x40, and together with the circles they form the rounded shape.
            graphics.FillRectangle(brush, Rectangle.Inflate(r, -radius, 0));
            graphics.FillRectangle(brush, Rectangle.Inflate(r, 0, -radius));

            return Rectangle.Inflate(r, -radius / 3, -radius / 3);
        }

        /// <summary>
        /// Fills a speech bubble.
        /// </summary>
        /// <returns>The inner rectangle.</returns>
        /// <param name="graphics">Graphics.</param>
        /// <param name="brush">Brush.</param>
        /// <param name="r">Rectangle.</param>
        /// <param name="radius">Radius.</param>
        /// <param name="from">From.</param>
        public static Rectangle FillBubble(Graphics graphics, Brush brush, Rectangle r, int radius, Point from)
        {
            // The tail base is at most 2*width = 40 pixels wide, centred where the tail meets the
            // bottom edge.
            const int width = 20;
            int middleX = (r.Left + r.Right) / 2;
            int middleY = (r.Top + r.Bottom) / 2;
            // fromX is where the line from the centre to from crosses the bottom edge, by similar
            // triangles with integer division. Example: r 0,0 to 200,100 and from (160,150) give
            // middle (100,50) and fromX = 100 + 60*50/100 = 130. A from.Y equal to middleY throws
            // DivideByZeroException.
            int fromX = (middleX + ((from.X - middleX) * (r.Bottom - middleY)) / (from.Y - middleY));
            // The base is clamped to stay between the corner arcs; with radius 10 the example
            // gives left 110 and right 150, while a fromX near a side yields a narrower base.
            int left = Math.Max(fromX - width, r.Left + radius);
            int right = Math.Min(fromX + width, r.Right - radius);
            Point[] points = {from, new Point(left, r.Bottom), new Point(right, r.Bottom)};

            // The triangle is filled first and the body second, so the body covers the part of the
            // triangle inside r.
            graphics.FillPolygon(brush, points);

            // The returned inner rectangle comes from FillRoundedRectangle and so ignores the
            // tail.
            return FillRoundedRectangle(graphics, brush, r, radius);
        }

        public static Rectangle Union(Rectangle r, Point p)
        {
            // A zero-size rectangle at p makes the union the smallest rectangle holding both r and
            // p; r 0,0,10,10 and p (20,5) give 0,0,20,10.
            return Rectangle.Union(r, new Rectangle(p, new Size(0, 0)));
        }

        /// <summary>
        /// Inverse of the radius/3 inset on both sides: 2*(radius/3) in total, with integer division.
        /// Example: radius 9 adds 6.
        /// </summary>
        public static Size RoundRectOuterSize(Size innersize, int radius)
        {
            int d = 2 * (radius / 3);
            
            return new Size(innersize.Width + d, innersize.Height + d);
        }

        public static Size RoundRectInnerSize(Size outersize, int radius)
        {
            // Subtracts the same 2*(radius/3) the drawing methods inset, so radius 9 turns 100x50
            // into 94x44.
            int d = 2 * (radius / 3);

            return new Size(outersize.Width - d, outersize.Height - d);
        }

        /// <summary>
        /// Draws a speech bubble.
        /// </summary>
        /// <returns>The inner rectangle.</returns>
        /// <param name="graphics">Graphics.</param>
        /// <param name="pen">Pen.</param>
        /// <param name="r">Rectangle.</param>
        /// <param name="radius">Radius.</param>
        /// <param name="from">From.</param>
        public static Rectangle DrawBubble(Graphics graphics, Pen pen, Rectangle r, int radius, Point from)
        {
            // Same projection and divide-by-zero rule as FillBubble; here the bottom edge is
            // broken by the two tail sides.
            int d = radius * 2;
            const int width = 20;
            int middleX = (r.Left + r.Right) / 2;
            int middleY = (r.Top + r.Bottom) / 2;
            // Same value as in FillBubble with the factors swapped; the integer product is formed
            // first, then divided.
            int fromX = (middleX + ((r.Bottom - middleY) * (from.X - middleX)) / (from.Y - middleY));
            int left = Math.Max(fromX - width, r.Left + radius);
            int right = Math.Min(fromX + width, r.Right - radius);

            Point p1 = from;
            Point p2 = new Point(left, r.Bottom);
            Point p3 = new Point(right, r.Bottom);

            // Top and right edges are drawn whole; the bottom edge is split at p2 and p3 so no
            // line crosses the tail opening.
            graphics.DrawLine(pen, new Point(r.Left + radius, r.Top), new Point((r.Right - radius) + 1, r.Top));
            graphics.DrawLine(pen, new Point(r.Right, r.Top + radius), new Point(r.Right, (r.Bottom - radius) + 1));

            // Bottom path: left tangent point to p2, p2 to the tip, the tip to p3, then p3 to the
            // right tangent point.
            graphics.DrawLine(pen, new Point(r.Left + radius, r.Bottom), p2);
            graphics.DrawLine(pen, p2, new Point(p1.X + 1, p1.Y));
            graphics.DrawLine(pen, p1, p3);
            graphics.DrawLine(pen, p3, new Point(r.Right - radius + 1, r.Bottom));

            graphics.DrawLine(pen, new Point(r.Left, r.Top + radius), new Point(r.Left, (r.Bottom - radius) + 1));

            graphics.DrawArc(pen, new Rectangle(r.Left, r.Top, d, d), 180, 90);
            graphics.DrawArc(pen, new Rectangle(r.Right - d, r.Top, d, d), 270, 90);
            graphics.DrawArc(pen, new Rectangle(r.Right - d, r.Bottom - d, d, d), 0, 90);
            graphics.DrawArc(pen, new Rectangle(r.Left, r.Bottom - d, d, d), 90, 90);

            return Rectangle.Inflate(r, -radius / 3, -radius / 3);
        }

    }
}
