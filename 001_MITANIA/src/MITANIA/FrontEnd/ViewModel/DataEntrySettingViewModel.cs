/*
 * Backs the data-entry settings dialog, which stores a photo folder for one field of a card. The
 * constructor takes the dialog, reads the shared field list from DataEntrySettingModel, selects
 * its current row and hooks the field combo, so each selection loads that field's saved folder
 * into path. Browse lets the user pick a folder into path. Apply saves the folder for the selected
 * field's DesignId and closes the dialog, and Cancel closes it without saving.
 */
using MITANIA.Card.FrontEnd;
using static MITANIA.Card.FrontEnd.GlobalServices;
using MITANIA.FrontEnd.Model;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Input;
using MessageBox = System.Windows.MessageBox;

namespace MITANIA.FrontEnd.ViewModel
{
    public class DataEntrySettingViewModel : ViewModelBase
    {
        #region Initialization
        public DataentrySettings objdtentry;
        /// <summary>
        /// Sets nothing up: objdtentry and SelectedView stay null.
        /// </summary>
        public DataEntrySettingViewModel()
        {
        }
        public DataEntrySettingViewModel(DataentrySettings objdy)
        {
            objdtentry = objdy;
            // The field list is a static collection, so every instance of this view model shares
            // it with filednamecollection.
            _getfieldnames = DataEntrySettingModel.GetFieldIds;
            SelectedView = (DataRowView)_getfieldnames.CurrentItem;
            objdtentry.cmb_fieldAcc.SelectionChanged += new SelectionChangedEventHandler(cmb_field_SelectionChanged);
            // When there is no current field, Apply is disabled and the reason is shown both in a
            // message box and as the button tooltip.
            if (SelectedView == null)
            {
                objdtentry.btn_applyAcc.IsEnabled = false;
                MessageBox.Show("There is no field for refering", "LORVOTO");
                objdtentry.btn_applyAcc.ToolTip = "There is no field for refering";
            }
        }
        private void cmb_field_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Loads the folder stored for the selected field's DesignId under the current card and
            // photo ids; the path setter raises PropertyChanged so bindings update.
            path = DataEntrySettingModel.GetFieldDetails(CardID, PhotoID, SelectedView["DesignId"].ToString());
        }
        
        public static ICollectionView _getfields;
        private DataRowView _selectedView;
        private DataRowView _SelectedListView;
        public static ICollectionView _getfieldnames;
        public string _path = "";
        public string _fieldid = "";

        /// <summary>
        /// These initializers copy DataEntryViewModel's static ids when the instance is created, so
        /// later changes there are not seen here.
        /// </summary>
        public string PhotoID = DataEntryViewModel.photoid;
        public string CardID = DataEntryViewModel.getcardid;
        #endregion
        #region Properties
        public ICollectionView FieldDetails
        {
            get => _getfields;
            set
            {
                _getfields = value;
                OnPropertyChanged("FieldDetails");
            }
        }

        public DataRowView SelectedView
        {
            get => _selectedView;
            set
            {
                _selectedView = value;
                OnPropertyChanged("SelectedView");
            }
        }

        public DataRowView SelectedListView
        {
            get => _SelectedListView;

            set
            {
                _SelectedListView = value;
                OnPropertyChanged("SelectedListView");
            }
        }

        public ICollectionView filednamecollection
        {
            get => _getfieldnames;

            set
            {
                _getfieldnames = value;
                OnPropertyChanged("filednamecollection");
            }
        }
        public string path
        {
            get => _path;
            set
            {
                _path = value;
                OnPropertyChanged("path");
            }
        }
        #endregion

        #region Commands
        /// <summary>Apply button: saves the chosen photo folder for the selected field.</summary>
        public ICommand apply
        {
            get => new RelayCommand(param => onapply());

        }
        private void onapply()
        {
            var fieldId = SelectedView["DesignId"].ToString();
            _fieldid = fieldId;
            // An empty path keeps the dialog open with a prompt instead of saving.
            if (path != "")
            {
                new DataEntrySettingModel().savephotopath(CardID, fieldId, path, PhotoID);
                MessageBox.Show("Settings Saved", "LORVOTO");
                ModalService.GoBackward(false);
            }
            else
            {
                MessageBox.Show("Please select a path");
            }
        }

        public ICommand browse
        {
            get => new RelayCommand(param => onbrowse());

        }
        private void onbrowse()
        {
            var FD = new FolderBrowserDialog();
            // The dialog opens at the current path, and only an OK result replaces it, so
            // cancelling keeps the previous value.
            FD.SelectedPath = path;
            if (FD.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                path = FD.SelectedPath;
            }
        }

        public ICommand Cancel
        {
            get => new RelayCommand(param => onCancel());

        }
        private void onCancel()
        {
            ModalService.GoBackward(false);
        }
        #endregion
    }
}
