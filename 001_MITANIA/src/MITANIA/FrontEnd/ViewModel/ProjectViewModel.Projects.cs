/*
 * Lets the user create a project or open one from the list, and delete a project with its cards.
 * OK either saves the name typed into Project through SaveProject or puts the selected row's id
 * into the static projectID. Only after that does it close the modal with true; Cancel closes it
 * with false. After a delete, the project list is read again.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Input;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class ProjectViewModel : ViewModelBase
    {
        /// <summary>
        /// The list is filled here and again after each delete.
        /// </summary>
        public ProjectViewModel()
        {
            ProjectTemplates = Project.GetProjectTemplates;
        }

        #region Projects

        /// <summary>
        /// The name typed for a new project, validated through Project's IDataErrorInfo.
        /// IsNewProject is the New/Existing choice of ProjectSettings.
        /// </summary>
        public Project Project { get; } = new Project { IsNewProject = true };

        private ICollectionView _projectTemplates;
        public ICollectionView ProjectTemplates
        {
            get { return _projectTemplates; }
            set { _projectTemplates = value; OnPropertyChanged("ProjectTemplates"); }
        }

        private DataRowView _selectedProject;
        public DataRowView SelectedProject
        {
            get { return _selectedProject; }
            set { _selectedProject = value; OnPropertyChanged("SelectedProject"); }
        }

        public ICommand Ok
        {
            get { return new RelayCommand(param => onOk()); }
        }

        public ICommand DeleteProject
        {
            get { return new RelayCommand(param => onDeleteProject()); }
        }

        public ICommand Cancel
        {
            get { return new RelayCommand(param => GlobalServices.ModalService.GoBackward(false)); }
        }

        /// <summary>
        /// Creates the named project (SaveProject makes it the current one), or opens the one picked
        /// in the list; the --Select-- row (id 0) is no project.
        /// </summary>
        private void onOk()
        {
            if (Project.IsNewProject)
            {
                // An empty name or a failed save keeps the dialog open.
                if (string.IsNullOrEmpty(Project.ProjectName) || !Project.SaveProject(Project.ProjectName))
                    return;
            }
            else if (!OpenSelectedProject())
                return;
            // Reached only after a successful create or open.
            GlobalServices.ModalService.GoBackward(true);
        }

        public void LstMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (OpenSelectedProject())
                GlobalServices.ModalService.GoBackward(true);
        }

        private bool OpenSelectedProject()
        {
            // No row, or the --Select-- row with id 0, opens nothing and returns false.
            if (SelectedProject == null || SelectedProject["ProjectId"].ToString() == "0")
                return false;
            // projectID is static, so the chosen id is seen wherever ProjectViewModel.projectID is
            // read, such as the report's card list.
            projectID = Convert.ToInt64(SelectedProject["ProjectId"]);
            return true;
        }

        private void onDeleteProject()
        {
            // The placeholder row cannot be deleted.
            if (SelectedProject == null || SelectedProject["ProjectId"].ToString() == "0")
                return;
            if (MessageBox.Show("Delete the project " + SelectedProject["ProjectName"] + " with all its cards?", "LORVOTO", MessageBoxButton.YesNo, MessageBoxImage.Warning) != MessageBoxResult.Yes)
                return;
            // Cards.RemoveProject does the removal by id; the list is read again after it.
            Cards.RemoveProject(SelectedProject["ProjectId"].ToString());
            ProjectTemplates = Project.GetProjectTemplates;
        }

        #endregion
    }
}
