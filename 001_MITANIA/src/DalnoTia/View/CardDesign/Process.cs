/*
 * Describes a named node in a tree of processes: each Process carries a Name and an observable
 * collection of child Process items, which stays null until a caller assigns one.
 */
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows.Threading;
using System.Windows;
using System.Data.SqlClient;
using Microsoft.Win32;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd;
using System.Windows.Controls;
using DalnoTia;
using System.Web;

namespace DalnoTia.View.CardDesign
{
        public class Process
        {
            public string Name
            {
                get;
                set;
            }

            public ObservableCollection<Process> Processes
            {
                get;
                set;
            }

        }
}
