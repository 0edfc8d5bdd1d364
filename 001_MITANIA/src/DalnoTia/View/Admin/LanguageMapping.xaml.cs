using System.Windows;
using System.Windows.Controls;

namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for LanguageMapping.xaml
    /// </summary>
    public partial class LanguageMapping : UserControl
    {
        public LanguageMapping()
        {
            // Creates tabControl1 and the five tabs declared in the XAML.
            InitializeComponent();
        }
    }
}
