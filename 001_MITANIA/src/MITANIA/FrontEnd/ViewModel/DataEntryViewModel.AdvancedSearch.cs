using System.Windows.Input;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Opens the advanced search and sort; a search or a clear reloads the record list and
        /// shows its first record.
        /// </summary>
        public ICommand AdvancedSearch
        {
            get { return new RelayCommand(param => onAdvancedSearch(param)); }
        }

        private void onAdvancedSearch(object param)
        {
            GlobalServices.ModalService.NavigateTo(new SearchCriteria(), new BackNavigationEventHandler((returnValue) =>
            {
                if (!returnValue)
                    return;
                DEntry.SearchType = string.Empty;
                moverecord = 0;
                // A live link's record list is rebuilt with the new criteria.
                if (LiveLinkRow != null)
                    UpdateLiveLinkDT();
                OnViewData();
            }));
        }
    }
}
