/*
 * Code-behind for the image crop dialog. The caller sets TypeImg and selindex before the control
 * loads, and on load they decide which image sources fill cbPhotoSource and which one is
 * preselected. Choosing a source stores its list position for the current data-entry card under
 * "Signature" or "Photo" through Cards.UpdateImageSrcIndex. CropViewModel is given the control
 * itself, whose Acc properties expose the crop, preview, button, slider and label elements.
 */
using MITANIA.FrontEnd.ViewModel;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using MITANIA.FrontEnd.Model;

namespace MITANIA.Card.FrontEnd
{
    /// <summary>
    /// Interaction logic for CropImage.xaml
    /// </summary>
    public partial class CropImage : UserControl
    {
        /// <summary>
        /// Static, so one set of values is shared by every CropImage instance.
        /// </summary>
        public static double ImgHeight, ImgWidth, ImgLeft, ImgTop;
        /// <summary>
        /// 1 selects the signature source list; any other value gives the photo list.
        /// </summary>
        public int TypeImg = 0;
        /// <summary>
        /// -1 leaves the first source selected; any other value is applied as SelectedIndex after
        /// the list is built.
        /// </summary>
        public int selindex = -1;

        public MITANIA.FrontEnd.Controls.ImageCrop imageCrop1Acc
        {
            get { return this.imageCrop1; }
        }

        public System.Windows.Controls.Image imgCroppedAcc
        {
            get { return this.imgCropped; }
        }

        public Button btnCancelAcc
        {
            get { return this.btnCancel; }
        }

        public Button btnCropAcc
        {
            get { return this.btnCrop; }
        }

        public Button btnBrowseAcc
        {
            get { return this.btnBrowse; }
        }

        public Label label1Acc
        {
            get { return this.label1; }
        }

        public ComboBox cbPhotoSourceAcc
        {
            get { return this.cbPhotoSource; }
        }

        public Slider SValAcc
        {
            get { return this.SVal; }
        }

        public MITANIA.FrontEnd.Controls.FormattedSlider1 SharpValAcc
        {
            get { return this.SharpVal; }
        }

        public Label label7Acc
        {
            get { return this.label7; }
        }

        public Label lblechromaAcc
        {
            get { return this.lblechroma; }
        }

        public bool contentLoaded
        {
            get { return this._contentLoaded; }
        }

        public CropImage()
        {
            InitializeComponent();
            this.DataContext = new CropViewModel(this);
        }

        private void cropImag_Loaded(object sender, RoutedEventArgs e)
        {
            // The render mode line sits inside the try, so if it throws, no sources are added and
            // the message box shows the error.
            try
            {(PresentationSource.FromVisual(this) as HwndSource).CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
                // Signature lists two sources (0 file, 1 pad) and photo lists four (0 file up to 3
                // web cameras), so a selindex of 3 only fits the photo list.
                if (TypeImg == 1)//signature
                {
                    ComboBoxItem itemSig = new ComboBoxItem();
                    itemSig.Content = ( "Signature From File");
                    itemSig.IsSelected = true;
                    cbPhotoSource.Items.Add(itemSig);

                    ComboBoxItem itemSigPad = new ComboBoxItem();
                    itemSigPad.Content = ( "From Signature Pad");
                    cbPhotoSource.Items.Add(itemSigPad);
                    if(selindex!=-1) cbPhotoSource.SelectedIndex = selindex;
                }
                else
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = ("Photo From File");
                    item.IsSelected = true;
                    cbPhotoSource.Items.Add(item);

                    ComboBoxItem item2 = new ComboBoxItem();
                    item2.Content = ("TWAIN");
                    cbPhotoSource.Items.Add(item2);

                    ComboBoxItem item3 = new ComboBoxItem();
                    item3.Content = ("Refer Path");
                    cbPhotoSource.Items.Add(item3);

                    ComboBoxItem item4 = new ComboBoxItem();
                    item4.Content = ("Web Cameras");
                    cbPhotoSource.Items.Add(item4);
                    if (selindex != -1) cbPhotoSource.SelectedIndex = selindex;
                }
            }
            catch (Exception ex) { MessageBox.Show(ex.Message); }
        }

        /// <summary>
        /// Stores the position, not the text, so index 1 means the signature pad for signatures but
        /// TWAIN for photos.
        /// </summary>
        private void cbPhotoSource_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (TypeImg == 1)
                Cards.UpdateImageSrcIndex((int)DataEntryViewModel.CardIDSt, "Signature", cbPhotoSource.SelectedIndex);
            else
                Cards.UpdateImageSrcIndex((int)DataEntryViewModel.CardIDSt, "Photo", cbPhotoSource.SelectedIndex);
        }

    }
}
