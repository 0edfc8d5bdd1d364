/*
 * Backs the template import form: the user picks a project, a .lorvoto file and a new card name,
 * and ImportTemplateModel copies the template into that project. Validation runs in two stages.
 * Setting TemplateName triggers ValidateProperties, which updates Warning and AllPropertiesValid
 * as the user types. The import command then requires that flag and runs ValidateCtrl, which shows
 * a message box for the first failing check and asks the model whether the name is taken.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MITANIA.FrontEnd.Model;
using System.Data;
using System.ComponentModel;
using Microsoft.Win32;
using System.Data.SQLite;
using System.IO;
using System.Windows;
using MITANIA.Card.FrontEnd;
using System.Windows.Controls;

namespace MITANIA.FrontEnd.ViewModel
{
    public class ImportTemplateViewModel : ViewModelBase
    {
        private ImportTemplateModel importTemplateModel = new ImportTemplateModel();
        /// <summary>
        /// When true, closing the form also steps back through the modal service; otherwise closing
        /// only removes the form from grdMain.
        /// </summary>
        public static bool IsDEntry = false;
        public Grid grdMain = new Grid();
        public ImportTemplateViewModel()
        {
            ProjectTemplates = importTemplateModel.GetProjectTemplates;

        }


        private ICollectionView _projectTemplates = null;
        /// <summary> 
        /// Retrieve and set list of template for project 
        /// </summary> 
        public ICollectionView ProjectTemplates
        {
            get { return _projectTemplates; }
            set { _projectTemplates = value; OnPropertyChanged("ProjectTemplates"); }
        }

        private DataRowView _selectedProject = null;
        /// <summary> 
        /// Retrieve and set the selected project 
        /// </summary> 
        public DataRowView SelectedProject
        {
            get { return _selectedProject; }
            set { _selectedProject = value; OnPropertyChanged("SelectedProject"); }
        }

        private string _importPath = null;
        /// <summary> 
        /// Retrieve and set template path chosen by user 
        /// </summary> 
        public string ImportPath
        {
            get { return _importPath; }
            set { _importPath = value; OnPropertyChanged("ImportPath"); }
        }

        private string _templateName = null;
        /// <summary> 
        /// Retrieve and set name for template chosen by user 
        /// </summary> 
        public string TemplateName
        {
            get { return _templateName; }
            // ValidateProperties runs before the change notice, so Warning and AllPropertiesValid
            // are current when the view reacts to TemplateName.
            set { _templateName = value; ValidateProperties(); OnPropertyChanged("TemplateName"); }
        }

        private bool _allPropertiesValid = false;
        /// <summary> 
        /// This is to enable the button only if all the validations succeeds 
        /// </summary>
        public bool AllPropertiesValid
        {
            get { return _allPropertiesValid; }
            set { _allPropertiesValid = value; OnPropertyChanged("AllPropertiesValid"); }
        }


        private string _Warning = "";
        public string Warning
        {
            get { return _Warning; }
            set { _Warning = value; OnPropertyChanged("Warning"); }
        }

        /// <summary> 
        /// To open a browse file dialog 
        /// </summary> 
        public ICommand SelectTemplate
        {
            get
            {
                return new RelayCommand(param => onSelectTemplate(param));
            }
        }

        /// <summary> 
        /// To import the template into the project 
        /// </summary> 
        public ICommand ImportTemplate
        {
            get
            {
                return new RelayCommand(param => onImportTemplate(param));
            }
        }

        public ICommand CloseForm
        {
            get
            {
                return new RelayCommand(param => onCloseForm(param));
            }
        }

        /// <summary>
        /// Checks run in the order project, file, name, name in use, and stop at the first failure.
        /// A null ImportPath fails File.Exists, so a file that was never chosen is reported as an
        /// invalid file name.
        /// </summary>
        protected bool ValidateCtrl()
        {
            if (SelectedProject == null)
            {
                MessageBox.Show("Select a Project from List");
                return false;
            }
            if (!System.IO.File.Exists(ImportPath))
            {
                MessageBox.Show("Enter a Valid File Name");
                return false;
            }
            else if (TemplateName == "" || TemplateName == null)
            {
                MessageBox.Show("Enter a Template Name");
                return false;
            }
            else
            {
                importTemplateModel.NewCardName = TemplateName;
                if (importTemplateModel.CardNameExistsCheck)
                {
                    MessageBox.Show("Template Name Already Exists", "Template Name Already Exists", MessageBoxButton.OK, MessageBoxImage.Error);
                    return false;
                }
            }
            return true;
        }

        private void onImportTemplate(object param)
        {
            // The && stops early, so no message boxes appear while the typed name is still flagged
            // by ValidateProperties.
            if (AllPropertiesValid && ValidateCtrl())
            {
                // A false result from the model leaves the form open, with no message from here.
                if (importTemplateModel.ImportTemplate(ImportPath, TemplateName, SelectedProject["ProjectId"].ToString()))
                {
                    MessageBox.Show("Card imported successfully", "LORVOTO", MessageBoxButton.OK, MessageBoxImage.Warning);
                    if (grdMain != null)
                        onCloseForm(param);
                }
            }
        }

        private void onSelectTemplate(object param)
        {
            System.Windows.Forms.OpenFileDialog dlg = new System.Windows.Forms.OpenFileDialog();
            dlg.DefaultExt = ".lorvoto";
            dlg.Filter = "ID Card Templates (.lorvoto)|*.lorvoto";
            // A cancelled dialog leaves ImportPath unchanged.
            if (dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                ImportPath = dlg.FileName;
            }
        }

        /// <summary>
        /// param must be the UIElement to remove from grdMain.
        /// </summary>
        private void onCloseForm(object param)
        {
            if (IsDEntry)
                GlobalServices.ModalService.GoBackward(false);
            if (grdMain != null)
                grdMain.Children.Remove((UIElement)param);
        }

        /// <summary>
        /// Resets the flag first, so every early exit leaves the import disabled. The name is
        /// compared case-insensitively with every existing CardName, then must start with a letter
        /// and, once trimmed, contain only ASCII letters and digits. For example, "Staff2" passes,
        /// "2Staff" fails the first-letter rule and "Staff Card" fails the alphanumeric rule. An
        /// empty name leaves Warning as it was.
        /// </summary>
        private void ValidateProperties()
        {
            AllPropertiesValid = false;
            if (TemplateName != null)
            {
                // A match returns at once, so the character checks below don't overwrite this
                // warning.
                foreach (DataRow row in Cards.ListOfCard().Rows)
                    if (row["CardName"].ToString().ToLower().Equals(TemplateName.ToLower()))
                    {
                        Warning = "Card Name already exists";
                        return;
                    }
            }
            if (!string.IsNullOrEmpty(TemplateName))
            {
                if (!char.IsLetter(TemplateName[0]))
                    Warning = "Card Name should start with alphabet";
                else
                    if (!System.Text.RegularExpressions.Regex.Match(TemplateName.Trim(), "^[a-zA-Z0-9]*$").Success)
                    {
                        Warning = "Only Alphanumeric is Allowed";
                    }
                    else
                    {
                        Warning = "";
                        AllPropertiesValid = true;
                    }
            }
        }
    }
}
