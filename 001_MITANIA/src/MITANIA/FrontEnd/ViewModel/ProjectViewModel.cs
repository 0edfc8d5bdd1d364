using System;
using System.Windows.Controls;
using System.Windows.Input;
using MITANIA.Card.FrontEnd;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Backs the project screens (ProjectSettings, NewProject) and the report list (ShowReports,
    /// UserReptCriteria). projectID is the project the card design, data entry and import work in;
    /// rept is the report picked in ShowReports. The screens' members are in ProjectViewModel.Projects.cs.
    /// </summary>
    public partial class ProjectViewModel : ViewModelBase
    {
        public static long projectID;
        public static string rept = "";

        /// <summary>ShowReports: the report double-clicked (or selected when OK is pressed) becomes rept, and the list goes back with true.</summary>
        public void LstReportsMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ListBox lst = sender as ListBox;
            if (lst == null || lst.SelectedItem == null)
                return;
            rept = lst.SelectedItem.ToString();
            GlobalServices.ModalService.GoBackward(true);
        }
    }
}
