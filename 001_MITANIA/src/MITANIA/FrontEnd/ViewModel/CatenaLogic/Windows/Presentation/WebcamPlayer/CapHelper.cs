/*
 * Extends a filter with GetPin, which walks its pins through IEnumPins and returns the zero-based
 * num-th pin facing direction dir, or null when there is no such pin.
 */
using System.Runtime.InteropServices;
using System.Windows;
using Microsoft.Win32.SafeHandles;

namespace MITANIA.FrontEnd.ViewModel.CatenaLogic.Windows.Presentation.WebcamPlayer
{
    internal static class CapHelper
    {
        public static IPin GetPin(this IBaseFilter filter, PinDirection dir, int num)
        {
            // Get pins
            var pins = new IPin[1];
            IEnumPins pEnum = null;
            // Any nonzero result from EnumPins skips the search and returns null.
            if (filter.EnumPins(out pEnum) == 0)
            {
                var fetched = 0;
                while (pEnum.Next(1, pins, out fetched) == 0)
                {
                    // Check pin's direction
                    PinDirection pinDir;
                    pins[0].QueryDirection(out pinDir);
                    if (pinDir == dir)
                    {
                        // Example: with num 1, the first matching pin drops num to 0 and the
                        // second matching pin is returned.
                        if (num == 0)
                            return pins[0]; // correct pin
                        num--;
                    }
                    // Pins that are not returned are released here; the returned pin keeps its
                    // reference for the caller.
                    Marshal.ReleaseComObject(pins[0]);
                    pins[0] = null;
                }
            }
            return null;
        }
    }
}
