/*
 * Resets the input controls on a data-entry card. ClearControls walks the children of the text and
 * image wrap panels, takes the second child of each panel as the input and resets it by type:
 * design text boxes are emptied or given the next auto number, combos go to their first item,
 * dates to their designed default, and image buttons back to a placeholder picture. Placeholder
 * bitmaps pass through CreateSourceAndRelease, which frees the GDI handle after copying it into a
 * WPF bitmap. Last, the card design save flag is cleared.
 */
namespace MITANIA.FrontEnd.ViewModel
{
    using System.Windows;
    using System.Windows.Controls;
    using System;
    using System.Windows.Media;
    using System.Data;
    using System.Windows.Media.Imaging;
    using System.Windows.Interop; 
    using System.Linq;
    using System.Windows.Controls.Primitives;
    using System.Collections.Generic;
    using System.Windows.Media.Effects;
    using System.Windows.Data;
    using MITANIA.FrontEnd.Controls;
    using AC.AvalonControlsLibrary.Controls; 

    public partial class DataEntryViewModel : ViewModelBase 
    {
        /// <summary>
        /// Clears all the controls of the card created 
        /// </summary>
        private void ClearControls()
        {
            // Each child must be a Panel whose Children[1] is the input; a child that is not a
            // Panel or has fewer than two children throws, and the catch below skips it. Union
            // also drops any element found in both panels.
            foreach (UIElement element in DataEntryForm.wpanelTextAcc.Children.Cast<UIElement>().Union(DataEntryForm.wpanelImageACC.Children.Cast<UIElement>()))
            {
                // A control whose reset throws keeps its value; the others are still reset.
                try
                {
                    if (((System.Windows.Controls.Panel)(element)).Children[1].GetType() == typeof(MITANIA.FrontEnd.Controls.DesignControl))
                    {
                        // The text box's Tag is itself a FrameworkElement whose Tag and Name mark
                        // the field kind; a null inner Tag means a plain field, which is emptied.
                        if (((FrameworkElement)(((FrameworkElement)(((System.Windows.Controls.Panel)(element)).Children[1])).Tag)).Tag != null)
                        {
                            // Any of three markers selects auto numbering: the inner Tag equal to
                            // "AUTO NUMBER", the outer Tag's text containing it, or the inner Name
                            // containing "AUTONUMBER".
                            if (((FrameworkElement)(((FrameworkElement)(((System.Windows.Controls.Panel)(element)).Children[1])).Tag)).Tag.ToString() == "AUTO NUMBER" || ((FrameworkElement)(((System.Windows.Controls.Panel)(element)).Children[1])).Tag.ToString().Contains("AUTO NUMBER") || ((FrameworkElement)(((FrameworkElement)(((System.Windows.Controls.Panel)(element)).Children[1])).Tag)).Name.Contains("AUTONUMBER"))
                            {
                                long step = 1; 
                                // The text after the last underscore of the control name is the
                                // design id, e.g. a name like Ctr_12 gives id 12; a name ending in
                                // an underscore leaves the text box's current value as the base.
                                if (((FrameworkElement)(((System.Windows.Controls.Panel)(element)).Children[1])).Name.Split('_').Last() != "")
                                {
                                    // PropertyDesignId must be set before GetControlProp, which
                                    // reads the Step and Number properties for that id.
                                    PropertyDesignId = Convert.ToInt32(((FrameworkElement)(((System.Windows.Controls.Panel)(element)).Children[1])).Name.Split('_').Last());
                                    if (GetControlProp("Step") != "")
                                        step = Convert.ToInt32(GetControlProp("Step"));
                                    ((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text = DataEntryModel.GetAutoincrementID(Convert.ToInt32(CardId), ((FrameworkElement)(((System.Windows.Controls.Panel)(element)).Children[1])).Name.Replace("Ctr", "Field"));

                                }
                                // The stored value plus the step is the next number, e.g. "41"
                                // with step 1 gives "42"; empty text is left empty.
                                if(((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text != "")
                                    ((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text = (Convert.ToInt64(((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text) + step).ToString();
                                // Step is read again here because this branch runs even when the
                                // name gives no id.
                                long increment = 1;

                                if (GetControlProp("Step") != "")
                                    increment = Convert.ToInt32(GetControlProp("Step"));
                                // A result equal to the step means the stored value was 0, so the
                                // configured Number is used instead, e.g. "0" plus step 1 gives
                                // "1", which becomes Number; a text of "0" is replaced the same
                                // way.
                                if (((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text == increment.ToString() || ((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text == 0.ToString())
                                    ((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text = GetControlProp("Number");
                            }
                            else
                               ((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text = ""; 
                        }
                        else
                            ((System.Windows.Controls.TextBox)(((System.Windows.Controls.Panel)(element)).Children[1])).Text = "";
                        
                    }
                    else if (((System.Windows.Controls.Panel)(element)).Children[1].GetType() == typeof(MITANIA.FrontEnd.Controls.Design_Combo))
                        ((System.Windows.Controls.Primitives.Selector)(((System.Windows.Controls.Panel)(element)).Children[1])).SelectedIndex = 0;
                    else if (((System.Windows.Controls.Panel)(element)).Children[1].GetType() == typeof(MITANIA.FrontEnd.Controls.Design_Date))
                    {
                        // The Tag element carries the CtrPCollection value; its default view's
                        // source is searched for the entry whose ActualPropertyName is "Text", and
                        // that entry must be a DateItem or the cast throws and the catch skips it.
                        ControlViewModel datecord = (CollectionViewSource.GetDefaultView(((DependencyObject)((FrameworkElement)(((System.Windows.Controls.Panel)(element)).Children[1])).Tag).GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>)
                              .FirstOrDefault(m => m.ActualPropertyName.Equals("Text"));
                        // With no "Text" entry the date keeps its current value.
                        if (datecord != null)
                          ((DateTimePicker)(((System.Windows.Controls.Panel)(element)).Children[1])).DateTimeSelected = ((DateItem)datecord).DateValue;
                    
                    }
                    else if (((System.Windows.Controls.Panel)(element)).Children[1].GetType() == typeof(System.Windows.Controls.Button))
                    {
                        ((System.Windows.UIElement)(((System.Windows.Controls.ContentControl)(((System.Windows.Controls.Panel)(element)).Children[1])).Content)).Effect = null;
                        // These view-model fields are shared with the rest of the class and go
                        // back to their starting values whenever any image button is reset.
                        bVal = 0;
                        cVal = 0;
                        SharpVal = 0;
                        SVal = 0.7;
                        Transp_Val = 1;
                        ChromaVal = 0; 
                        // The image's ToolTip picks the placeholder; any other tooltip keeps the
                        // current picture, though its effect is still cleared and its DataContext
                        // reassigned, and a null ToolTip throws and is caught.
                        if (((FrameworkElement)(((System.Windows.Controls.ContentControl)(((System.Windows.Controls.Panel)(element)).Children[1])).Content)).ToolTip.Equals("PHOTO"))
                            ((System.Windows.Controls.Image)(((System.Windows.Controls.ContentControl)(((System.Windows.Controls.Panel)(element)).Children[1])).Content)).Source = new ImageBrush(CreateSourceAndRelease(Resource1.photo.GetHbitmap())).ImageSource;
                        else if (((FrameworkElement)(((System.Windows.Controls.ContentControl)(((System.Windows.Controls.Panel)(element)).Children[1])).Content)).ToolTip.Equals("SIGNATURE"))  
                            ((System.Windows.Controls.Image)(((System.Windows.Controls.ContentControl)(((System.Windows.Controls.Panel)(element)).Children[1])).Content)).Source =new ImageBrush(CreateSourceAndRelease(Resource1.signature.GetHbitmap())).ImageSource;
                        ((FrameworkElement)(((System.Windows.Controls.ContentControl)(((System.Windows.Controls.Panel)(element)).Children[1])).Content)).DataContext = ((System.Windows.Controls.Image)(((System.Windows.Controls.ContentControl)(((System.Windows.Controls.Panel)(element)).Children[1])).Content)).Source;
                                                                            
                    }
                }
                catch (Exception)
                {
                }
            }
            // The flag is cleared even when a control could not be reset.
            CardDesignViewModel.saveFlag = 0;
    }

        /// <summary>
        /// GetHbitmap hands back a new GDI bitmap that the caller owns, so this copies it into a
        /// WPF BitmapSource and then frees it.
        /// </summary>
        private static BitmapSource CreateSourceAndRelease(IntPtr hBitmap)
        {
            try
            {
                return System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                // Runs in finally so the GDI handle is freed even when the conversion throws,
                // otherwise each reset would leak one GDI object.
                DeleteObject(hBitmap);
            }
        }

        /// <summary>
        /// Win32 DeleteObject from gdi32 frees the GDI bitmap handle; its return value is ignored
        /// here.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);
    }
}
