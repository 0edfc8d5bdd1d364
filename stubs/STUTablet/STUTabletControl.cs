// Stand-in for the Wacom STU signature tablet library: the tablet control SignatureCapture drives
// and the drawing of its pen strokes. No tablet is found on this machine, so no point arrives.
using System.Drawing;
using STUTablet.DataObject;

namespace STUTablet
{
    public delegate void PenPressedHandler(PenPoint penPoint);

    public class STUTabletControl
    {
        public PenPointList PenPoints = new PenPointList();
        public Capability capabilities = new Capability();

        /// <summary>Raised for every pen report of the tablet.</summary>
        public event PenPressedHandler PenPressed;

        /// <summary>True when a tablet is connected: never with this stand-in.</summary>
        public bool EnsureConnected()
        {
            return false;
        }

        public string GetModel()
        {
            return "";
        }

        /// <summary>Clears the tablet screen and the points taken so far.</summary>
        public bool Clear()
        {
            PenPoints.Clear();
            return true;
        }

        public void SetImage(string path) { }
        public void SetInkingMode(bool on) { }
        public void StartCapture() { }
        public void StopCapture() { }
        public void EnableTimecount() { }
    }

    public static class STUTabletHelpers
    {
        public static void DrawPoints(PenPointList points, Graphics g, Color color, int penWidth)
        {
            DrawPoints(points, g, color, new Point(0, 0), penWidth);
        }

        /// <summary>
        /// Draws each stroke as lines between its pressed points, shifted back by offset.
        /// </summary>
        public static void DrawPoints(PenPointList points, Graphics g, Color color, Point offset, int penWidth)
        {
            using (Pen pen = new Pen(color, penWidth))
            {
                pen.StartCap = pen.EndCap = System.Drawing.Drawing2D.LineCap.Round;
                for (int i = 1; i < points.Count; i++)
                    if (points[i - 1].Pressure > 0 && points[i].Pressure > 0)
                        g.DrawLine(pen, points[i - 1].X - offset.X, points[i - 1].Y - offset.Y, points[i].X - offset.X, points[i].Y - offset.Y);
            }
        }
    }
}
