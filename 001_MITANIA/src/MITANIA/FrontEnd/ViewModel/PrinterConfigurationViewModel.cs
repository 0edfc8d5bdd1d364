/*
 * Fills a printer configuration view's combo box with the installed printers and selects the
 * default one. It enables or disables the view's apply button as the front and back check boxes
 * and the slider change. The view is passed to the constructor and its controls are used directly.
 * Both ok and apply step back through the modal service with true.
 */
using System;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using MITANIA.Card.FrontEnd;
namespace MITANIA.FrontEnd.ViewModel
{
    public class PrinterConfigurationViewModel : ViewModelBase
    {
        public PrinterConfiguration objprintconf;
        public PrinterConfigurationViewModel()
        { }
        /// <summary>
        /// Only this constructor fills the list and hooks the slider; the parameterless one leaves
        /// objprintconf null.
        /// </summary>
        public PrinterConfigurationViewModel(PrinterConfiguration p)
        {
            objprintconf = p;

            printers();
            objprintconf.slider1Acc.ValueChanged += new RoutedPropertyChangedEventHandler<double>(slidervalue);
            
        }
        private void printers()
        {
            // A new PrintDocument's settings name the system default printer, so comparing against
            // that name picks which entry to select.
            string defprint = new PrintDocument().PrinterSettings.PrinterName;
            foreach (String printer in PrinterSettings.InstalledPrinters)
            {
                objprintconf.cmb_printernameAcc.Items.Add(printer);
                if (printer == defprint)
                    objprintconf.cmb_printernameAcc.SelectedIndex = objprintconf.cmb_printernameAcc.Items.IndexOf(printer);
         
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
        public System.Windows.Input.ICommand apply
        {
            get
            {
                return new RelayCommand(param => onapply());
            }
        }
        private void onapply()
        {
            GlobalServices.ModalService.GoBackward(true);
        }
        public System.Windows.Input.ICommand Front
        {
            get
            {
                return new RelayCommand(param => onFront());
            }
        }
        /// <summary>
        /// Each handler sets the apply button from its own control alone, so the latest change
        /// wins. For example, checking front enables the button, and then moving the slider to 0
        /// disables it even though front stays checked.
        /// </summary>
        private void onFront()
        {
            if (objprintconf.chk_frontAcc.IsChecked == true)
            {
                objprintconf.btn_applyAcc.IsEnabled = true;
            }
            else
                objprintconf.btn_applyAcc.IsEnabled = false;
        }
        public System.Windows.Input.ICommand Back
        {
            get
            {
                return new RelayCommand(param => onBack());
            }
        }
        private void onBack()
        {
            if (objprintconf.chk_backAcc.IsChecked == true)
            {
                objprintconf.btn_applyAcc.IsEnabled = true;
            }
            else
                objprintconf.btn_applyAcc.IsEnabled = false;
        }
        private void slidervalue(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (objprintconf.slider1Acc.Value != 0)
            {
                objprintconf.btn_applyAcc.IsEnabled = true;
            }
            else
                if (objprintconf.slider1Acc.Value == 0)
            {
                objprintconf.btn_applyAcc.IsEnabled = false;
            }
        }

    }
}
