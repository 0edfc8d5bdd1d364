/*
 * Holds a collection of Process nodes alongside CPU and memory usage figures as plain settable
 * values; nothing here computes those figures, and Processes stays null until a caller assigns a
 * collection.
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
    public class ProcessInfo
        {

            public ObservableCollection<Process> Processes
            {
                get;
                set;
            }

            public double CpuUsage
            {
                get;
                set;
            }

            public double MemUsage
            {
                get;
                set;
            }
        }
}
