/*
 * Drives the second privilege page, whose fourteen role checkboxes map to role ids 1, 2 and 4
 * through 14 plus Roles.AllowToEditCard. On construction pgload ticks boxes from one of three
 * sources chosen on the previous page objpr1. Account 1 and the admin radio tick every role; the
 * copy-user radio ticks the selected user's roles; otherwise the account's own stored roles are
 * used. Finish writes every box back through Privileges2model, inserting ticked roles and deleting
 * unticked ones, then sets the static finishFlag and returns.
 */
using System;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;
using System.Data;
using System.ComponentModel;
using System.Windows;

namespace MITANIA.FrontEnd.ViewModel
{
    public class Privilege2viewmodel : ViewModelBase
    {
        #region private members
        /// <summary>
        /// Static, so it becomes true once any instance saves; nothing here resets it.
        /// </summary>
        public static bool finishFlag;
        public int uid = 0;
        public DataTable dtgetrollid;
        public ICollectionView _dataentry;
        public MITANIA.Card.FrontEnd.Privilege2 objp2;
        #endregion
        public Privilege2viewmodel()
        {

        }
        /// <summary>
        /// p2 must already carry objpr1, the previous page, because both the "edit" test and pgload
        /// read its controls.
        /// </summary>
        public Privilege2viewmodel(MITANIA.Card.FrontEnd.Privilege2 p2, int uid)
        {
            objp2 = p2;
            this.uid = uid;
            if (objp2.objpr1.type.Equals("edit"))
                objp2.button1ACC.IsEnabled = true;
            pgload();
        }
        private void pgload()
        {
            // Loops 0 through 14; values with no matching case in chkchecked are ignored. The
            // ticked boxes are then locked.
            if (uid == 1)
            {
                for (int i = 0; i <= 14; i++)
                    chkchecked(i);
                disableallcheckbox();
            }
            // This runs even after the account-1 branch, and the two later branches skip uid 1, so
            // account 1 keeps all roles.
            if (objp2.objpr1.rbtnadminAcc.IsChecked == true)
            {
                for (int i = 0; i <= 14; i++)
                    chkchecked(i);
                disableallcheckbox();
            }
            else if (objp2.objpr1.rbtncpyuserAcc.IsChecked == true)
            {
                if (uid != 1)
                {
                    Privileges2model p2m = new Privileges2model();
                    // Needs a selected user; its displayed text is resolved to an id, and that
                    // user's Rid rows tick the matching boxes.
                    int u = p2m.getuid(objp2.objpr1.cmb_userlistAcc.SelectedItem.ToString());
                    DataTable dtgetrollid = p2m.GetRollid(u);
                    if (dtgetrollid.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtgetrollid.Rows)
                            chkchecked(Convert.ToInt32(dr["Rid"]));
                    }
                }
            }
            else
            {
                if (uid != 1)
                {
                    DataTable dtgetrollid = new Privileges2model().GetRollid(uid);
                    if (dtgetrollid.Rows.Count > 0)
                    {
                        foreach (DataRow dr in dtgetrollid.Rows)
                            chkchecked(Convert.ToInt32(dr["Rid"]));
                    }
                }
            }
        }
        public void disableallcheckbox()
        {
            objp2.chk_adminAcc.IsEnabled = false;
            objp2.chk_designtemplateAcc.IsEnabled = false;
            objp2.chk_deleteTemplateAcc.IsEnabled = false;
            objp2.chk_modifyAcc.IsEnabled = false;
            objp2.chk_addrecordAcc.IsEnabled = false;
            objp2.chk_deleterecordAcc.IsEnabled = false;
            objp2.chk_editrecordAcc.IsEnabled = false;
            objp2.chk_printACC.IsEnabled = false;
            objp2.chk_importAcc.IsEnabled = false;
            objp2.chk_exportAcc.IsEnabled = false;
            objp2.chk_viewreportAcc.IsEnabled = false;
            objp2.chk_printreportAcc.IsEnabled = false;
            objp2.chk_createprojectAcc.IsEnabled = false;
            objp2.chk_deleteprojectAcc.IsEnabled = false;
        }
        /// <summary>
        /// Only ticks and never clears, so pgload adds to whatever state the boxes already hold.
        /// </summary>
        public void chkchecked(int value)
        {
            switch (value)
            {
                case 1:
                    objp2.chk_adminAcc.IsChecked = true;
                    break;
                case 2:
                    objp2.chk_designtemplateAcc.IsChecked = true;
                    break;
                case (int)Roles.AllowToEditCard:
                    objp2.chk_modifyAcc.IsChecked = true;
                    break;
                case 4:
                    objp2.chk_deleteTemplateAcc.IsChecked = true;
                    break;
                case 5:
                    objp2.chk_addrecordAcc.IsChecked = true;
                    break;
                case 6:
                    objp2.chk_deleterecordAcc.IsChecked = true;
                    break;
                case 7:
                    objp2.chk_editrecordAcc.IsChecked = true;
                    break;
                case 8:
                    objp2.chk_printACC.IsChecked = true;
                    break;
                case 9:
                    objp2.chk_importAcc.IsChecked = true;
                    break;
                case 10:
                    objp2.chk_exportAcc.IsChecked = true;
                    break;
                case 11:
                    objp2.chk_viewreportAcc.IsChecked = true;
                    break;
                case 12:
                    objp2.chk_printreportAcc.IsChecked = true;
                    break;
                case 13:
                    objp2.chk_createprojectAcc.IsChecked = true;
                    break;
                case 14:
                    objp2.chk_deleteprojectAcc.IsChecked = true;
                    break;
            }
        }

