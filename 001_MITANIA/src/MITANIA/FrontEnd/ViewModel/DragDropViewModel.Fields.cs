/*
 * Static state for the drag-and-drop card designer, shared by every DragDropViewModel instance. It
 * holds text control sizes, selection and clipboard flags, and the undo and redo lists. It also
 * registers dependency properties on Rectangle and FrameworkElement that tag placed shapes with
 * their type, position and design id.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DragDropViewModel : ViewModelBase
    {
        /// <summary>
        /// Public static and mutable, so a change here affects every later reader.
        /// </summary>
        public static int txtHeight = 16;
        public static int txtWidth = 120;
        public static int maxSizeView = 0;
        static int ctrIdRunner = 0;
        public static bool ControlLoading = false;
        /// <summary>
        /// A non-generic ArrayList, so items come back as object and need a cast.
        /// </summary>
        public static System.Collections.ArrayList selectedElementArray = new System.Collections.ArrayList();
        public static bool isPropChanged = true;
        public static bool isPropHandlerInvoked = false;
        public static int NewCardId = 0;
        public static StackPanel stkpanel = null;
        public static bool isChangebool = false;
        public static int DisplayOrder = 0;
        public static System.Windows.Point mpoint = new System.Windows.Point(0, 0);
        public static bool isOnDrag = false;

        /// <summary>
        /// Registered under the name ControlProperties, not the field name, with Rectangle as
        /// owner. Each static readonly registration runs only once, since registering the same name
        /// and owner twice throws.
        /// </summary>
        public static readonly DependencyProperty CtrPCollection = DependencyProperty.Register("ControlProperties", typeof(ICollectionView), typeof(Rectangle));
        public static List<FrameworkElement> ObjCollection = new List<FrameworkElement>();

        public static readonly DependencyProperty ControlType = DependencyProperty.Register("ControlType", typeof(string), typeof(Rectangle));

        public static readonly DependencyProperty Left = DependencyProperty.Register("Left", typeof(string), typeof(Rectangle));

        public static readonly DependencyProperty Top = DependencyProperty.Register("Top", typeof(string), typeof(Rectangle));

        public static readonly DependencyProperty ControlPlace = DependencyProperty.Register("ControlPlace", typeof(string), typeof(Rectangle));

        /// <summary>
        /// Typed long, with a default of 0 on any element where it was never set.
        /// </summary>
        public static readonly DependencyProperty DesignId = DependencyProperty.Register("DesignId", typeof(long), typeof(FrameworkElement));

        static bool CtrlKeyPressed = false;
        /// <summary>
        /// Undo and redo histories, kept as separate lists of the two same-shaped entry types.
        /// </summary>
        public static List<ActionUndo> actionUndoList = new List<ActionUndo>();
        public static List<ActionRedo> actionRedoList = new List<ActionRedo>();
        public static bool UndoActionBool = false;

        static bool PressedBool = false;
        public static bool pressedbool = false;

        static string CutCopyAction = "";

        public static bool PlaceStripe = false;

        public static StackPanel stp = null;

        #region Command public static

        public static string currentcanvas = "";
        public static string propertyNameHead = "";
    }
    #endregion
}
