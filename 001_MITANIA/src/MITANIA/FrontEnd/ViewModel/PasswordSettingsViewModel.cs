/*
 * View model behind the Passwordsettings dialog. The constructor copies the stored policy into the
 * dialog's controls, and the check-box commands enable or disable the related inputs. The ok
 * command validates the text fields, saves through PasswordSettingsModel.savepassword and closes
 * the modal only on success. Each command property builds a new RelayCommand on every read.
 */
using System;
using System.Data;
using System.Windows.Input;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    public class PasswordSettingsViewModel : ViewModelBase
    {
        public Passwordsettings objpaswd;

        public PasswordSettingsViewModel()
        {
        }

        public PasswordSettingsViewModel(Passwordsettings ob)
        {
            objpaswd = ob;
            check_setttings();
        }

        public ICommand ok
        {
            get { return new RelayCommand(new Action<object>(param => onok())); }
        }

        private void onok()
        {
            // Defaults for unchecked options are 365 days and length 0, which check_setttings
            // reads back as those options being off, and "No" for mixed characters.
            int days = 365;
            int length = 0;
            string mixedCharacters = "No";
            if (objpaswd.chk_passwdlengthAcc.IsChecked == true)
            {
                // Empty or non-numeric text leaves the dialog open without saving.
                if (!int.TryParse(objpaswd.txt_passwordlengthAcc.Text, out length))
                    return;
                // Mixed characters are saved as "Yes" only together with a length rule.
                if (objpaswd.chk_passwd_bt_numl_etAcc.IsChecked == true)
                    mixedCharacters = "Yes";
            }
            // The days text is parsed only when its box is checked; otherwise 365 is saved.
            if (objpaswd.chk_change_every_5daysAcc.IsChecked == true
                && !int.TryParse(objpaswd.txt_daysAcc.Text, out days))
                return;
            try
            {
                PasswordSettingsModel.savepassword(mixedCharacters, days, length);
            }
            catch (Exception ex)
            {
                // A failed save keeps the dialog open.
                System.Windows.MessageBox.Show(ex.Message);
                return;
            }
            GlobalServices.ModalService.GoBackward(true);
        }

        public ICommand cancel
        {
            get { return new RelayCommand(new Action<object>(param => oncancel())); }
        }

        private void oncancel()
        {
            GlobalServices.ModalService.GoBackward(true);
        }

        public ICommand setpasswdlength
        {
            get { return new RelayCommand(new Action<object>(param => onsetpasswdlength())); }
        }

        private void onsetpasswdlength()
        {
            if (objpaswd.chk_passwdlengthAcc.IsChecked == true)
            {
                objpaswd.scrollBar1Acc.IsEnabled = true;
                objpaswd.chk_passwd_bt_numl_etAcc.IsEnabled = true;
            }
            else
            {
                // Unchecking the length rule also clears the mixed-character box, keeping the two
                // settings consistent in the dialog.
                objpaswd.scrollBar1Acc.IsEnabled = false;
                objpaswd.chk_passwd_bt_numl_etAcc.IsEnabled = false;
                objpaswd.chk_passwd_bt_numl_etAcc.IsChecked = false;
            }
        }

        public ICommand chgpasswddays
        {
            get { return new RelayCommand(new Action<object>(param => onchgpasswddays())); }
        }

        private void onchgpasswddays()
        {
            objpaswd.scrollBar2Acc.IsEnabled = objpaswd.chk_change_every_5daysAcc.IsChecked == true;
        }

        /// <summary>
        /// Reads the first row: column 3 is the length, column 1 the mixed flag and column 2 the
        /// days. A row with "Yes", 30 and 8 in those columns checks all three options, with texts 8
        /// and 30. A value of 365 days returns early and leaves the expiry controls off. An empty
        /// or null table throws inside the try and leaves the dialog at its defaults.
        /// </summary>
        private void check_setttings()
        {
            DataTable settings = PasswordSettingsModel.getpasswords();
            try
            {
                DataRow row = settings.Rows[0];
                if (Convert.ToInt32(row[3]) > 0)
                {
                    objpaswd.chk_passwdlengthAcc.IsChecked = true;
                    objpaswd.txt_passwordlengthAcc.Text = row[3].ToString();
                    objpaswd.scrollBar1Acc.IsEnabled = true;
                }
                if (row[1].ToString() == "Yes")
                {
                    objpaswd.chk_passwd_bt_numl_etAcc.IsChecked = true;
                    objpaswd.chk_passwd_bt_numl_etAcc.IsEnabled = true;
                }
                if (Convert.ToInt32(row[2]) == 365)
                    return;
                objpaswd.chk_change_every_5daysAcc.IsChecked = true;
                objpaswd.txt_daysAcc.Text = row[2].ToString();
                objpaswd.scrollBar2Acc.IsEnabled = true;
            }
            catch
            {
            }
        }
    }
}
