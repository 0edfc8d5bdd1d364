/*
 * On load, restores the previous selection by calling SelectLastSelected on the
 * DataFieldDialogViewModel that must already be this control's DataContext; any other DataContext
 * makes the cast throw.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for SmartCardMemoryMapping.xaml
    /// </summary>
    public partial class SmartCardMemoryMapping : UserControl
    {
        public SmartCardMemoryMapping()
        {
            InitializeComponent();
        }
        private void SmartCardMapping_Loaded(object sender, RoutedEventArgs e)
        {
            ((MITANIA.FrontEnd.ViewModel.DataFieldDialogViewModel)this.DataContext).SelectLastSelected();
        }
    }
}
