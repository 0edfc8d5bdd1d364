/*
 * Works out which admin views the current user may open, then provides the menu commands that swap
 * admin screens into a shared Grid. The constructor reads the user's role rows and turns on one
 * visibility flag for each recognised role id. Every screen command expects the target Grid as its
 * command parameter. Most commands clear that Grid, add a new view, and pass the Grid to the
 * view's view model through grdMain. The two printer screens clear the Grid but are shown through
 * the modal service instead. The export and import template commands first check that the software
 * is registered.
 */
using System;
using System.Data;
using System.Windows;
using System.Windows.Input;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;
using MITANIA.FrontEnd.Model.Admin;
using System.Windows.Controls;
using MITANIA.FrontEnd.Common;
using MITANIA.Card.FrontEnd.Admin;
using DalnoTia.Utilities;

namespace MITANIA.FrontEnd.ViewModel
{
    public class AdminViewModel:ViewModelBase
    {
        public static Window CurrentWindow;

        /// <summary>
        /// The flags are only ever switched on, never off, so a single matching row is enough to
        /// enable a view. For example, role rows with Rid 1 and 10 leave AdminView and ExportView
        /// true and ImportView false.
        /// </summary>
        public AdminViewModel()
        {
            AdminView = false;
            DataTable dt = new LoginModel().user_rolls();
            if (dt.Rows.Count > 0)
            {
                foreach (DataRow row in dt.Rows)
                    chkchecked(Convert.ToInt32(row["Rid"]));
            }
        }
       

        /// <summary>
        /// Maps one role id to one view flag. Ids other than 1, 9 and 10 are ignored. A flag that
        /// is already true stays true.
        /// </summary>
        private void chkchecked(int rid)
        {
            switch (rid)
            {
                case 1:
                    AdminView = true;
                    break;
                case 9:
                    ImportView = true;
                    break;
                case 10:
                    ExportView = true;
                    break;
            }
        }

        /// <summary>
        /// Public backing field: writing to it directly changes the value without raising
        /// PropertyChanged, so bound controls keep the old text.
        /// </summary>
        public string _toolbartext = "Ready";
        public string toolbartext
        {
            get
            {
                return _toolbartext;
            }
            set
            {
                _toolbartext = value;
                OnPropertyChanged("toolbartext");
            }
        }

        #region "Roles View"

        /// <summary>
        /// Like the other role flags, the backing field is public, and writing to it directly
        /// bypasses change notification. Only the constructor's role loop sets the property.
        /// </summary>
        public bool _AdminView;
        public bool AdminView
        {
            get
            {
                return _AdminView;
            }
            set
            {
                _AdminView = value;
                OnPropertyChanged("AdminView");
            }
        }

        public bool _ExportView = false;
        public bool ExportView
        {
            get
            {
                return _ExportView;
            }
            set
            {
                _ExportView = value;
                OnPropertyChanged("ExportView");
            }
        }

        public bool _ImportView = false;
        public bool ImportView
        {
            get
            {
                return _ImportView;
            }
            set
            {
                _ImportView = value;
                OnPropertyChanged("ImportView");
            }
        }

        /// <summary>
        /// Each read of a command property returns a new RelayCommand. The parameter must be a
        /// Grid, or the cast in the handler throws InvalidCastException.
        /// </summary>
        public ICommand Useraccount
        {
            get
            {

                return new RelayCommand(param => Useraccounteditor(param));
            }
        }

        /// <summary>
        /// The view is added before grdMain is set, so the view model gets the Grid only after the
        /// view is already in it. The cast assumes UserAccount creates a useraccountViewModel as
        /// its DataContext.
        /// </summary>
        private void Useraccounteditor(object param)
        {
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            UserAccount _userAccount = new UserAccount();
            MainView.Children.Add(_userAccount);
            ((useraccountViewModel)_userAccount.DataContext).grdMain = MainView;
        }
        #endregion

        #region PlugIns

