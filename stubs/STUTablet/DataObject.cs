// Stand-in for the Wacom STU signature tablet library: the pen reports and tablet facts.
using System.Collections.Generic;

namespace STUTablet.DataObject
{
    public class PenPoint
    {
        public int X { get; set; }
        public int Y { get; set; }
        public int Pressure { get; set; }
    }

    public class PenPointList : List<PenPoint>
    {
    }

    public class Capability
    {
        public int LCDWidth { get; set; }
        public int LCDHeight { get; set; }
    }
}
