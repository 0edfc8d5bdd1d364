/*
 * Code-behind for an admin user control whose constructor only loads its XAML layout; the aliases
 * above fix which WPF, Excel or System type each short name means in this file.
 */
using MITANIA.FrontEnd.ViewModel;
using Microsoft.Office.Interop.Excel;
using System;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using Application = System.Windows.Application;
using DataTable = System.Data.DataTable;
using MessageBox = System.Windows.MessageBox;
using Environment = System.Environment;
using Range = Microsoft.Office.Interop.Excel.Range;

namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for LanguageMaster.xaml
    /// </summary>
    public partial class LanguageMaster : UserControl
    {
        public LanguageMaster()
        {
            InitializeComponent();
        }
    }
}