        public ICommand printerplugins
        {
            get
            {

                return new RelayCommand(param => onprinterplugins(param));
            }
        }

        /// <summary>
        /// The Grid is cleared but the plugin view is never added to it, so the main area stays
        /// empty while the modal view is open.
        /// </summary>
        private void onprinterplugins(object param)
        {
            PrinterPlug_ins printerplugins = new PrinterPlug_ins();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            // Shown through the modal service, whose GoBackward its OK and Apply call.
            GlobalServices.ModalService.NavigateTo(printerplugins, null);
        }

        #endregion

        #region Printer Configurations

        public ICommand PrinterConfiguration
        {
            get
            {
                return new RelayCommand(param => onPrinterConfiguration(param));
            }
        }
        /// <summary>
        /// Follows the same path as the plugin command: the Grid is emptied and the configuration
        /// view is shown modally rather than added to the Grid.
        /// </summary>
        private void onPrinterConfiguration(object param)
        {
            MITANIA.Card.FrontEnd.PrinterConfiguration printercon = new MITANIA.Card.FrontEnd.PrinterConfiguration();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            // Shown through the modal service, whose GoBackward its OK and Apply call.
            GlobalServices.ModalService.NavigateTo(printercon, null);
        }
        #endregion

        #region  language

        public ICommand language
        {
            get
            {
                return new RelayCommand(param => languages(param));
            }
        }

        /// <summary>
        /// The cast assumes the language view builds a LanguageViewModel as its DataContext;
        /// grdMain receives the Grid the view now sits in.
        /// </summary>
        private void languages(object param)
        {
            MITANIA.Card.FrontEnd.language lang = new MITANIA.Card.FrontEnd.language();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            MainView.Children.Add(lang);
            ((LanguageViewModel)lang.DataContext).grdMain = MainView;
        }

        #endregion

        #region SystemPath

        public ICommand systempath
        {
            get
            {
                return new RelayCommand(param => onsystempath(param));
            }
        }
        /// <summary>
        /// Unlike the other screens, no Grid is passed to the SystemPath view's data context; the
        /// view is only placed in the Grid.
        /// </summary>
        private void onsystempath(object param)
        {
            SystemPath syspath = new SystemPath();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            MainView.Children.Add(syspath);
        }
        #endregion

        #region toolbar
        public ICommand toolbarvs
        {
            get
            {
                return new RelayCommand(param => toolbar(param));
            }
        }
        private void toolbar(object param)
        {
        }
        #endregion

        #region statusbar
        public ICommand statusbarvs
        {
            get
            {
                return new RelayCommand(param => statusbar(param));
            }
        }
        private void statusbar(object param)
        {
        }
        #endregion

        #region Import Cards
        public ICommand importproject
        {
            get
            {
                return new RelayCommand(param => onimportproject(param));
            }
        }

        private void onimportproject(object param)
        {
            ImportProjects importproject = new ImportProjects();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            MainView.Children.Add(importproject);
            ((ImportProjectViewModel)importproject.DataContext).grdMain = MainView;
        }
        #endregion

        #region Export Cards
        public ICommand ExportCards
        {
            get
            {
                return new RelayCommand(param => onExportCards(param));
            }
        }

        /// <summary>
        /// When the registration check fails, only the message box appears and the current contents
        /// of the Grid are left untouched.
        /// </summary>
        private void onExportCards(object param)
        {
            if (!UtilityFunctions.CheckRegisteredOrNot())
            {
                MessageBox.Show("To use Export/Import template you have to register the software.");
            }
            else
            {
                ExportTemplate exporttemplate = new ExportTemplate();
                Grid MainView = (Grid)param;
                MainView.Children.Clear();
                MainView.Children.Add(exporttemplate);
                // IsDEntry is static, so setting it to false affects every
                // ExportTemplateViewModel, not just the one attached to this view. It is set after
                // the view has been constructed.
                ExportTemplateViewModel.IsDEntry = false;
                ((ExportTemplateViewModel)exporttemplate.DataContext).grdMain = MainView;
            }
        }
        #endregion

