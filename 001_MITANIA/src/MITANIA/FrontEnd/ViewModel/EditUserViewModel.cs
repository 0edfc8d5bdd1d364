/*
 * Backs a dialog that creates or edits a user account; the constructor the caller picks sets the
 * mode string in type, and the edit constructor preloads the form from MainWindowModel.getuids.
 * The text setters recompute AllPropertiesValid as the user types. validity reads the dialog's
 * controls directly and shows a warning label for the first failed rule. The Privileges and Finish
 * commands fill the uname, description and password fields, which EditUserModel receives through
 * this instance, then save. The static objuavm must be set through the AdminFormViewModel
 * constructor before any save, because saving refreshes its user list.
 */
using System;
using MITANIA.Card.FrontEnd;
using System.Windows.Input;
using MITANIA.FrontEnd.Model;
using System.Windows.Controls;
using System.IO.Ports;
using System.Data;
using System.Windows;
using System.ComponentModel;
using System.Management;

namespace MITANIA.FrontEnd.ViewModel
{
    public class EditUserViewModel : ViewModelBase
    {
        #region prove
        public ICollectionView _getuser;
        /// <summary>
        /// Id of the account being edited; stays 0 until the edit constructor sets it or
        /// insertvalue returns the id of a new account.
        /// </summary>
        public int uid = 0;
        /// <summary>
        /// The dialog whose controls this view model reads and writes directly; the constructors
        /// replace this default instance with the caller's dialog.
        /// </summary>
        public MITANIA.Card.FrontEnd.EditUser objedu = new EditUser();
        /// <summary>
        /// Mode string compared with "new" and "edit"; when saving, any value other than "edit"
        /// takes the insert path in onpriveliges.
        /// </summary>
        public string type = "";
        public string uname = "";
        public string description = "";
        public string password = "";
        #endregion

