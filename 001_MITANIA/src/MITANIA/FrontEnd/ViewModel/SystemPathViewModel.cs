/*
 * Backs a settings screen where the user picks a path category from a combo box, sees its folder,
 * browses for another and saves. The constructor taking a SystemPath loads stored photo and
 * signature folders, and setting currentitem runs check, which maps the selected item's text to a
 * folder in path. Browsing replaces path and, for the photo or signature entry, the matching
 * field; ok saves just those two.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows;
using System.Data;
using System.Windows.Forms;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;
using System.Reflection;
using System.IO;
using DalnoTia;

namespace MITANIA.FrontEnd.ViewModel
{
    public class SystemPathViewModel : ViewModelBase
    {
        public SystemPath objpath;
        public string _currentitem="";
        public string photo="";
        public string signature = "";
        public string _path = Environment.CurrentDirectory;
        public SystemPathViewModel()
        {
        }
        public SystemPathViewModel(SystemPath p)
        {
            objpath = p;
            // Without this load, photo and signature stay empty, so check falls back to the
            // default folders.
            pageload();
        }
        void pageload()
        {
            DataTable dt = SystemPathModel.retrivepath();
            // Only the first row is read; an empty table leaves both fields empty.
            if (dt.Rows.Count > 0)
            {
                DataRow dr = dt.Rows[0];
                photo = dr["Photo"].ToString();
                signature= dr["Signature"].ToString();
            }
        }
        
        public string path
        {
            get { return _path; }
            set
            {
                _path = value;
                OnPropertyChanged("path");
            }
        }
        public string currentitem
        {
            get
            {
                return _currentitem;
            }
            set
            {
                _currentitem = value;
                // check runs before the currentitem notification, so path is already updated when
                // listeners react.
                check();
                OnPropertyChanged("currentitem");
            }
        }
        public void check()
        {
            // The comparisons use the text ComboBoxItem.ToString() gives, so the binding must hand
            // over the item itself and the labels must match exactly, including the lowercase
            // "path" in "Signature path"; any other value leaves path unchanged.
            if(currentitem== "System.Windows.Controls.ComboBoxItem: Project Path")
            {
                path = Assembly.GetExecutingAssembly().GetName().CodeBase;
                path = Environment.CurrentDirectory;
            }
            else if(currentitem== "System.Windows.Controls.ComboBoxItem: Photo Path")
            {
                // With a working directory of C:\App and no stored photo folder, path becomes
                // C:\App\Photo.
                if (photo == "")
                    path = Environment.CurrentDirectory + "\\Photo";
                else
                    path = photo;
            }
            else if (currentitem == "System.Windows.Controls.ComboBoxItem: Signature path")
            {
                if (signature == "")
                    path = Environment.CurrentDirectory + "\\Signature";
                else
                    path = signature;
            }
            else if (currentitem == "System.Windows.Controls.ComboBoxItem: Binary Path")
            {
                // The Binary and Print Queue folders are always derived from the working directory
                // and are never stored.
                path = Environment.CurrentDirectory+"\\Binary";
            }
            else if (currentitem == "System.Windows.Controls.ComboBoxItem: Print Queue")
            {
                path = Environment.CurrentDirectory + "\\Print Queue";
            }

        }
        public ICommand browse
        {
            get
            {
                return new RelayCommand(param => onbrowse());
            }
        }
        void onbrowse()
        {
            System.Windows.Forms.FolderBrowserDialog dialog = new System.Windows.Forms.FolderBrowserDialog();
            // The dialog opens at the shown folder when there is one.
            if(path!="")
                dialog.SelectedPath = path;
            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                if (currentitem == "System.Windows.Controls.ComboBoxItem: Photo Path")
                    photo = dialog.SelectedPath;
                else if (currentitem == "System.Windows.Controls.ComboBoxItem: Signature path")
                    signature = dialog.SelectedPath;
                // path changes for every category, but only photo and signature keep the choice
                // for saving.
                path = dialog.SelectedPath;
            }
        }
        public ICommand ok
        {
            get
            {
                return new RelayCommand(param => onok());
            }
        }
        void onok()
        {
            // Both stored folders are written, even when unchanged.
            SystemPathModel.savesystemPath(photo, signature);
            System.Windows.MessageBox.Show("System Path changed....");
        }
    }
}
