using System;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Backs the project screens (ProjectSettings, NewProject) and the report list (ShowReports,
    /// UserReptCriteria). projectID is the project the card design, data entry and import work in;
    /// rept is the report picked in ShowReports. The screens' members are in ProjectViewModel.2.cs.
    /// </summary>
    public partial class ProjectViewModel : ViewModelBase
    {
        public static long projectID;
        public static string rept = "";
    }
}
