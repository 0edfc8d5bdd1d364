/*
 * When built with a printer plug-ins view, fills that view's printer combo box with every
 * installed printer and selects the system default printer; its ok command steps back through the
 * modal service with true.
 */
using System;
using System.Drawing.Printing;
using System.Windows;
using MITANIA.Card.FrontEnd;
namespace MITANIA.FrontEnd.ViewModel
{
    public class PrinterPlug_insViewModel : ViewModelBase
    {
        public PrinterPlug_ins objpplgns;
        /// <summary>
        /// The parameterless constructor leaves objpplgns null and fills nothing.
        /// </summary>
        public PrinterPlug_insViewModel()
        { }
        public PrinterPlug_insViewModel(PrinterPlug_ins d)
        {
            objpplgns = d;
            printers();
        }
        public void printers()
        {
            string defprint = new PrintDocument().PrinterSettings.PrinterName;
            foreach (String printer in PrinterSettings.InstalledPrinters)
            {
                objpplgns.cmb_printerAcc.Items.Add(printer);
                if (printer == defprint)
                    objpplgns.cmb_printerAcc.SelectedIndex = objpplgns.cmb_printerAcc.Items.IndexOf(printer);

            }
        }
        public System.Windows.Input.ICommand ok
        {
            get
            {
                return new RelayCommand(param => onok());
            }
        }
        private void onok()
        {
            GlobalServices.ModalService.GoBackward(true);
        }

    }
}
