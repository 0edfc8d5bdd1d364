/*
 * Creates the design element for a toolbox object type. It marks the design as changed through
 * CardDesignViewModel.saveFlag, then maps the type string to a new rectangle, ellipse, line or
 * text control. "BARCODE" and any exception give null. Any other string gives a DesignControl with
 * the text "TEXT".
 */
using MITANIA.FrontEnd.Common;
using MITANIA.FrontEnd.Controls;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{

    public class DrawControl : ViewModelBase
    {

        public DrawControl()
        {
            // Static initialisers run before the first instance constructor, so this copies 9
            // unless ShowCntrls was changed before then.
            DragDropViewModel.maxSizeView = ShowCntrls;
        }
        public static System.Windows.FrameworkElement DrawmFrameworkElement(string objType, System.Windows.Point pos, string place)
        {
            try
            {
                // The flag is set before the type is examined, so even a "BARCODE" request or a
                // failed creation marks the design as changed.
                CardDesignViewModel.saveFlag = 1;
                if (objType == "RECTANGLE")
                {
                    return new FrontEnd.Controls.RectangleControl();
                }
                else if (objType == "ELLIPSE")
                {
                    return new FrontEnd.Controls.EllipseControl();
                }
                else if (objType == "LINE")
                {
                    return new FrontEnd.Controls.LineControl();
                }
                else if (objType == "BARCODE")
                {
                    // Returns null for barcodes, so callers must check for null before adding the
                    // result to a canvas.
                    return null;
                }
                else
                {

                    // This is the fallback for every unmatched type, including misspelled ones.
                    FrontEnd.Controls.DesignControl designControl = new FrontEnd.Controls.DesignControl();
                    designControl.Text = "TEXT";
                    return designControl;
                }
            }
            catch (System.Exception ex)
            { }

            return null;
        }

        public static int ShowCntrls = 9;

    }
}
