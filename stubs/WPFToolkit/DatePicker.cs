// Stand-in for the WPF Toolkit's Microsoft.Windows.Controls.DatePicker: WPF's own DatePicker
// under the toolkit's names (SelectedDate and the rest come from it).
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.microsoft.com/wpf/2008/toolkit", "Microsoft.Windows.Controls")]

namespace Microsoft.Windows.Controls
{
    public class DatePicker : System.Windows.Controls.DatePicker
    {
    }
}
