/*
 * A window that drives a signature tablet through STUTabletControl. On load it reads the device
 * model, copies that model's screen size, button hit boxes and template image path into fields,
 * and starts capture. Pen events go to operations_PenPressed, which turns pressure changes into
 * touch-down and lift to detect taps on the tablet's OK, Clear and Cancel areas, stores the other
 * points and asks for a redraw. OnRender rebuilds the window background from the template plus the
 * device's pen points. OK renders the strokes to a PNG and passes either its file name or Base64
 * bytes to static SignatureViewModel fields; the WPF buttons repeat these actions.
 */
using System;
using System.IO;
using System.Windows;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing;
using STUTablet;
using STUTablet.DataObject;
using System.Windows.Threading;
using System.ComponentModel;
using MITANIA.FrontEnd.ViewModel;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.IO.Packaging;
using System.Windows.Shapes;
using System.Windows.Media.Effects;
using System.Windows.Markup;
using MITANIA.FrontEnd.DataAccess;
using System.Reflection;

namespace DalnoTia.View.Admin
{
    /// <summary>
    /// Interaction logic for SignatureCapture.xaml
    /// </summary>
    public partial class SignatureCapture : Window
    {

        /// <summary>
        /// Model names matched exactly against control.GetModel() in initTablet; any other string
        /// leaves the model NULL and the size, hit-box and image fields at their defaults.
        /// </summary>
        const string STU_300 = "STU-300";
        const string STU_500 = "STU-500";
        const string STU_520 = "STU-520A";
        /// <summary>
        /// Tablet screen sizes in pixels; initTablet copies the matching pair into tabletWidth and
        /// tabletHeight, which also size the window and place the WPF buttons.
        /// </summary>
        const int STU300_WIDTH = 400;
        const int STU300_HEIGHT = 100;
        const int STU500_WIDTH = 640;
        const int STU500_HEIGHT = 480;
        const int STU520_WIDTH = 800;
        const int STU520_HEIGHT = 480;
        /// <summary>
        /// Inclusive hit rectangles from (X1,Y1) to (X2,Y2) in tablet pixels; the STU-300 stacks
        /// three boxes at x 310 to 400 down the right edge, covering y 0-33, 34-67 and 68-100.
        /// </summary>
        const int STU300_OK_X1 = 310;
        const int STU300_OK_Y1 = 0;
        const int STU300_OK_X2 = 400;
        const int STU300_OK_Y2 = 33;
        const int STU300_CLEAR_X1 = 310;
        const int STU300_CLEAR_Y1 = 34;
        const int STU300_CLEAR_X2 = 400;
        const int STU300_CLEAR_Y2 = 67;
        const int STU300_CANCEL_X1 = 310;
        const int STU300_CANCEL_Y1 = 68;
        const int STU300_CANCEL_X2 = 400;
        const int STU300_CANCEL_Y2 = 100;
        /// <summary>
        /// On the STU-500 and STU-520 the three boxes sit side by side in the bottom strip from y
        /// 420 to 480.
        /// </summary>
        const int STU500_OK_X1 = 0;
        const int STU500_OK_Y1 = 420;
        const int STU500_OK_X2 = 210;
        const int STU500_OK_Y2 = 480;
        const int STU500_CLEAR_X1 = 210;
        const int STU500_CLEAR_Y1 = 420;
        const int STU500_CLEAR_X2 = 415;
        const int STU500_CLEAR_Y2 = 480;
        const int STU500_CANCEL_X1 = 420;
        const int STU500_CANCEL_Y1 = 420;
        const int STU500_CANCEL_X2 = 640;
        const int STU500_CANCEL_Y2 = 480;
        const int STU520_OK_X1 = 0;
        const int STU520_OK_Y1 = 420;
        const int STU520_OK_X2 = 275;
        const int STU520_OK_Y2 = 480;
        const int STU520_CLEAR_X1 = 276;
        const int STU520_CLEAR_Y1 = 420;
        const int STU520_CLEAR_X2 = 530;
        const int STU520_CLEAR_Y2 = 480;
        const int STU520_CANCEL_X1 = 531;
        const int STU520_CANCEL_Y1 = 420;
        const int STU520_CANCEL_X2 = 800;
        const int STU520_CANCEL_Y2 = 480;
        /// <summary>
        /// Paths relative to the executable's folder; initTablet adds the folder, and the result is
        /// shown on the device and used as the window background.
        /// </summary>
        const string IMG_BACKGROUND_ST300 = "img\\stutablet-300.bmp";
        const string IMG_BACKGROUND_ST500 = "img\\stutablet-500.bmp";
        const string IMG_BACKGROUND_ST520 = "img\\stutablet-520.bmp";
        System.Windows.Media.Color _BackSolidColor;
        public System.Windows.Media.Color BackSolidColor
        {
            get { return _BackSolidColor; }
            set { _BackSolidColor = value; }
        }
        /// <summary>
        /// Static settings shared by every instance: pen width in pixels, and colours as HTML
        /// strings parsed by ColorTranslator.FromHtml in OnRender and pressOkButton; a backcolor of
        /// "transparent", in any case, leaves the saved PNG unfilled.
        /// </summary>
        public static int penwidth = 1;
        public static string pencolor = "#000000";
        public static string backcolor = "transparent";
        /// <summary>
        /// Joins five random numbers from 10000 to 99998 (the upper bound of Next is exclusive), so
        /// the name is always 25 digits followed by .png.
        /// </summary>
        public string GetRandomFlName()
        {
            string imageName = "";
            Random random = new Random();
            for (int x = 0; x < 5; x++)
                imageName = imageName + random.Next(10000, 99999).ToString();
            return imageName + ".png";
        }
        /// <summary>
        /// Device wrapper for connection, capture and the screen image; OnRender and pressOkButton
        /// draw from its PenPoints, not from signPoints.
        /// </summary>
        public STUTabletControl control = new STUTabletControl();

       
        MITANIA.FrontEnd.ViewModel.SignatureViewModel obj = new MITANIA.FrontEnd.ViewModel.SignatureViewModel();
        public delegate void InvalidateDel();
        
