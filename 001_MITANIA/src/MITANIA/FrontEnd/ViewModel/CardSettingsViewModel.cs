/*
 * Drives a card-size dialog where the user names a card, picks landscape or portrait, and picks
 * one preset size or a custom size. The setters keep these choices exclusive, fill the height and
 * width text for each preset, and enable the size boxes only for custom. Setting CardName,
 * TextHeight or TextWidth reruns ValidateProperties, which checks the name against the stored
 * cards and updates Warning and AllPropertiesValid. OK and Cancel close the modal through
 * ModalService.GoBackward, and TextNumericCheck is a key handler that limits the size boxes to
 * digits and editing keys.
 */
using MITANIA.FrontEnd.Common;
using System.Data;
using static MITANIA.Card.FrontEnd.GlobalServices;

namespace MITANIA.FrontEnd.ViewModel
{

    public class CardSettingsViewModel : ViewModelBase
    {

        private string _cardName;
        private bool _landscapeChecked;
        private bool _portraitChecked;
        /// <summary>
        /// The preset flags and the custom flag act as one radio group, and only the setters keep
        /// them exclusive: setting one to true sets the others to false through their setters.
        /// </summary>
        private bool _radCR80Checked;
        private bool _RadCR80ExtendedChecked;
        private bool _radCR90Checked;
        private bool _radCR100Checked;
        private bool _radCRCustomChecked;
        private bool _textEnabled;
        private string _textHeight;
        private string _textWidth;
        private bool _allPropertiesValid;
        private string _Warning;

        /// <summary>
        /// The order sets up a consistent start. LandscapeChecked clears PortraitChecked.
        /// RadCR80Checked clears the other presets, and clearing custom disables the size boxes. It
        /// then fills 338 by 213, and each of those runs validation while CardName is still null.
        /// Only after that is the name set to empty text.
        /// </summary>
        public CardSettingsViewModel()
        {
            LandscapeChecked = true;
            RadCR80Checked = true;
            CardName = "";
            Warning = "";
        }

        public string CardName
        {
            get
            {
                return _cardName;
            }

            set
            {
                _cardName = value;
                // The name is validated on every change, so the warning and the valid flag follow
                // typing live.
                ValidateProperties();
                OnPropertyChanged("CardName");
            }
        }

        public bool LandscapeChecked
        {
            get
            {
                return _landscapeChecked;
            }

            set
            {
                _landscapeChecked = value;
                // Only a true value clears the partner, so setting the partner to false does not
                // call back into this setter and the pair cannot recurse.
                if (_landscapeChecked)
                    PortraitChecked = false;
                OnPropertyChanged("LandscapeChecked");
            }
        }

        public bool PortraitChecked
        {
            get
            {
                return _portraitChecked;
            }

            set
            {
                _portraitChecked = value;
                if (_portraitChecked)
                    LandscapeChecked = false;
                OnPropertyChanged("PortraitChecked");

            }
        }

        public bool RadCR80Checked
        {
            get
            {
                return _radCR80Checked;
            }

            set
            {
                _radCR80Checked = value;
                // Clearing RadCRCustomChecked through its setter also sets TextEnabled to false,
                // so preset sizes are shown but cannot be edited. The TextHeight and TextWidth
                // setters each rerun validation.
                if (_radCR80Checked)
                {
                    RadCR90Checked = false;
                    RadCR100Checked = false;
                    RadCRCustomChecked = false;
                    TextHeight = "338";
                    TextWidth = "213";
                }
                OnPropertyChanged("RadCR80Checked");
            }
        }

        public bool RadCR80ExtendedChecked
        {
            get
            {
                return _RadCR80ExtendedChecked;
            }

            set
            {
                _RadCR80ExtendedChecked = value;
                if (_RadCR80ExtendedChecked)
                {
                    // This preset also clears the standard CR80 flag, as well as the 90, 100 and
                    // custom flags.
                    RadCR80Checked = false;
                    RadCR90Checked = false;
                    RadCR100Checked = false;
                    RadCRCustomChecked = false;
                    TextHeight = "345";
                    TextWidth = "221";
                }
                OnPropertyChanged("RadCR80ExtendedChecked");
            }
        }

        public bool RadCR90Checked
        {
            get
            {
                return _radCR90Checked;
            }

            set
            {
                _radCR90Checked = value;
                if (_radCR90Checked)
                {
                    RadCR80Checked = false;
                    RadCR100Checked = false;
                    RadCRCustomChecked = false;
                    TextHeight = "362";
                    TextWidth = "236";
                }
                OnPropertyChanged("RadCR90Checked");
            }
        }

        public bool RadCR100Checked
        {
            get
            {
                return _radCR100Checked;
            }

            set
            {
                _radCR100Checked = value;
                if (_radCR100Checked)
                {
                    RadCR80Checked = false;
                    RadCR90Checked = false;
                    RadCRCustomChecked = false;
                    TextHeight = "388";
                    TextWidth = "263";
                }
                OnPropertyChanged("RadCR100Checked");
            }
        }

