/*
 * Gives read-only public access to the window's named XAML fields: the modal grid that stacks
 * dialogs, the main grid, the four toolbar toggle buttons, and the load flag. Each getter returns
 * the field itself, so callers act on the live controls. XML doc warning 1591 is turned off for
 * these members and restored after them.
 */
#pragma warning disable 1591

namespace MITANIA.Card.FrontEnd {
    
    
    /// <summary>
    /// MainWindow
    /// </summary>
    public partial class MainWindow : System.Windows.Window, MITANIA.FrontEnd.Model.IModalService, System.Windows.Markup.IComponentConnector {

        public System.Windows.Controls.Grid modalGridAcc {
            get {
                return this.modalGrid;
            }
        }

        public System.Windows.Controls.Grid grdMainAcc {
            get {
                return this.grdMain;
            }
        }

        public System.Windows.Controls.Primitives.ToggleButton btnAdminAcc {
            get {
                return this.btnAdmin;
            }
        }

        public System.Windows.Controls.Primitives.ToggleButton btnCardDesignACC {
            get {
                return this.btnCardDesign;
            }
        }

        public System.Windows.Controls.Primitives.ToggleButton btnDataEntryAcc {
            get {
                return this.btnDataEntry;
            }
        }

        public System.Windows.Controls.Primitives.ToggleButton btnReportsAcc {
            get {
                return this.btnReports;
            }
        }

        /// <summary>
        /// True once InitializeComponent has loaded the XAML for this window.
        /// </summary>
        public bool contentLoaded {
            get {
                return this._contentLoaded;
            }
        }
    }
}

#pragma warning restore 1591
