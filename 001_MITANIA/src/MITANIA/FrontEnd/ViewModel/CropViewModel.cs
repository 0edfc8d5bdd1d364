using System;
using System.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// The crop dialog's buttons: Browse loads a picture from a file (for the refer path source
    /// it opens the refer path settings), Reset clears the adjustments, Crop hands the cropped
    /// picture back to data entry and Cancel closes without a change.
    /// </summary>
    public class CropViewModel : ViewModelBase
    {
        /// <summary>The turn applied to the cropped picture; data entry resets it after use.</summary>
        public static double rotateAngle = 0;

        /// <summary>The live link row of the record being edited, or null.</summary>
        public DataRow livelink;

        private readonly CropImage form;

        public CropViewModel(CropImage form)
        {
            this.form = form;
            form.btnBrowseAcc.Click += (s, e) => onBrowse();
            form.btnReset.Click += (s, e) => onReset();
            form.btnCropAcc.Click += (s, e) => onCrop();
            form.btnCancelAcc.Click += (s, e) => GlobalServices.ModalService.GoBackward(false);
        }

        private void onBrowse()
        {
            // The capture sources: the TWAIN scanner (1) and the web cameras (3) among the photo
            // sources, the signature pad (1) among the signature sources.
            Action<System.Windows.Media.ImageSource> take = src => { form.imageCrop1Acc.Source = src; form.imgCroppedAcc.Source = src; };
            if (form.TypeImg != 1 && form.cbPhotoSourceAcc.SelectedIndex == 1) { CaptureDevices.Scan(take); return; }
            if (form.TypeImg != 1 && form.cbPhotoSourceAcc.SelectedIndex == 3) { CaptureDevices.TakePhoto(take); return; }
            if (form.TypeImg == 1 && form.cbPhotoSourceAcc.SelectedIndex == 1) { CaptureDevices.Sign(take); return; }
            // Index 2 of the photo sources is "Refer Path": the photo then comes from a folder
            // named in the data entry settings, by the text typed in one of the card's fields.
            if (form.TypeImg != 1 && form.cbPhotoSourceAcc.SelectedIndex == 2)
            {
                GlobalServices.ModalService.NavigateTo(new DataentrySettings(), new BackNavigationEventHandler((returnValue) => { }));
                return;
            }
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tif;*.tiff";
            if (dlg.ShowDialog() == true)
            {
                form.imageCrop1Acc.Source = new BitmapImage(new Uri(dlg.FileName));
                form.imgCroppedAcc.Source = form.imageCrop1Acc.Source;
            }
        }

        private void onReset()
        {
            form.bVal.Value = 0;
            form.cVal.Value = 0;
            form.SValAcc.Value = 0.7;
            form.SharpValAcc.Value = 0;
            form.Chroma_Val.Value = 0;
            form.Transp_Val.Value = 1;
            rotateAngle = 0;
            form.imgCroppedAcc.Source = form.imageCrop1Acc.Source;
        }

        private void onCrop()
        {
            if (form.imageCrop1Acc.Source != null)
                form.imgCroppedAcc.Source = form.imageCrop1Acc.CroppedImage;
            GlobalServices.ModalService.GoBackward(true);
        }
    }
}