        public bool RadCRCustomChecked
        {
            get
            {
                return _radCRCustomChecked;
            }

            set
            {
                // Checking custom leaves the height and width of the last preset in place as
                // starting values and only enables the boxes. Unchecking it disables them again.
                _radCRCustomChecked = value;
                if (_radCRCustomChecked)
                {
                    RadCR80Checked = false;
                    RadCR90Checked = false;
                    RadCR100Checked = false;
                    TextEnabled = true;
                }
                else
                    TextEnabled = false;
            
                OnPropertyChanged("RadCRCustomChecked");
            }
        }

        public bool TextEnabled
        {
            get
            {
                return _textEnabled;
            }

            set
            {
                _textEnabled = value;
                OnPropertyChanged("TextEnabled");
            }
        }

        public string TextHeight
        {
            get
            {
                return _textHeight;
            }

            set
            {
                // The size is kept as text and never parsed here. Validation only requires it to
                // be non-empty, so the key filter is what keeps it numeric.
                _textHeight = value;
                ValidateProperties();
                OnPropertyChanged("TextHeight");
            }
        }

        public string TextWidth
        {
            get
            {
                return _textWidth;
            }

            set
            {
                _textWidth = value;
                ValidateProperties();
                OnPropertyChanged("TextWidth");
            }
        }

        public bool AllPropertiesValid
        {
            get
            {
                return _allPropertiesValid;
            }

            set
            {
                _allPropertiesValid = value;
                OnPropertyChanged("AllPropertiesValid");
            }
        }

        public string Warning
        {
            get
            {
                return _Warning;
            }

            set
            {
                _Warning = value;
                OnPropertyChanged("Warning");
            }
        }

        /// <summary>
        /// Starts from invalid and only reaches true after every check passes. Example: if a stored
        /// card is named "Staff" and the user types "staff", the case-insensitive match sets the
        /// duplicate warning and returns with AllPropertiesValid false.
        /// </summary>
        private void ValidateProperties()
        {
            AllPropertiesValid = false;
            if (CardName != null)
            {
                
                // Reads the full card list on each call, so every keystroke in the name or size
                // boxes queries the stored cards.
                foreach (DataRow dr in Model.Cards.ListOfCard().Rows)
                {
                    if (dr["CardName"].ToString().ToLower().Equals(CardName.ToLower()))
                    {
                        Warning = "Card Name already exists";
                        return;
                    }
                }
                
            }

            // An empty name returns here, before Warning is cleared, so a duplicate warning shown
            // earlier stays visible after the box is emptied.
            if (string.IsNullOrEmpty(CardName))
                return;

            Warning = "";
          

            // The name is unique at this point, but the card is still invalid until both size
            // texts are non-empty.
            if (string.IsNullOrEmpty(TextHeight) || string.IsNullOrEmpty(TextWidth))
                return;

            AllPropertiesValid = true;
        }

        public System.Windows.Input.ICommand OkClick
        {
            get
            {
                return new RelayCommand(
                  param => onOkClick()
                );
            }
        }

        private void onOkClick()
        {
            // The flag is false only while GoBackward(true) runs, and afterwards it is set to true
            // whatever it was before.
            DragDropViewModel.isPropHandlerInvoked = false;
            ModalService.GoBackward(true);
            DragDropViewModel.isPropHandlerInvoked = true;
        }

        public System.Windows.Input.ICommand CancelClick
        {
            get
            {
                return new RelayCommand(
                  param => onCancelClick()
                );
            }
        }

        private void onCancelClick()
        {
            ModalService.GoBackward(false);
        }

        public void TextNumericCheck(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // The key's converted name is tested on its first character, and setting Handled to
            // true blocks the key. For number-pad keys the "NumPad" prefix is removed first, so
            // the character after it is tested instead.
            e.Handled = !char.IsDigit(new System.Windows.Input.KeyConverter().ConvertToString(e.Key)[0]);
            if (new System.Windows.Input.KeyConverter().ConvertToString(e.Key).Contains("NumPad"))
                e.Handled = !char.IsDigit(new System.Windows.Input.KeyConverter().ConvertToString(e.Key).Replace("NumPad", "")[0]);
            // Editing and navigation keys are let through last, so they override the digit test
            // above.
            if (e.Key == System.Windows.Input.Key.Back || e.Key == System.Windows.Input.Key.Delete || e.Key == System.Windows.Input.Key.Tab || e.Key == System.Windows.Input.Key.Left || e.Key == System.Windows.Input.Key.Right || e.Key == System.Windows.Input.Key.Up || e.Key == System.Windows.Input.Key.Down || e.Key == System.Windows.Input.Key.Home || e.Key == System.Windows.Input.Key.End)
                e.Handled = false;
        }

    }
}
