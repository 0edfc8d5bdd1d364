/*
 * Drives the first page of a user-privilege wizard for the user with id uid. Three radio commands
 * choose how rights are set: make admin, copy from another user, or customize. Each command
 * enables or disables the page's user combo and its Next and Finish buttons to fit that choice.
 * Next opens the second page for the same user, Finish completes through the second page's view
 * model without navigating to it, and Cancel leaves the wizard.
 */
using MITANIA.Card.FrontEnd;
using static MITANIA.Card.FrontEnd.GlobalServices;
using MITANIA.FrontEnd.Model;
using System.Data;
using System.Windows;
using System.Windows.Input;

namespace MITANIA.FrontEnd.ViewModel
{
   public class Privilege1viewmodel:ViewModelBase
    {
        public int uid = 0;
        public Privilge1 objpr1;
        public string type = "";
       public Privilege1viewmodel()
       {
       }

       /// <summary>
       /// Copies uid from the page; in "edit" mode the customize option starts checked and Cancel
       /// is enabled.
       /// </summary>
       public Privilege1viewmodel(Privilge1 p)
       {
           objpr1 = p;
           uid = objpr1.uid;
           if (objpr1.type == "edit")
               {
                   objpr1.rbtncustamizeAcc.IsChecked = true;
                   objpr1.btn_cancelAcc.IsEnabled = true;
               }
            }
       #region Make-Admin Command
       /// <summary>Make Admin radio button: enables Next and Finish, as no source user is needed.</summary>
       public ICommand rmakeadmin
       {
           get => new RelayCommand(param => onrmakeadmin());

       }

        void onrmakeadmin()
       {
           objpr1.btn_nextAcc.IsEnabled = true;
           objpr1.btn_finishAcc.IsEnabled = true;
           objpr1.cmb_userlistAcc.IsEnabled = false;
           
        }
       #endregion
       #region Copy-User Command
       /// <summary>Copy privileges radio button: lists the other users to copy privileges from.</summary>
       public ICommand rcopyuser
       {
           get => new RelayCommand(param => onrcopyuser());

       }

        void onrcopyuser()
       {
            // Loads every user and the name for uid; the edited user is left out of the combo, so
            // privileges are never copied from that same user.
            DataTable users1 = Privilege1Model.load_users();
            string userName = Privilege1Model.user(uid);
            // An empty name for uid disables customize, the combo and Finish, and leaves Next as
            // it was.
            if (userName != string.Empty)
            {
                objpr1.cmb_userlistAcc.Items.Clear();
                foreach (DataRow r in users1.Rows)
                {
                    if (r["Uname"].ToString() != userName)
                    {
                        objpr1.cmb_userlistAcc.Items.Add(r["Uname"].ToString());
                    }
                }
                // Example: with users A, B and C and B being edited, the combo lists A and C,
                // selects A and enables Finish.
                if (objpr1.cmb_userlistAcc.Items.Count > 0)
                {
                    objpr1.cmb_userlistAcc.SelectedIndex = 0;
                    objpr1.cmb_userlistAcc.IsEnabled = true;
                    objpr1.btn_finishAcc.IsEnabled = true;
                }
                else
                {
                    // When there is no other user to copy from, both Next and Finish are turned
                    // off.
                    objpr1.btn_nextAcc.IsEnabled = false;
                    objpr1.btn_finishAcc.IsEnabled = false;
                }
            }
            else
            {
                objpr1.rbtncustamizeAcc.IsEnabled = false;
                objpr1.cmb_userlistAcc.IsEnabled = false;
                objpr1.btn_finishAcc.IsEnabled = false;
            }
           
       }
       #endregion
       #region Customize Command
       /// <summary>Customize radio button: only Next is enabled, as the privileges are set on the next page.</summary>
       public ICommand rcustamize
       {
           get => new RelayCommand(param => onrcustamize());

       }

        void onrcustamize()
       {
           objpr1.btn_nextAcc.IsEnabled = true;
           objpr1.btn_finishAcc.IsEnabled = false;
           objpr1.cmb_userlistAcc.IsEnabled = false;
           
       }
        #endregion

       public ICommand btnfinish
       {
           get => new RelayCommand(param => onbtnfinish());

       }
        /// <summary>
        /// Finishes without showing page two: runs Privilege2viewmodel's finish directly, disposes
        /// it, and once the rights are saved sets the static finishFlag before going back; when
        /// nothing could be saved the wizard stays open.
        /// </summary>
        void onbtnfinish()
        {
            Privilege2viewmodel p2vm = new Privilege2viewmodel(new Privilege2(uid,objpr1),uid);
            bool saved = p2vm.onbtnfinish();
            p2vm.Dispose();
            if (!saved)
                return;
            // finishFlag is static, so it is set on the class and is visible to every
            // Privilege2viewmodel.
            Privilege2viewmodel.finishFlag = true;
            ModalService.GoBackward(true);
        }
        public ICommand btnnext
        {
            get => new RelayCommand(param => onbtnnext());

        }
        void onbtnnext()
        {
            // The return callback is empty, so whatever the second page returns is ignored here.
            ModalService.NavigateTo(new Privilege2(uid,objpr1), returnValue =>
            {
            });
        }
        public ICommand btncancel
        {
            get => new RelayCommand(param => onbtncancel());

        }
        void onbtncancel()
        {
            // Cancel passes true to GoBackward, as Finish does after saving.
            ModalService.GoBackward(true);
        }
   }
}