        /// <summary>
        /// Which tablet hit box the pen last touched down in; NLL means none, and only then are
        /// points kept as strokes.
        /// </summary>
        private enum Button
        {
            NLL = 1,
            OK = 2,
            CLEAR = 3,
            CANCEL = 4
        }
        /// <summary>
        /// Set by initTablet; NULL stays when no model name matches, and in Window_Loaded only
        /// STU300 gets the stacked button layout.
        /// </summary>
        private enum Model
        {
            NULL = 1,
            STU300 = 2,
            STU500 = 3,
            STU520 = 4
        }
        System.Windows.Media.Color _PenSolidColor;
        public System.Windows.Media.Color PenSolidColor
        {
            get { return _PenSolidColor; }
            set { _PenSolidColor = value; }
        }
        /// <summary>
        /// Copied per model by initTablet before capture starts, then read by getButton for hit
        /// testing and by Window_Loaded for layout.
        /// </summary>
        private int tabletWidth;
        private int tabletHeight;
        private int buttonOkX1;
        private int buttonOkY1;
        private int buttonOkX2;
        private int buttonOkY2;
        private int buttonClearX1;
        private int buttonClearY1;
        private int buttonClearX2;
        private int buttonClearY2;
        private int buttonCancelX1;
        private int buttonCancelY1;
        private int buttonCancelX2;
        private int buttonCancelY2;
        private string imgTablet;
        /// <summary>
        /// Contact state from the previous event, so that operations_PenPressed reacts only to the
        /// changes between touching and lifting.
        /// </summary>
        private bool isDown = false;
        /// <summary>
        /// Stays at its value until the next touch-down, so after a tap on a box, later hover
        /// points are not stored either.
        /// </summary>
        private Button actualButton = Button.NLL;
        private Model mymodel;
        /// <summary>
        /// Becomes false once a point with pressure is stored, and pressClearButton sets it back to
        /// true.
        /// </summary>
        private bool empty = true;


        /// <summary>
        /// Points stored while no box was touched; getImage draws from this list.
        /// </summary>
        private PenPointList signPoints = new PenPointList();
        /// <summary>
        /// Full PNG path chosen by pressOkButton: the executable's folder, then Signature\ and the
        /// random name.
        /// </summary>
        public string saveLocation = "";


        /// <summary>
        /// An error while loading the XAML is shown in a message box instead of being thrown, so
        /// the window object is still created; the outer handler catches anything that first
        /// message box throws.
        /// </summary>
        public SignatureCapture()
        {
            try
            {
                try
                {
                    InitializeComponent();
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Initialise :" + ex.Message);
                }
            }
            catch (Exception outerEx)
            {
                MessageBox.Show(outerEx.Message);
            }
        }


