/*
 * Drives the template export dialog. The constructor loads the project templates; picking a
 * project sets the model's CardId and loads that project's card templates, which the view lists.
 * Export asks for a folder and hands each selected card row to ExportTemplateModel.ExportTemplate,
 * with its data unless TemplateOnly is set, then closes. Closing removes the dialog element from
 * grdMain and, when IsDEntry is set, also leaves the modal service.
 */
using MITANIA.FrontEnd.Model;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Forms;
using System.Data;

namespace MITANIA.FrontEnd.ViewModel
{
    public class ExportTemplateViewModel : ViewModelBase
    {
        #region Variables
        /// <summary>
        /// onCloseForm removes the dialog element from this grid's children.
        /// </summary>
        public Grid grdMain = new Grid();
        ExportTemplateModel exportTemplateModel = new ExportTemplateModel();

        /// <summary>
        /// Static, so one value is shared by every instance; each close resets it to false.
        /// </summary>
        public static Boolean IsDEntry = false; 

        #endregion 
        #region Constructor
        public ExportTemplateViewModel()
        {
            // Setting TemplateOnly through its setter also clears TemplateAndData, so the dialog
            // starts in template-only mode.
            ProjectTemplates = exportTemplateModel.GetProjectTemplates;
            TemplateOnly = true;
        }
        #endregion
        #region Property
        ICollectionView _projectTemplates;
        public ICollectionView ProjectTemplates
        {
            get
            {
                return _projectTemplates;
            }

            set
            {
                _projectTemplates = value;
                OnPropertyChanged("ProjectTemplates");
            }
        }

        DataRowView _selectedProject;
        public DataRowView SelectedProject
        {
            get
            {
                return _selectedProject;
            }

            set
            {
                _selectedProject = value;
                // CardId must be set from column 0 of the chosen row before GetCardTemplates is
                // read, so these two lines keep this order.
                exportTemplateModel.CardId = value[0].ToString();
                CardTemplates = exportTemplateModel.GetCardTemplates;
                OnPropertyChanged("SelectedProject");
            }
        }

        ICollectionView _cardTemplates;
        public ICollectionView CardTemplates
        {
            get
            {
                return _cardTemplates;
            }

            set
            {
                _cardTemplates = value;
                OnPropertyChanged("CardTemplates");
            }
        }

        bool _selectAllChecked;
        public bool SelectAllChecked
        {
            get
            {
                return _selectAllChecked;
            }

            set
            {
                _selectAllChecked = value;
                OnPropertyChanged("SelectAllChecked");
            }
        }

        bool _templateOnly;
        public bool TemplateOnly
        {
            get
            {
                return _templateOnly;
            }

            set
            {
                _templateOnly = value;
                // The two options exclude each other: setting TemplateAndData true sets
                // TemplateOnly false, whose setter sees false and leaves TemplateAndData alone, so
                // the calls stop after one step. Clearing one does not set the other.
                if (_templateOnly)
                    TemplateAndData = false;
                OnPropertyChanged("TemplateOnly");
            }
        }

        bool _templateAndData;
        public bool TemplateAndData
        {
            get
            {
                return _templateAndData;
            }

            set
            {
                _templateAndData = value;
                if (_templateAndData)
                    TemplateOnly = false;
                OnPropertyChanged("TemplateAndData");

            }
        }

        bool _exportType;
        public bool ExportType
        {
            get
            {
                return _exportType;
            }

            set
            {
                _exportType = value;
                OnPropertyChanged("ExportType");
            }
        }

        #endregion 

        #region Command
        public ICommand CloseForm
        {
            get { return new RelayCommand(param => onCloseForm(param)); }
        }

        public ICommand SelectAll
        {
            get { return new RelayCommand(param => onSelectAll(param)); }
        }

        public ICommand UncheckItem
        {
            get { return new RelayCommand(param => onUncheckItem()); }
        }

        public ICommand ExportTemplate
        {
            get { return new RelayCommand(param => onExportTemplate(param)); }
        }

        /// <summary>
        /// The parameter is a list: item 0 is the element to close, item 1 the card ListView. Data
        /// is exported whenever TemplateOnly is false, including when both options are cleared.
        /// With no selection it returns without closing; a cancelled folder choice exports nothing
        /// but still closes. Rows need CardId and CardName columns.
        /// </summary>
        private void onExportTemplate(object param)
        {
            List<object> list = (List<object>)param;
            System.Windows.Controls.ListView listView = (System.Windows.Controls.ListView)list[1];
            Boolean exportType = false;
            if (!TemplateOnly)
                exportType = true;
            if (!(listView.SelectedItems.Count > 0))
            {
                System.Windows.MessageBox.Show("No Card(s) to Export");
                return;
            }
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            if (fbd.ShowDialog() == DialogResult.OK)
            {
                String ExportPath = fbd.SelectedPath;
                foreach (DataRowView drView in listView.SelectedItems)
                    exportTemplateModel.ExportTemplate(drView["CardId"].ToString(), drView["CardName"].ToString(), exportType, ExportPath);
                System.Windows.MessageBox.Show("Template(s) Exported Successfully !!!");
            }
            onCloseForm(list[0]);
            
        }

        #endregion

        #region CommandMethods

        /// <summary>
        /// Steps the modal service back with false only when IsDEntry is set, then clears IsDEntry,
        /// so each opening from data entry must set it again.
        /// </summary>
        private void onCloseForm(object param)
        {
            if (IsDEntry)
                MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(false);

            if (grdMain != null)
                grdMain.Children.Remove((UIElement)param);
            IsDEntry = false;
            
            
        }

        private void onSelectAll(object param)
        {
            System.Windows.Controls.ListView listView = (System.Windows.Controls.ListView)param;
            if (SelectAllChecked)
                listView.SelectAll();
            else
                listView.UnselectAll();
        }

        /// <summary>
        /// Clears the select-all check without deselecting the other items.
        /// </summary>
        private void onUncheckItem()
        {
            SelectAllChecked = false;
        }

        #endregion
    }
}
