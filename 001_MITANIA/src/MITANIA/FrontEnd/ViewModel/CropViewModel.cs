using System;
using System.Data;
using System.Data.SQLite;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Win32;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// The crop dialog's buttons: Browse loads a picture (from a file, or from the field's refer
    /// path), Reset clears the adjustments, Crop hands the cropped picture back to data entry and
    /// Cancel closes without a change.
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
            Action<ImageSource> take = src => { form.imageCrop1Acc.Source = src; form.imgCroppedAcc.Source = src; };
            if (form.TypeImg != 1 && form.cbPhotoSourceAcc.SelectedIndex == 1) { CaptureDevices.Scan(take); return; }
            if (form.TypeImg != 1 && form.cbPhotoSourceAcc.SelectedIndex == 3) { CaptureDevices.TakePhoto(take); return; }
            if (form.TypeImg == 1 && form.cbPhotoSourceAcc.SelectedIndex == 1) { CaptureDevices.Sign(take); return; }
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = "Image Files|*.jpg;*.jpeg;*.png;*.gif;*.bmp;*.tif;*.tiff";
            // Index 2 of the photo sources is "Refer Path": the folder set for this photo in the
            // data entry settings.
            if (form.TypeImg != 1 && form.cbPhotoSourceAcc.SelectedIndex == 2)
                dlg.InitialDirectory = GetReferPath(DataEntryViewModel.photoid);
            if (dlg.ShowDialog() == true)
            {
                form.imageCrop1Acc.Source = new BitmapImage(new Uri(dlg.FileName));
                form.imgCroppedAcc.Source = form.imageCrop1Acc.Source;
            }
        }

        public static string GetReferPath(string photoId)
        {
            using (SQLiteCommand cmd = ConnectionHelper.NewSqlLiteCommand("select Path from DataEntry_Settings where CardId = @CardId and PhotoId = @PhotoId"))
            {
                cmd.Parameters.AddWithValue("@CardId", DataEntryViewModel.getcardid);
                cmd.Parameters.AddWithValue("@PhotoId", photoId);
                DataTable dt = ConnectionHelper.ExecuteDataSet(cmd).Tables[0];
                return dt.Rows.Count > 0 ? dt.Rows[0]["Path"].ToString() : "";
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
