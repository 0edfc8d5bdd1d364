/*
 * Adds three parameterless void delegate types to the partial ImportProgress user control. This
 * part declares only these types and defines no fields or methods.
 */
using System.Windows;
using System.Windows.Controls;
using static MITANIA.Card.FrontEnd.GlobalServices;
using MITANIA.FrontEnd.Model.Admin;
using MITANIA.FrontEnd.ViewModel;

namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for ImportProgress.xaml
    /// </summary>
    public partial class ImportProgress : UserControl
    {
        public delegate void CloseFrm();

        public delegate void delChangelbl();
        public delegate void delChangeVl();
    }
}
