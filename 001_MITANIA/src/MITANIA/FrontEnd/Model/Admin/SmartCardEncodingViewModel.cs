/*
 * Holds two selectable lists for binding, encodings and card types, each pairing an
 * ICollectionView with a DataRowView for the chosen row; every property setter raises change
 * notification under its own name.
 */
using System.ComponentModel;
using System.Text;
using System.Data;

namespace MITANIA.FrontEnd.Model.Admin
{
    public class SmartCardEncodingViewModel : MITANIA.FrontEnd.ViewModel.ViewModelBase
    {
        private ICollectionView _Encoding;

        public ICollectionView Encoding
        {
            get { return _Encoding; }
            set
            {
                _Encoding = value;
                OnPropertyChanged("Encoding");
            }
        }

        /// <summary>
        /// The backing fields of both row views are public; writing them directly skips the change
        /// notification.
        /// </summary>
        public DataRowView _EncodingView;
        public DataRowView EncodingView
        {
            get { return _EncodingView; }
            set
            {
                _EncodingView = value;
                OnPropertyChanged("EncodingView");
            }
        }

        private ICollectionView _CardType;

        public ICollectionView CardType
        {
            get { return _CardType; }
            set
            {
                _CardType = value;
                OnPropertyChanged("CardType");
            }
        }

        public DataRowView _CardTypeView;
        public DataRowView CardTypeView
        {
            get { return _CardTypeView; }
            set
            {
                _CardTypeView = value;
                OnPropertyChanged("CardTypeView");
            }
        }
    }

}
