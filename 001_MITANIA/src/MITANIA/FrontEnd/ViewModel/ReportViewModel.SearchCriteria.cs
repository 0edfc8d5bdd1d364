using System.Collections.Generic;
using System.Windows.Input;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// The advanced search of data entry: the conditions and sorts go to DataEntryViewModel's
    /// lstSearch and searchCriteria, which the record loading reads.
    /// </summary>
    public partial class ReportViewModel
    {
        SearchCriteria objSearch { get { return (SearchCriteria)objView; } }

        /// <summary>
        /// The fields of the card shown in data entry, "--Select--" first (DesignId, PropertyValue).
        /// </summary>
        public System.ComponentModel.ICollectionView FieldList { get; set; }

        public ReportViewModel(SearchCriteria s)
        {
            objView = s;
            FieldList = new DEntry().GetCardFields(DataEntryViewModel.dataentrycardId, true);
        }

        public ICommand Search
        {
            get { return new RelayCommand(param => onSearch()); }
        }

        private void onSearch()
        {
            DataEntryViewModel.lstSearch = GetCriteria((bool)objSearch.SelectByCriteriaAcc.IsChecked,
                new[] { objSearch.cbFields1Acc, objSearch.cbFields2Acc, objSearch.cbFields3Acc },
                new[] { objSearch.cbOperator1Acc, objSearch.cbOperator2Acc, objSearch.cbOperator3Acc },
                new[] { objSearch.valueTextbox1ACC, objSearch.valueTextbox2Acc, objSearch.valueTextbox3Acc },
                new[] { objSearch.rdoOr1Acc, objSearch.rdOr2Acc }, new[] { objSearch.rdoAnd1Acc, objSearch.rdAnd2Acc },
                (bool)objSearch.PrimarySortVisibleACC.IsChecked, objSearch.psFieldAcc, objSearch.rdPSDescAcc,
                (bool)objSearch.SecondarySortVisibleAcc.IsChecked, objSearch.ssFieldAcc, objSearch.rdSSDescAcc);
            DataEntryViewModel.searchCriteria = GetCriteriaText(DataEntryViewModel.lstSearch);
            GlobalServices.ModalService.GoBackward(true);
        }

        /// <summary>
        /// Drops the search, so data entry lists every record again.
        /// </summary>
        public ICommand ClearSearch
        {
            get { return new RelayCommand(param => onClearSearch()); }
        }

        private void onClearSearch()
        {
            DataEntryViewModel.lstSearch = new List<searchcriteria>();
            DataEntryViewModel.searchCriteria = "";
            GlobalServices.ModalService.GoBackward(true);
        }

        public ICommand CloseSearch
        {
            get { return new RelayCommand(param => GlobalServices.ModalService.GoBackward(false)); }
        }
    }
}
