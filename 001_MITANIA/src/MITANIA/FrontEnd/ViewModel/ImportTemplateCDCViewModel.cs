/*
 * Backs the template import form. Each assignment to TemplateName reruns ValidateProperties, which
 * checks the name against existing card names and the naming rules and sets Warning and
 * AllPropertiesValid. The import command does nothing until AllPropertiesValid is true.
 * ValidateCtrl then checks the chosen file and the name, and only after that does
 * ImportTemplateModel import the file for ImportTemplateCDC.projectID. ImportPath is set from the
 * file dialog, and both import and close return through the modal service.
 */
using MITANIA.FrontEnd.Model;
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using MITANIA.FrontEnd;
using MITANIA.Card.FrontEnd;
using System.Windows.Forms;
using System.IO;
using System.Data;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// View model behind the template import form: picks an .lorvoto file, checks the new template
    /// name and hands both to ImportTemplateModel.
    /// </summary>
    public class ImportTemplateCDCViewModel : ViewModelBase
    {
        #region Members
        private ImportTemplateModel importTemplateModel = new ImportTemplateModel();
        private string _importPath;
        private string _templateName;
        private bool _allPropertiesValid = false;
        private string _Warning;
        public Grid grdMain = new Grid();
        #endregion

        #region Constructor
        public ImportTemplateCDCViewModel()
        {
        }
        #endregion

        #region Properties
        public string ImportPath
        {
            get { return _importPath; }
            set
            {
                _importPath = value;
                OnPropertyChanged("ImportPath");
            }
        }
        public string TemplateName
        {
            get { return _templateName; }
            set
            {
                _templateName = value;
                ValidateProperties();
                OnPropertyChanged("TemplateName");
            }
        }
        public bool AllPropertiesValid
        {
            get { return _allPropertiesValid; }
            set
            {
                _allPropertiesValid = value;
                OnPropertyChanged("AllPropertiesValid");
            }
        }

        public string Warning
        {
            get { return _Warning; }
            set
            {
                _Warning = value;
                OnPropertyChanged("Warning");
            }
        }
        #endregion

        #region Commands
        public ICommand SelectTemplate
        {
            // Each read of a command property builds a new RelayCommand around the matching
            // handler.
            get { return new RelayCommand(param => onSelectTemplate(param)); }

        }
        public ICommand ImportTemplate
        {
            get { return new RelayCommand(param => onImportTemplate(param)); }

        }

        public ICommand CloseForm
        {
            get { return new RelayCommand(param => onCloseForm(param)); }
        }
        #endregion

        #region Validation
        protected bool ValidateCtrl()
        {
            // File.Exists is false for a null or empty path, so this also catches the case where
            // no file was ever picked.
            if (!File.Exists(ImportPath))
            {
                System.Windows.MessageBox.Show("Enter a Valid File Name");
                return false;
            }
            else if (TemplateName == "" || TemplateName == null)
            {
                System.Windows.MessageBox.Show("Enter a Template Name");
                return false;
            }
            else
            {
                importTemplateModel.NewCardName = TemplateName;
                if (importTemplateModel.CardNameExistsCheck)
                {
                }
                return true;
            }

        }
        #endregion

        #region Button Events
        /// <summary>
        /// On success the message is shown and the form goes back to the design screen; otherwise
        /// it stays open.
        /// </summary>
        private void onImportTemplate(object param)
        {
            // The validity flag is checked first. ValidateCtrl and the import then run only while
            // the name has passed ValidateProperties, and && stops the import when ValidateCtrl
            // returns false.
            if (!AllPropertiesValid)
                return;
            if (ValidateCtrl() && importTemplateModel.ImportTemplate(_importPath, _templateName, ImportTemplateCDC.projectID))
            {
                System.Windows.Forms.MessageBox.Show("Template Imported Successfully");
                GlobalServices.ModalService.GoBackward(true);
            }
        }
        private void onSelectTemplate(object param)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            // Set filter for file extension and default file extension 
            dlg.DefaultExt = ".lorvoto";
            // Only files with the .lorvoto extension are listed in the dialog.
            dlg.Filter = "ID Card Templates (.lorvoto)|*.lorvoto";

            DialogResult Result = dlg.ShowDialog();
            if (Result == DialogResult.OK)
            {
                // Cancelling the dialog leaves the previous ImportPath unchanged.
                ImportPath = dlg.FileName;
            }
        }
        private void onCloseForm(object param)
        {
            GlobalServices.ModalService.GoBackward(true);
        }
        private void ValidateProperties()
        {
            // Reset first so any early return leaves the name marked invalid. A null or empty name
            // sets no new warning, so Warning keeps its last text while the flag stays false.
            AllPropertiesValid = false;
            if (TemplateName != null)
            {
                // The duplicate check ignores case: with an existing card named Badge, typing
                // badge sets the warning and stops here. Cards.ListOfCard() is queried on every
                // assignment.
                foreach (DataRow dr in Cards.ListOfCard().Rows)
                {
                    if (dr["CardName"].ToString().ToLower().Equals(TemplateName.ToLower()))
                    {
                        Warning = "Card Name already exists";
                        return;
                    }
                }
            }

            if (!String.IsNullOrEmpty(TemplateName))
            {
                // Examples: 1Badge fails the first-letter rule. My Badge fails the pattern because
                // the inner space survives Trim. Badge1 with a trailing space passes, since Trim
                // drops the space before the pattern test.
                if (!char.IsLetter(TemplateName[0]))
                    Warning = "Card Name should start with alphabet";
                else if (!System.Text.RegularExpressions.Regex.Match(TemplateName.Trim(), "^[a-zA-Z0-9]*$").Success)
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
        #endregion

    }
}