        #region button Click
        public System.Windows.Input.ICommand btnback
        {
            get { return new RelayCommand(param => this.onbtnback()); }
        }

        private void onbtnback()
        {
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
        }

        public System.Windows.Input.ICommand btnfinish
        {
            get { return new RelayCommand(param => this.onbtnfinish()); }
        }
        /// <summary>
        /// A box whose IsChecked is null is not equal to false, so it lets the page pass the empty
        /// check. Its role is still deleted below, since it is not equal to true either.
        /// </summary>
        public bool onbtnfinish()
        {
            
            if (objp2.chk_adminAcc.IsChecked == false && objp2.chk_designtemplateAcc.IsChecked == false && objp2.chk_modifyAcc.IsChecked == false && objp2.chk_deleteTemplateAcc.IsChecked == false && objp2.chk_addrecordAcc.IsChecked == false && objp2.chk_deleterecordAcc.IsChecked == false && objp2.chk_editrecordAcc.IsChecked == false && objp2.chk_printACC.IsChecked == false && objp2.chk_importAcc.IsChecked == false && objp2.chk_exportAcc.IsChecked == false && objp2.chk_viewreportAcc.IsChecked == false && objp2.chk_printreportAcc.IsChecked == false && objp2.chk_createprojectAcc.IsChecked == false && objp2.chk_deleteprojectAcc.IsChecked == false)
            {
                MessageBox.Show("Please select atleast one permision to continue");
                return false;
            }
            else
            {
                // Every role is written on each save, so the stored roles end up matching the
                // boxes exactly.
                Privileges2model p2m = new Privileges2model();
                if (objp2.chk_adminAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 1);
                else
                    p2m.deletevalues_unchk(uid, 1);
                if (objp2.chk_designtemplateAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 2);
                else
                    p2m.deletevalues_unchk(uid, 2);
                if (objp2.chk_modifyAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, (int)Roles.AllowToEditCard);
                else
                    p2m.deletevalues_unchk(uid, (int)Roles.AllowToEditCard);
                if (objp2.chk_deleteTemplateAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 4);
                else
                    p2m.deletevalues_unchk(uid, 4);
                if (objp2.chk_addrecordAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 5);
                else
                    p2m.deletevalues_unchk(uid, 5);
                if (objp2.chk_deleterecordAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 6);
                else
                    p2m.deletevalues_unchk(uid, 6);
                if (objp2.chk_editrecordAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 7);
                else
                    p2m.deletevalues_unchk(uid, 7);
                if (objp2.chk_printACC.IsChecked == true)
                    p2m.insertvalues_chk(uid, 8);
                else
                    p2m.deletevalues_unchk(uid, 8);
                if (objp2.chk_importAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 9);
                else
                    p2m.deletevalues_unchk(uid, 9);
                if (objp2.chk_exportAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 10);
                else
                    p2m.deletevalues_unchk(uid, 10);
                if (objp2.chk_viewreportAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 11);
                else
                    p2m.deletevalues_unchk(uid, 11);
                if (objp2.chk_printreportAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 12);
                else
                    p2m.deletevalues_unchk(uid, 12);
                if (objp2.chk_createprojectAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 13);
                else
                    p2m.deletevalues_unchk(uid, 13);
                if (objp2.chk_deleteprojectAcc.IsChecked == true)
                    p2m.insertvalues_chk(uid, 14);
                else
                    p2m.deletevalues_unchk(uid, 14);
                MessageBox.Show("Privileges saved.");
                finishFlag = true;
                MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
                return true;
            }
        }
        public System.Windows.Input.ICommand btncancel
        {
            get { return new RelayCommand(param => this.onbtncancel()); }
        }

        /// <summary>
        /// Navigates back twice, while Back navigates once; nothing is saved.
        /// </summary>
        private void onbtncancel()
        {
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
            MITANIA.Card.FrontEnd.GlobalServices.ModalService.GoBackward(true);
        }
        #endregion
    }
}