        #region Import Template
        public ICommand ImportCards
        {
            get
            {
                return new RelayCommand(param => onImportCards(param));
            }
        }
                
        #endregion

        #region AboutLORVOTO

        public ICommand AboutLORVOTO
        {
            get
            {
                return new RelayCommand(param => onAboutLORVOTO(param));
            }
        }

        /// <summary>
        /// Same pattern as the other screens: clear the Grid, add the about view, then hand the
        /// Grid to its AboutLORVOTOViewModel.
        /// </summary>
        private void onAboutLORVOTO(object param)
        {
            MITANIA.Card.FrontEnd.AboutLORVOTO AboutLORVOTO = new MITANIA.Card.FrontEnd.AboutLORVOTO();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            MainView.Children.Add(AboutLORVOTO);
            ((AboutLORVOTOViewModel)AboutLORVOTO.DataContext).grdMain = MainView;
        }

        #endregion

        /// <summary>
        /// Gated by the same registration check and message as the export command, and it also
        /// leaves the Grid alone when that check fails.
        /// </summary>
        private void onImportCards(object param)
        {
            if (!UtilityFunctions.CheckRegisteredOrNot())
            {
                MessageBox.Show("To use Export/Import template you have to register the software.");
            }
            else
            {
                // Set before ImportTemplate is constructed, so the static flag already reads false
                // when the view and its view model are created.
                ImportTemplateViewModel.IsDEntry = false;
                ImportTemplate importtemplate = new ImportTemplate();
                Grid MainView = (Grid)param;
                MainView.Children.Clear();
                MainView.Children.Add(importtemplate);
                ((ImportTemplateViewModel)importtemplate.DataContext).grdMain = MainView;
            }
        }
        #region Database Setup

        public ICommand SetDatabase
        {
            get
            {
                return new RelayCommand(param => onSetDatabase(param));
            }
        }
        
        /// <summary>
        /// The cast assumes SetDatabase creates a SetDatabaseViewModel as its DataContext; that
        /// instance receives the Grid.
        /// </summary>
        private void onSetDatabase(object param)
        {
            MITANIA.Card.FrontEnd.SetDatabase sd = new MITANIA.Card.FrontEnd.SetDatabase();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            MainView.Children.Add(sd);
            ((SetDatabaseViewModel)sd.DataContext).grdMain = MainView;
        }
        #endregion

        public ICommand LiveLink
        {
            get
            {
                return new RelayCommand(param => onLiveLink(param));
            }
        }
        /// <summary>
        /// Here the command builds the LiveLinkViewModel itself and replaces the view's DataContext
        /// with it. grdMain is then set on that new instance.
        /// </summary>
        private void onLiveLink(object param)
        {
            MITANIA.Card.FrontEnd.LiveLink liveLink = new MITANIA.Card.FrontEnd.LiveLink();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            MainView.Children.Add(liveLink);
            LiveLinkViewModel liveLinkViewModel = new LiveLinkViewModel();
            liveLink.DataContext = liveLinkViewModel;
            liveLinkViewModel.grdMain = MainView;
        }

        #region ImportFromExcel
        public ICommand ImportFromExcel
        {
            get
            {
                return new RelayCommand(param => onImportFromExcel(param));
            }
        }
        /// <summary>
        /// ExcelControls is created here, set as the view's DataContext, and given the Grid; the
        /// view does not supply its own view model.
        /// </summary>
        private void onImportFromExcel(object param)
        {
            MITANIA.Card.FrontEnd.Admin.ImportFromExcel ich = new MITANIA.Card.FrontEnd.Admin.ImportFromExcel();
            Grid MainView = (Grid)param;
            MainView.Children.Clear();
            MainView.Children.Add(ich);
            ExcelControls exclcontroller = new ExcelControls();
            ich.DataContext = exclcontroller;
            exclcontroller.grdMain = MainView;
        }
        #endregion
    }
}
