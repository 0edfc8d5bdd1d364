/*
 * Decides which main sections the logged-in user may see and keeps one section active at a time.
 * The constructor shows Admin by default, hides the other views and clears every Enabled flag. It
 * then reads the user's role rows and turns on the view flag that matches each role id. The
 * Enabled properties act like a radio group: setting one to true sets the other three to false
 * through their own setters, and each setter raises PropertyChanged.
 */
using System;
using System.Data;
using MITANIA.FrontEnd.Model;
namespace MITANIA.FrontEnd.ViewModel
{
    public class MainWindowViewModel : MenuViewModel
    {
        #region Properties
        /// <summary>
        /// The backing fields are public, and chkchecked writes them directly, bypassing the
        /// setters.
        /// </summary>
        public bool _AdminView;
        public bool _CardView;
        public bool _ReportView;
        public bool _DataEntryView;
        public bool _AdminEnabled;
        public bool _CardEnabled;
        public bool _ReportEnabled;
        public bool _DataEntryEnabled;
        #endregion

        #region Initialization
        /// <summary>
        /// The first method to be called will be the initialization method.
        /// This method basically initializes the properties belonging to this 
        /// ViewModel. The supporting model class and 
        /// the Dispose method should also be implemented as good practice.
        /// </summary>
        public MainWindowViewModel()
        {
            // Only AdminView starts true; the roles below can turn other views on, but nothing
            // here turns a view off.
            AdminView = true;
            CardView = false;
            ReportView = false;
            DataEntryView = false;

            AdminEnabled = false;
            CardEnabled = false;
            ReportEnabled = false;
            DataEntryEnabled = false;
            // Runs last, so the role flags land on top of the defaults set above.
            check_permissions();
        }

        void check_permissions()
        {
            using (DataTable userroll_table = new LoginModel().user_rolls())
            {

                if (userroll_table.Rows.Count > 0)
                {
                    foreach (DataRow r in userroll_table.Rows)
                    {
                        // Each row's Rid is converted to int, and with several roles the flags add
                        // up; for example, ids 2 and 11 turn on both the Card and Report views.
                        chkchecked(Convert.ToInt32(r["Rid"]));
                    }
                }
            }
        }
        /// <summary>
        /// Maps role ids to views: 1 to Admin; 2, Roles.AllowToEditCard, 4, 13 and 14 to Card; 5 to
        /// 10 to Data Entry; 11 and 12 to Report. Any other id changes nothing.
        /// </summary>
        private void chkchecked(int rid)
        {
            switch (rid)
            {
                case 1:// admin


                    // Writing the field directly raises no PropertyChanged for AdminView.
                    _AdminView = true;
                    break;
                case 2:
                case (int)Roles.AllowToEditCard:
                case 4:
                case 13:
                case 14:
                    _CardView = true;
                    break;
                case 5:
                case 6:
                case 7:
                case 8:
                case 9:
                case 10:
                    _DataEntryView = true;
                    break;
                case 11:
                case 12:
                    _ReportView = true;
                    break;
            }
        }
        #endregion

        #region Properties
        public bool AdminView
        {
            get => _AdminView;
            set
            {
                _AdminView = value;
                OnPropertyChanged("AdminView");
            }
        }

        public bool CardView
        {
            get => _CardView;
            set
            {
                _CardView = value;
                OnPropertyChanged("CardView");
            }
        }

        public bool ReportView
        {
            get => _ReportView;
            set
            {
                _ReportView = value;
                OnPropertyChanged("ReportView");
            }
        }
        public bool DataEntryView
        {
            get => _DataEntryView;
            set
            {
                _DataEntryView = value;
                OnPropertyChanged("DataEntryView");
            }
        }
        public bool AdminEnabled
        {
            get => _AdminEnabled;
            set
            {
                _AdminEnabled = value;
                // Example: with CardEnabled true, setting AdminEnabled true sets CardEnabled
                // false, which raises its own notification, and only then raises AdminEnabled.
                // Setting a flag to false leaves the other flags alone.
                if (_AdminEnabled==true)
                {
                    CardEnabled = false;
                    DataEntryEnabled = false;
                    ReportEnabled = false;
                }
                OnPropertyChanged("AdminEnabled");
            }
        }

        public bool CardEnabled
        {
            get => _CardEnabled;
            set
            {
                _CardEnabled = value;
                // Setting the others to false cannot recurse back here, because their setters only
                // clear their siblings when given true.
                if (_CardEnabled==true)
                {
                    AdminEnabled = false;
                    DataEntryEnabled = false;
                    ReportEnabled = false;
                }
                OnPropertyChanged("CardEnabled");
            }
        }

        public bool ReportEnabled
        {
            get => _ReportEnabled;
            set
            {
                _ReportEnabled = value;
                if (_ReportEnabled == true)
                {
                    AdminEnabled = false;
                    DataEntryEnabled = false;
                    CardEnabled = false;
                }
                OnPropertyChanged("ReportEnabled");
            }
        }
        public bool DataEntryEnabled
        {
            get => _DataEntryEnabled;
            set
            {
                _DataEntryEnabled = value;
                if (_DataEntryEnabled==true)
                {
                    AdminEnabled = false;
                    ReportEnabled = false;
                    CardEnabled = false;
                }
                OnPropertyChanged("DataEntryEnabled");
            }
        }
        #endregion
    }
}
