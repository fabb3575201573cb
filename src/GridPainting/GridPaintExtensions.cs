/*
 * Registers paint handlers on a WinForms control that draw fixed dim-gray divider lines in
 * absolute pixel coordinates, not scaled to the control's size. Both layouts draw horizontal rules
 * at y=5 and y=70 from x=0 to x=1350. They also draw vertical dividers from y=15 to y=60: five in
 * the full layout and the first three of those in the compact one. Each Enable call adds one more
 * handler, so enabling twice draws twice. Exceptions from registration and drawing are caught and
 * discarded.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace GridPainting
{
    internal static class GridPaintExtensions
    {
        public static void EnableFullGrid(this System.Windows.Forms.Control control)
        {
            try
            {
                // A null control throws here and the empty catch discards it, so the call just
                // returns.
                if (control == null)
                    throw new ArgumentNullException("control");

                control.Paint += DrawFullGrid;
            }
            catch
            {

            }
        }

        public static void EnableCompactGrid(this System.Windows.Forms.Control control)
        {
            try
            {
                if (control == null)
                    throw new ArgumentNullException("control");

                control.Paint +=
                    new System.Windows.Forms.PaintEventHandler(DrawCompactGrid);
            }
            catch
            {

            }
        }

        public static void DrawFullGrid(object sender, PaintEventArgs e)
        {
            try
            {
                Control control = (Control)sender;
                Graphics g = e.Graphics;
                RectangleF r = e.Graphics.ClipBounds;

                Pen p = Pens.DimGray;

                // The dividers sit 96 pixels apart: 85, 181, 277, 373 and 469.
                g.DrawLine(p, 85, 15, 85, 60);
                g.DrawLine(p, 181, 15, 181, 60);
                g.DrawLine(p, 277, 15, 277, 60);
                g.DrawLine(p, 373, 15, 373, 60);
                g.DrawLine(p, 469, 15, 469, 60);

                // The rules bracket the dividers, 10 pixels above their top and below their
                // bottom.
                g.DrawLine(p, 0, 5, 1350, 5);
                g.DrawLine(p, 0, 70, 1350, 70);

                

            }
            catch
            {

            }
        }

        public static void DrawCompactGrid(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                System.Windows.Forms.Control control = (System.Windows.Forms.Control)sender;
                Graphics g = e.Graphics;
                RectangleF r = e.Graphics.ClipBounds;

                Pen p = Pens.DimGray;

                // These are the same x positions as the first three dividers in DrawFullGrid, so
                // the two layouts line up.
                g.DrawLine(p, 85, 15, 85, 60);
                g.DrawLine(p, 181, 15, 181, 60);
                g.DrawLine(p, 277, 15, 277, 60);

                g.DrawLine(p, 0, 5, 1350, 5);
                g.DrawLine(p, 0, 70, 1350, 70);

                

            }
            catch
            {

            }
        }
    }
}