        /// <summary>
        /// Built from operations_PenPressed in Window_Loaded; the device subscription itself is
        /// made in initTablet with a separate delegate.
        /// </summary>
        private PenPressedHandler PenValuesHandle;

       
               
        /// <summary>
        /// Draws nothing into dc. Instead it loads the template file, draws the device's pen points
        /// on it, encodes the result as PNG and sets it as the window Background. Nothing happens
        /// until initTablet has set imgTablet and the file exists. Redraw requests from pen events,
        /// Clear and the test buttons all end up here.
        /// </summary>
        protected override void OnRender(System.Windows.Media.DrawingContext dc)
        {
           
           
            if (imgTablet != null && System.IO.File.Exists(imgTablet))
            {
                using (Bitmap bitmap = new Bitmap(imgTablet))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        System.Drawing.Color penColor = System.Drawing.ColorTranslator.FromHtml(pencolor);
                        STUTabletHelpers.DrawPoints(control.PenPoints, g, penColor, penwidth);
                    }
                    // The PNG round trip turns the GDI+ bitmap into a WPF BitmapImage that an
                    // ImageBrush can use.
                    System.IO.MemoryStream ms = new System.IO.MemoryStream();
                    bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                    var bi = new System.Windows.Media.Imaging.BitmapImage();
                    bi.BeginInit();
                    bi.StreamSource = ms;
                    bi.EndInit();
                    this.Background = new System.Windows.Media.ImageBrush(bi);
                }
            }
        }

        /// <summary>
        /// Asks WPF for a redraw, which is handled by OnRender.
        /// </summary>
        private void DelFn()
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Continues only if the tablet connects and reports a non-zero LCD width. Then initTablet
        /// fills the model fields, the window is made 5 pixels wider and 28 taller than the tablet
        /// screen, and the template becomes the background. The three WPF buttons are placed over
        /// the template's button areas. Any exception is swallowed.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            try
            {
                PenValuesHandle = new PenPressedHandler(operations_PenPressed);
                if (control.EnsureConnected() && control.capabilities.LCDWidth != 0)
                {
                    initTablet();
                    this.Height = tabletHeight + 28;
                    this.Width = tabletWidth + 5;

                    System.Windows.Media.Imaging.BitmapImage bi =
                        new System.Windows.Media.Imaging.BitmapImage();

                    // BitmapImage.UriSource must be in a BeginInit/EndInit block.
                    bi.BeginInit();
                    bi.UriSource = new Uri(imgTablet);
                    bi.EndInit();

                    this.Background = new ImageBrush(bi);

                    // STU-300: buttons are stacked 85 pixels in from the right edge at one-third
                    // steps of height; for 100 pixels the top margins are 0, 33 and 66.
                    if (mymodel == Model.STU300)
                    {
                        btnOk.Margin = new System.Windows.Thickness(tabletWidth - 85, 0, 0, 0);
                        btnClear.Margin = new System.Windows.Thickness(tabletWidth - 85, tabletHeight / 3, 0, 0);
                        btnCancel.Margin = new System.Windows.Thickness(tabletWidth - 85, tabletHeight / 3 * 2, 0, 0);
                    }
                    else
                    {

                        // Every other model, NULL included: three buttons 55 high, 65 pixels above
                        // the bottom, each a third of the width; for an 800-wide STU-520 that is
                        // 266 wide at left margins 0, 266 and 532.
                        btnOk.Margin = new System.Windows.Thickness(0, tabletHeight - 65, 0, 0);
                        btnClear.Margin = new System.Windows.Thickness(tabletWidth / 3, tabletHeight - 65, 0, 0);
                        btnCancel.Margin = new System.Windows.Thickness(tabletWidth / 3 * 2, tabletHeight - 65, 0, 0);
                        btnOk.Height = 55;
                        btnCancel.Height = 55;
                        btnClear.Height = 55;
                        btnOk.Width = tabletWidth / 3;
                        btnCancel.Width = tabletWidth / 3;
                        btnClear.Width = tabletWidth / 3;


                    }
                }
                else
                {
                    MessageBox.Show("No signature device found");
                }
            }
            catch { }

        }
        /// <summary>
        /// Chooses the constants by exact model name and subscribes operations_PenPressed, adding
        /// one more subscription on each call. It then clears the device, shows the template on it,
        /// turns inking on and starts capture, so points arrive only once the template is up.
        /// </summary>
        private void initTablet()
        {
            string deviceModel = control.GetModel();
            mymodel = Model.NULL;
            control.PenPressed += new PenPressedHandler(operations_PenPressed);
            // The executing assembly's folder with its trailing backslash, made by cutting the
            // path after its last backslash.
            string tabPath = System.Reflection.Assembly.GetExecutingAssembly().Location.Remove(
            System.Reflection.Assembly.GetExecutingAssembly().Location.LastIndexOf("\\") + 1);
            if (STU_300 == deviceModel)
            {
                tabletWidth = STU300_WIDTH;
                tabletHeight = STU300_HEIGHT;
                buttonOkX1 = STU300_OK_X1;
                buttonOkY1 = STU300_OK_Y1;
                buttonOkX2 = STU300_OK_X2;
                buttonOkY2 = STU300_OK_Y2;
                buttonClearX1 = STU300_CLEAR_X1;
                buttonClearY1 = STU300_CLEAR_Y1;
                buttonClearX2 = STU300_CLEAR_X2;
                buttonClearY2 = STU300_CLEAR_Y2;
                buttonCancelX1 = STU300_CANCEL_X1;
                buttonCancelY1 = STU300_CANCEL_Y1;
                buttonCancelX2 = STU300_CANCEL_X2;
                buttonCancelY2 = STU300_CANCEL_Y2;
                imgTablet = tabPath + IMG_BACKGROUND_ST300;
                mymodel = Model.STU300;
            }
            else if (STU_500 == deviceModel)
            {
                tabletWidth = STU500_WIDTH;
                tabletHeight = STU500_HEIGHT;
                buttonOkX1 = STU500_OK_X1;
                buttonOkY1 = STU500_OK_Y1;
                buttonOkX2 = STU500_OK_X2;
                buttonOkY2 = STU500_OK_Y2;
                buttonClearX1 = STU500_CLEAR_X1;
                buttonClearY1 = STU500_CLEAR_Y1;
                buttonClearX2 = STU500_CLEAR_X2;
                buttonClearY2 = STU500_CLEAR_Y2;
                buttonCancelX1 = STU500_CANCEL_X1;
                buttonCancelY1 = STU500_CANCEL_Y1;
                buttonCancelX2 = STU500_CANCEL_X2;
                buttonCancelY2 = STU500_CANCEL_Y2;
                imgTablet = tabPath + IMG_BACKGROUND_ST500;
                mymodel = Model.STU500;
            }
            else if (STU_520 == deviceModel)
            {
                tabletWidth = STU520_WIDTH;
                tabletHeight = STU520_HEIGHT;
                buttonOkX1 = STU520_OK_X1;
                buttonOkY1 = STU520_OK_Y1;
                buttonOkX2 = STU520_OK_X2;
                buttonOkY2 = STU520_OK_Y2;
                buttonClearX1 = STU520_CLEAR_X1;
                buttonClearY1 = STU520_CLEAR_Y1;
                buttonClearX2 = STU520_CLEAR_X2;
                buttonClearY2 = STU520_CLEAR_Y2;
                buttonCancelX1 = STU520_CANCEL_X1;
                buttonCancelY1 = STU520_CANCEL_Y1;
                buttonCancelX2 = STU520_CANCEL_X2;
                buttonCancelY2 = STU520_CANCEL_Y2;
                imgTablet = tabPath + IMG_BACKGROUND_ST520;
                mymodel = Model.STU520;
            }
            control.Clear();
            control.SetImage(imgTablet);
            control.SetInkingMode(true);
            control.StartCapture();
        }
        /// <summary>
        /// A rise from zero pressure counts as touch-down and a fall to zero as lift; both run hit
        /// testing, and neither point is stored. Any other event, such as drawing or hovering, is
        /// stored only while no box was touched, then a redraw is requested. For pressures 0, 5, 5,
        /// 0: hover stored, down, point stored, up.
        /// </summary>
        private void operations_PenPressed(PenPoint penPoint)
        {

            if (penPoint.Pressure > 0 && !isDown)
            {
                isDown = true;
                penDown(penPoint);
            }
            else if (penPoint.Pressure == 0 && isDown)
            {
                isDown = false;
                penUp(penPoint);
            }

            else
            {
                if (actualButton == Button.NLL)
                {
                    // Hover points with zero pressure are stored too, but they do not mark the
                    // signature as non-empty.
                    if (penPoint.Pressure > 0) empty = false;

                    signPoints.Add(penPoint);
                }
                // Invoke runs the redraw on the UI thread that owns the window and waits for it,
                // so the call works whichever thread raises the pen event.
                System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                new Action
                (
                delegate ()
                {
                    this.InvalidateVisual();
                }));

            }
        }

        /// <summary>
        /// Only forces a redraw through OnRender.
        /// </summary>
        private void button1_Click(object sender, RoutedEventArgs e)
        {
            this.InvalidateVisual();
        }

        /// <summary>
        /// Tests OK, then Clear, then Cancel, with inclusive bounds, so the last match wins: on an
        /// STU-500, x 210 lies in both OK and Clear, so (210, 450) gives CLEAR. A point outside
        /// every box gives NLL.
        /// </summary>
        private Button getButton(int x, int y)
        {
            Button button = Button.NLL;
            if (x >= buttonOkX1 && x <= buttonOkX2 && y >= buttonOkY1 && y <= buttonOkY2) button = Button.OK;
            if (x >= buttonClearX1 && x <= buttonClearX2 && y >= buttonClearY1 && y <= buttonClearY2) button = Button.CLEAR;
            if (x >= buttonCancelX1 && x <= buttonCancelX2 && y >= buttonCancelY1 && y <= buttonCancelY2) button = Button.CANCEL;
            return button;
        }

        /// <summary>
        /// Any value other than NLL keeps later points out of signPoints until the next touch-down.
        /// </summary>
        private void penDown(PenPoint penPoint)
        {
              actualButton = getButton(penPoint.X, penPoint.Y);
        }


        /// <summary>
        /// Clears the device screen when the window closes and ignores any exception.
        /// </summary>
        private void Window_Closed(object sender, CancelEventArgs e)
        {
            try
            {
                control.Clear();
            }
            catch { }
        }

        /// <summary>
        /// A press counts only when the pen lifts inside the same box it touched down in, so
        /// sliding out before lifting cancels it; strokes that start outside every box do nothing
        /// here.
        /// </summary>
        private void penUp(PenPoint penPoint)
        {
            if (actualButton != Button.NLL && actualButton == getButton(penPoint.X, penPoint.Y))
            {
                switch (actualButton)
                {
                    case Button.OK:
                        pressOkButton();
                        break;
                    case Button.CLEAR:
                        pressClearButton();
                        break;
                    case Button.CANCEL:
                        pressCancelButton();
                        break;
                }
            }
        }

        /// <summary>
        /// Clears the device and closes the window on the UI thread; it does not stop capture or
        /// set IsSigCrop.
        /// </summary>
        private void pressCancelButton()
        {
            control.Clear();
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                    new Action
                                    (
                                    delegate ()
                                    {
                                        Close();
                                    }));
        }

        /// <summary>
        /// Uses the same connection and LCD-width check as Window_Loaded, then restarts capture and
        /// turns on the device's time count.
        /// </summary>
        private void button1_Click_1(object sender, RoutedEventArgs e)
        {
            if (control.EnsureConnected() && control.capabilities.LCDWidth != 0)
            {
                control.StartCapture();
                control.EnableTimecount();
            }
            else
            {
                MessageBox.Show("No signature device found");
            }
        }

        /// <summary>
        /// Stops capture and ignores an InvalidOperationException from the device wrapper.
        /// </summary>
        private void button3_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                control.StopCapture();
            }
            catch(InvalidOperationException)
            {
            }
        }

        /// <summary>
        /// IsSigCrop is set first, and the window closes even if Clear throws
        /// InvalidOperationException; other exception types still propagate.
        /// </summary>
        private void button2_Click(object sender, RoutedEventArgs e)
        {
            MITANIA.FrontEnd.ViewModel.SignatureViewModel.IsSigCrop = true;

            try
            {
                control.Clear();
            }
            catch(InvalidOperationException)
            {
            }
            this.Close();
        }

        /// <summary>
        /// Redraws only when Clear returns true; a false result or an InvalidOperationException
        /// leaves the window as it is, and BeginInvoke queues the redraw without waiting for it.
        /// </summary>
        private void button4_Click(object sender, RoutedEventArgs e)
        {


            bool clearResult = false;
            try
            {
                clearResult = control.Clear();
            }
            catch(InvalidOperationException)
            {
            }
            if (!clearResult) return;
           
            this.Dispatcher.BeginInvoke(
                     DispatcherPriority.Normal,
                     new Action(() => this.InvalidateVisual()));

        }

      

        /// <summary>
        /// The WPF OK button runs the same action as a tap on the tablet's OK box.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            pressOkButton();
        }

        /// <summary>
        /// The WPF Clear button runs the same action as a tap on the tablet's Clear box.
        /// </summary>
        private void btnClear_Click(object sender, RoutedEventArgs e)
        {
            pressClearButton();
        }

        /// <summary>
        /// Unlike a Cancel tap on the tablet, this clears the device and stops capture, but leaves
        /// the window open.
        /// </summary>
        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            control.Clear();
            control.StopCapture();
        }


        /// <summary>
        /// Puts the window back in the unsigned state before the device is cleared and its template
        /// shown again; the redraw then rebuilds the window background from the template and the
        /// device's remaining points.
        /// </summary>
        private void pressClearButton()
        {
            empty = true;
            signPoints.Clear();
            control.Clear(); //The device will clear the image
            control.SetImage(imgTablet); //The template will be shown again

            //This function made the device image on top, now, we draw the image again to avoid this problem
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
                                 new Action
                                 (
                                 delegate ()
                                 {
                                     this.InvalidateVisual();
                                 }));
          
            
        }


        /// <summary>
        /// The file name and path are fixed here, and the bitmap is built on the UI thread
        /// through Invoke before the device is cleared.
        /// </summary>
        private void pressOkButton()
        {
            // saveLocation is set even when the result ends up as Base64 and no file is written.
            string flname = GetRandomFlName();
            saveLocation = System.Reflection.Assembly.GetExecutingAssembly().Location.Remove(
            System.Reflection.Assembly.GetExecutingAssembly().Location.LastIndexOf("\\") + 1)
            + "Signature\\" + flname;
               
            System.Windows.Application.Current.Dispatcher.Invoke(DispatcherPriority.Normal,
               new Action
               (
               delegate ()
               {
                   // The bitmap takes the window's current size cast to int, not the tablet
                   // resolution; with the sizes set in Window_Loaded, an STU-520 gives 805 by 508.
                   using (var bitmap = new Bitmap(((int)this.Width), ((int)this.Height)))
                   {

                       System.Drawing.Color penColor = System.Drawing.ColorTranslator.FromHtml(pencolor);
                       System.Drawing.Color BackGcolor = System.Drawing.ColorTranslator.FromHtml(backcolor);
                       using (Graphics g = Graphics.FromImage(bitmap))
                       {

                           // A new Bitmap starts fully transparent, so with the default
                           // "transparent" setting the PNG holds only the strokes.
                           if (!backcolor.ToLower().Equals("transparent"))
                               g.Clear(BackGcolor);
                           STUTabletHelpers.DrawPoints(control.PenPoints, g, penColor, penwidth);

                       }
                       // With the "Default" connection, the PNG is written to saveLocation and
                       // only the file name is stored in signatureflname. Any other connection
                       // stores the PNG bytes in that field as Base64 and writes no file.
                       if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
                       {
                           MITANIA.FrontEnd.ViewModel.SignatureViewModel.signatureflname = flname;
                           bitmap.Save(saveLocation, System.Drawing.Imaging.ImageFormat.Png);
                       }
                       else
                       {
                       
                           using (MemoryStream ms = new MemoryStream())
                           {
                               bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                               byte[] signature = ms.ToArray();
                               MITANIA.FrontEnd.ViewModel.SignatureViewModel.signatureflname = Convert.ToBase64String(signature);
                           }
                        }

                   }
               }));
            // IsSigCrop is set and capture stopped, but unlike Cancel the window is not closed
            // here.
            control.Clear();
            MITANIA.FrontEnd.ViewModel.SignatureViewModel.IsSigCrop = true;
           control.StopCapture();
        }

        /// <summary>
        /// Fills a white bitmap the size of rect and draws signPoints on it in black. The
        /// rectangle's top-left corner is passed to DrawPoints as a point, and only its size sets
        /// the bitmap. The caller receives the new bitmap.
        /// </summary>
        private System.Drawing.Bitmap getImage(System.Drawing.Rectangle rect, int penWidth)
        {
       
            System.Drawing.Bitmap rectImage = new System.Drawing.Bitmap(rect.Width, rect.Height);
            System.Drawing.SolidBrush solidBrush = new System.Drawing.SolidBrush(System.Drawing.Color.White);
            System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(rectImage);
            graph.FillRectangle(solidBrush, 0, 0, rect.Width, rect.Height);
            STUTabletHelpers.DrawPoints(this.signPoints, graph, System.Drawing.Color.Black, new System.Drawing.Point(rect.X, rect.Y), penWidth);
            return rectImage;

        }
    }
    


}
