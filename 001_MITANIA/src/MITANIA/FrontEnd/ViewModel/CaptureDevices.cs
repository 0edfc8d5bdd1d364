using System;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using AvCapWPF;
using MITANIA.Card.FrontEnd;
using Twain;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// The capture screens behind the crop dialog's sources: the TWAIN scanner, the web cameras and
    /// the signature pad. Each hands the picture taken to done.
    /// </summary>
    public static class CaptureDevices
    {
        public static void Scan(Action<ImageSource> done)
        {
            ImageCapture1 scan = new ImageCapture1();
            string source = null;
            scan.selectSourceButtonACC.Click += (s, e) => source = TwainSource.SelectSource();
            scan.scanButtonAcc.Click += (s, e) => scan.image1Acc.Source = TwainSource.Acquire(source);
            scan.saveButtonAcc.Click += (s, e) => GlobalServices.ModalService.GoBackward(true);
            GlobalServices.ModalService.NavigateTo(scan, ok => { if (ok && scan.image1Acc.Source != null) done(scan.image1Acc.Source); });
        }

        /// <summary>
        /// The camera view takes the snapshot; the photo view then offers it to use or to retake.
        /// </summary>
        public static void TakePhoto(Action<ImageSource> done)
        {
            CameraView camera = new CameraView();
            camera.CaptureButton.Click += (s, e) =>
            {
                // CameraView's own handler has run first: without a frame there is nothing to take.
                if (camera.CapturedImage == null)
                {
                    GlobalServices.ModalService.GoBackward(false);
                    return;
                }
                PhotoView photo = new PhotoView();
                photo.Photo.Source = camera.CapturedImage;
                photo.RetakeButton.Click += (s2, e2) => GlobalServices.ModalService.GoBackward(false);
                photo.UseButton.Click += (s2, e2) => GlobalServices.ModalService.GoBackward(true);
                GlobalServices.ModalService.NavigateTo(photo, ok =>
                {
                    if (!ok)
                        return;
                    done(camera.CapturedImage);
                    GlobalServices.ModalService.GoBackward(true);
                });
            };
            GlobalServices.ModalService.NavigateTo(camera, null);
        }

        /// <summary>
        /// The pad saves the signature as a PNG file (Default connection) or as Base64 text in
        /// SignatureViewModel.signatureflname.
        /// </summary>
        public static void Sign(Action<ImageSource> done)
        {
            DalnoTia.View.Admin.SignatureCapture pad = new DalnoTia.View.Admin.SignatureCapture();
            SignatureViewModel.IsSigCrop = false;
            pad.ShowDialog();
            if (!SignatureViewModel.IsSigCrop)
                return;
            if (MITANIA.FrontEnd.DataAccess.ConnectionHelper.ActiveConnection == "Default")
            {
                if (File.Exists(pad.saveLocation))
                    done(new BitmapImage(new Uri(pad.saveLocation)));
            }
            else
            {
                BitmapImage bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = new MemoryStream(Convert.FromBase64String(SignatureViewModel.signatureflname));
                bi.EndInit();
                done(bi);
            }
        }
    }
}
