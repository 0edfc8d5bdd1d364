// Stand-in for FormattedSlider and FormattedSlider1, the sliders of the crop dialog (contrast,
// brightness, sharpness, transparency, chroma). The callers read only Value, so WPF's Slider
// does the work.
using System.Windows.Controls;

namespace MITANIA.FrontEnd.Controls
{
    public class FormattedSlider : Slider
    {
    }

    public class FormattedSlider1 : Slider
    {
    }
}