        #region constrocter
        public EditUserViewModel()
        {

        }
        /// <summary>
        /// For a new account; when tpe is "new" the Finish button is hidden, so saving can only go
        /// through the Privileges command.
        /// </summary>
        public EditUserViewModel(EditUser e, string tpe)
        {
            type = tpe;
            objedu = e;
            if (type == "new")
                objedu.btn_finishAcc.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Loads account id into the form from the first row of getuids: column 3 is the name,
        /// column 0 the description and column 1 the password. The password fills both boxes so the
        /// confirmation check passes. The backing fields are assigned directly, so the setters'
        /// validation does not run here.
        /// </summary>
        public EditUserViewModel(EditUser e, int id, string tpe)
        {
            type = tpe;
            uid = id;
            objedu = e;
            if (type == "edit")
                AllPropertiesValid = true;
            MainWindowModel objmw = new MainWindowModel(uid);
            DataTable dt = objmw.getuids();
            // An empty table makes Rows[0] throw.
            DataRow dr = dt.Rows[0];
            _txtusrname = dr[3].ToString();
            _txtdescripion = dr[0].ToString();
            objedu.passwdbxAcc.Password = dr[1].ToString();
            objedu.passwdbx2Acc.Password = dr[1].ToString();
        }
        #endregion
        /// <summary>
        /// Shared by every instance; the single-argument constructor sets it, and it is used after
        /// saves to refresh the admin form's user list.
        /// </summary>
        public static AdminFormViewModel objuavm;
        public EditUserViewModel(AdminFormViewModel uavm)
        {
            objuavm = uavm;
        }
        #region property
        public string _txtusrname;
        public string txtusrname
        {
            get
            {
                return _txtusrname;
            }
            set
            {
                _txtusrname = value;
                // Valid only when the name is non-empty, alphanumeric after trimming, and starts
                // with a letter: "ab12" passes, "1ab" fails. The empty test short-circuits before
                // IsLetter, which would throw on index 0. Each setter overwrites the flag for its
                // own field only, so the flag reflects whichever field changed last.
                AllPropertiesValid = (_txtusrname != "" && CheckAlphaNumeric(_txtusrname)&&char.IsLetter(_txtusrname,0));
                OnPropertyChanged("txtusrname");
            }
        }
        public string _txtdescripion;
        public string txtdescripion
        {
            get
            {
                return _txtdescripion;
            }
            set
            {
                _txtdescripion = value;
                // Same rule as the name, except that inner spaces are allowed: "Head office"
                // passes. Trimming happens only inside the regex check, so the stored value keeps
                // any trailing space.
                AllPropertiesValid = (_txtdescripion != "" && CheckAlphaNumericwitpoutspace(_txtdescripion)&&char.IsLetter(_txtdescripion,0));
                OnPropertyChanged("txtdescripion");
            }
        }

        /// <summary>
        /// Called with "uname" or "des" to check the live text, reporting through message boxes
        /// rather than labels. It enables the privileges button once both backing fields are
        /// non-null.
        /// </summary>
        public void check(string tpe)
        {
            if (tpe == "uname")
            {
                if (_txtusrname != null && _txtdescripion != null)
                    objedu.btn_privilagesAcc.IsEnabled = true;
                char[] nameChars = _txtusrname.ToCharArray();

                if (nameChars.Length > 0 && char.IsDigit(nameChars[0]) == true)
                {
                    MessageBox.Show("cannot enter  digit first");
                    objedu.txt_unameAcc.Clear();
                }
                // Every pass tests the first character, and a non-alphanumeric first character
                // clears the box and stops the loop. Otherwise one message is shown per
                // non-alphanumeric character, so "a b c" shows two.
                foreach (char ch in _txtusrname)
                {
                    if (char.IsDigit(nameChars[0]) == false && char.IsLetter(nameChars[0]) == false)
                    {
                        MessageBox.Show("user name cannot support this character");
                        objedu.txt_unameAcc.Clear();
                        break;
                    }
                    else if (char.IsDigit(ch) == false && char.IsLetter(ch) == false)
                        MessageBox.Show("user name must accept string or digits");
                }
            }
            else if (tpe == "des")
            {

                if (_txtusrname != null && _txtdescripion != null)
                    objedu.btn_privilagesAcc.IsEnabled = true;
                char[] descriptionChars = _txtdescripion.ToCharArray();
                foreach (char ch in _txtdescripion)
                {
                    if (char.IsDigit(descriptionChars[0]) == false && char.IsLetter(descriptionChars[0]) == false)
                    {
                        MessageBox.Show("user name cannot support this character");
                        objedu.txt_descriptionAcc.Clear();
                        break;
                    }
                    else if (char.IsDigit(ch) == false && char.IsLetter(ch) == false)
                        MessageBox.Show(" user name must accept string or digits");
                }

            }
           
        }
        private bool _allPropertiesValid;
        public bool AllPropertiesValid
        {
            get { return _allPropertiesValid; }
            set
            {
                _allPropertiesValid = value;
                OnPropertyChanged("AllPropertiesValid");
            }
        }

        /// <summary>
        /// Regex for checking value is an alpha numeric 
        /// </summary>
        static bool CheckAlphaNumeric(string str)
        {
            // The * quantifier lets an empty or all-space string match, so callers rule out empty
            // input separately.
            return System.Text.RegularExpressions.Regex.Match(str.Trim(), @"^[a-zA-Z0-9]*$").Success;
        }

        static bool CheckAlphaNumericwitpoutspace(string str)
        {
            // The + quantifier needs at least one character after trimming, so all-space input
            // fails while inner spaces pass.
            return System.Text.RegularExpressions.Regex.Match(str.Trim(), @"^[0-9a-zA-Z ]+$").Success;
        }
        #endregion

        #region IButttonClicks
        public System.Windows.Input.ICommand cancel
        {
            get { return new RelayCommand(param => this.oncancel()); }
        }
        private void oncancel()
        {
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
        }

        public System.Windows.Input.ICommand priveliges
        {
            get { return new RelayCommand(param => this.onpriveliges()); }
        }
        public EditUserModel ed;
        /// <summary>
        /// Validates first, then captures the trimmed text even if validation failed. A new account
        /// is inserted after a duplicate-name check; an edit is updated. Either way the Privilge1
        /// page then opens with the account's uid.
        /// </summary>
        private void onpriveliges()
        {
            
                int nameFree = 1;
                int valid = validity();
                uname = objedu.txt_unameAcc.Text.Trim();
                description = objedu.txt_descriptionAcc.Text.Trim();
                password = objedu.passwdbxAcc.Password;
            
            
                if (valid == 1)
                {
                    ed = new EditUserModel(this);
                    // For new accounts these rows decide whether the name is taken; for edits the
                    // lookup is repeated inside editusers.
                    DataTable uline = ed.checkuname();
                    if (type != "edit")
                    {
                        if (uline.Rows.Count > 0)
                        {
                            MessageBox.Show("User Already Exist.Try another name", "User Name Error", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                            nameFree = 0;
                        }
                    }
                    else
                    {
                        int mayEdit = 0;
                        // Account 1 may be changed only while user 1 is logged in: uid 1 with
                        // CurrentUId 5 gives mayEdit 0, and any other uid gives 1.
                        if ((uid == 1 && Project.CurrentUId == 1) || uid != 1)
                            mayEdit = 1;
                        if (mayEdit == 1)
                        {
                            // Saved only once the account may be edited: Uid 1 by Uid 1 alone.
                            if (editusers() == 1)
                            {
                                MITANIA.Card.FrontEnd.GlobalServices.ModalService.NavigateTo(new MITANIA.Card.FrontEnd.Privilge1(uid, type), returnValue => { }
                                    );
                            }
                        }
                        else
                        {
                            MessageBox.Show("Please Login as SuperAdmin to edit this account", "Invalid Login", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                        }
                    }
                    // nameFree stays 1 unless a duplicate was found, and the type test keeps an
                    // edit from also inserting a new row.
                    if (nameFree == 1 && type != "edit")
                    {
                        // uid takes the id returned by insertvalue so that Privilge1 receives the
                        // new account.
                        uid = ed.insertvalue();
                        MITANIA.Card.FrontEnd.GlobalServices.ModalService.NavigateTo(new MITANIA.Card.FrontEnd.Privilge1(uid, type), returnValue => { }
                            );
                    objuavm.Objusers = MITANIA.FrontEnd.Model.MainWindowModel.GetUserlist;
                    }
                }
            
        }
        /// <summary>
        /// ed must already be created. A clash is counted only when the text box name differs from
        /// the stored name, so keeping one's own name is not a duplicate. Returns 0 on a clash and
        /// 1 otherwise. The update and list refresh run only in edit mode.
        /// </summary>
        public int editusers()
        {
            int isrecordeditable = 1;
            if (objedu.txt_unameAcc.Text != ed.retrive_uname() && ed.checkuname().Rows.Count > 0)
            {
                MessageBox.Show("User Already Exist.Try another name", "User Name Error", MessageBoxButton.OKCancel, MessageBoxImage.Asterisk);
                isrecordeditable = 0;
            }
            if (isrecordeditable == 1)
                if (type == "edit")
                {
                    ed.updatevalue();
                objuavm.Objusers = MITANIA.FrontEnd.Model.MainWindowModel.GetUserlist;

            }
            return isrecordeditable;
        }
        public System.Windows.Input.ICommand finish
        {
            get { return new RelayCommand(param => this.onfinish()); }
        }

        /// <summary>
        /// Saves without the privilege page: validate, apply the account 1 rule, save through
        /// editusers, then close. The dialog closes whatever editusers returns.
        /// </summary>
        private void onfinish()
        {
            if (validity() != 1)
                return;
            // As under Privileges: Uid 1 is saved by Uid 1 alone.
            if (uid == 1 && Project.CurrentUId != 1)
            {
                MessageBox.Show("Please Login as SuperAdmin to edit this account", "Invalid Login", MessageBoxButton.OKCancel, MessageBoxImage.Warning);
                return;
            }
            ed = new EditUserModel(this);
            uname = objedu.txt_unameAcc.Text.Trim();
            description = objedu.txt_descriptionAcc.Text.Trim();
            password = objedu.passwdbxAcc.Password;
            editusers();
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
        }
        #endregion
        #region mxtended CLasses
        /// <summary>
        /// Returns 1 or 0 and checks in order: blank password, mismatch, blank or space-led name,
        /// blank or space-led description, then the stored password policy. Each rule that passes
        /// hides its own label, so an earlier warning clears once the input is fixed.
        /// </summary>
        public int validity()
        {
            if (objedu.passwdbxAcc.Password == "")
            {
                objedu.lbl_passwdwarningAcc.Visibility = Visibility.Visible;
                objedu.lbl_passwdwarningAcc.Content = "Password cannot blank";
                return 0;
            }
            objedu.lbl_passwdwarningAcc.Visibility = Visibility.Hidden;
            if (objedu.passwdbxAcc.Password != objedu.passwdbx2Acc.Password)
            {
                objedu.lbl_passwdwarningAcc.Visibility = Visibility.Visible;
                objedu.lbl_passwdwarningAcc.Content = "Password not matching";
                return 0;
            }
            objedu.lbl_passwdwarningAcc.Visibility = Visibility.Hidden;
            if (objedu.txt_unameAcc.Text == null || objedu.txt_unameAcc.Text == "" || objedu.txt_unameAcc.Text.Substring(0, 1) == " ")
            {
                objedu.lbl_unamewarningAcc.Visibility = Visibility.Visible;
                objedu.lbl_unamewarningAcc.Content = "User Name must";
                return 0;
            }
            objedu.lbl_unamewarningAcc.Visibility = Visibility.Hidden;
            if (objedu.txt_descriptionAcc.Text == null || objedu.txt_descriptionAcc.Text == "" || objedu.txt_descriptionAcc.Text.Substring(0, 1) == " ")
            {
                objedu.lbl_descriptionwarningAcc.Visibility = Visibility.Visible;
                objedu.lbl_descriptionwarningAcc.Content = "please enter user description ";
                return 0;
            }
            objedu.lbl_descriptionwarningAcc.Visibility = Visibility.Hidden;
            EditUserModel ed = new EditUserModel();
            DataTable adp = ed.advancedpasswordsetting();
            // With no policy row, only the basic checks above apply.
            if (adp.Rows.Count > 0)
            {
                DataRow idr = adp.Rows[0];
                String isalphanumeric = idr["isAlpha_Numeric"].ToString();
                int dayslimit = Convert.ToInt32(idr["PwdExpIntervel"]);
                int lenthlimit = Convert.ToInt32(idr["PwdLength"]);
                // For example, with PwdLength 8 the password "abc123" (6 characters) fails.
                if (objedu.passwdbxAcc.Password.Length < lenthlimit)
                {
                    objedu.lbl_passwdwarningAcc.Visibility = Visibility.Visible;
                    objedu.lbl_passwdwarningAcc.Content = "Minimum Password Length is " + lenthlimit.ToString();
                    return 0;
                }
                else
                {
                    objedu.lbl_passwdwarningAcc.Visibility = Visibility.Hidden;
                }
                // Only the exact string "Yes" turns on the letter-and-digit rule: "abc123" passes,
                // and "abcdef" fails because digitCount is 0.
                if (isalphanumeric == "Yes")
                {
                    char[] arr = objedu.passwdbxAcc.Password.ToCharArray();
                    int letterCount = 0;
                    int digitCount = 0;
                    for (int i = 0; i < objedu.passwdbxAcc.Password.Length; i++)
                    {
                        if (char.IsDigit(arr[i]) == true)
                            digitCount = digitCount + 1;
                        if (char.IsLetter(arr[i]))
                            letterCount = letterCount + 1;
                    }
                    if (letterCount == 0 || digitCount == 0)
                    {
                        objedu.lbl_passwdwarningAcc.Visibility = Visibility.Visible;
                        objedu.lbl_passwdwarningAcc.Content = "Password must be alphanumeric";
                        return 0;
                    }
                    objedu.lbl_passwdwarningAcc.Visibility = Visibility.Hidden;
                }

            }
            return 1;
        }
        #endregion
        #region trash
        internal static void ManageSystem()
        {
            MessageBox.Show("1");
            Application.Current.Shutdown();
        }
        #endregion

    }


}
