/*
 * Loads the language table and the current default from LanguageModel when built. The
 * ChangeLanguage command makes the picked language the default, then reads the default back so the
 * bound DefaultLanguage shows what the model now reports. CloseForm removes the passed element
 * from grdMain.
 */
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// The language screen: the languages of LanguageMaster, the default one, and the change of
    /// the default to the language picked in the list.
    /// </summary>
    public class LanguageViewModel : ViewModelBase
    {
        /// <summary>
        /// Set from outside; CloseForm does nothing while it is null.
        /// </summary>
        public Grid grdMain;
        string _defaultlanguage;

        public LanguageViewModel(language l)
        {
            Languages = LanguageModel.getalllanguages();
            DefaultLanguage = LanguageModel.getdefaultlanguage();
        }

        public DataTable Languages { get; set; }

        public string SelectedLanguage { get; set; }

        public string DefaultLanguage
        {
            get { return _defaultlanguage; }
            set
            {
                _defaultlanguage = value;
                OnPropertyChanged("DefaultLanguage");
            }
        }

        public ICommand ChangeLanguage
        {
            get { return new RelayCommand(param => onChangeLanguage()); }
        }

        private void onChangeLanguage()
        {
            // With no pick, nothing changes.
            if (string.IsNullOrEmpty(SelectedLanguage))
                return;
            LanguageModel.changelanguage(SelectedLanguage);
            // The default is read back rather than copied from SelectedLanguage, so the display
            // follows whatever LanguageModel holds after the change.
            DefaultLanguage = LanguageModel.getdefaultlanguage();
        }

        public ICommand CloseForm
        {
            get { return new RelayCommand(param => grdMain?.Children.Remove((UIElement)param)); }
        }
    }
}
