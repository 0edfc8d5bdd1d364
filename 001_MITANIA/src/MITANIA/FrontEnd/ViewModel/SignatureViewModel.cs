/*
 * Holds the colour state for a signature pad: a background brush, a pen brush, and a flag that is
 * set whenever the background is assigned. The static fields hold file names, an image counter and
 * a crop flag shared by all instances. The Connect command passes its parameter to onConnect,
 * whose body is empty.
 */
using System.Windows.Input;
using System.Windows.Media;

namespace MITANIA.FrontEnd.ViewModel
{
    public class SignatureViewModel : ViewModelBase
    {
        private SolidColorBrush _BackSolidColor;
        private SolidColorBrush _PenSolidColor;
        private bool _IsBackColorChange;

        /// <summary>
        /// Static fields belong to the class, so every instance and caller reads and writes the
        /// same values.
        /// </summary>
        public static string signatureflname = "";
        public static string webcamflname = "";
        public static int imgcnt = 0;

        public static bool IsSigCrop = false;

        public SolidColorBrush BackSolidColor
        {
            get { return _BackSolidColor; }
            set
            {
                _BackSolidColor = value;
                // Any assignment sets the flag, even when it assigns the same brush or null.
                // IsBackColorChange raises its own notification before BackSolidColor raises its.
                IsBackColorChange = true;
                OnPropertyChanged("BackSolidColor");
            }
        }

        public SolidColorBrush PenSolidColor
        {
            get { return _PenSolidColor; }
            set
            {
                _PenSolidColor = value;
                OnPropertyChanged("PenSolidColor");
            }
        }

        public bool IsBackColorChange
        {
            get { return _IsBackColorChange; }
            set { _IsBackColorChange = value; OnPropertyChanged("IsBackColorChange"); }
        }

        public ICommand Connect
        {
            get
            {
                return new RelayCommand(
                  param => onConnect(param)
                );
            }
        }

        private void onConnect(object param)
        {
        }
    }
}
