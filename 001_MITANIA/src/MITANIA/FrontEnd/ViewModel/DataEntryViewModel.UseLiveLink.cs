using System;
using MITANIA.Card.FrontEnd;
using MITANIA.FrontEnd.Model;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DataEntryViewModel : ViewModelBase
    {
        /// <summary>
        /// Turning the live link on makes the records come from the card's linked table (an Excel
        /// sheet is read first, through ReadExcel); turning it off goes back to the card's own
        /// records from the next move on.
        /// </summary>
        private void onUseLiveLink()
        {
            LiveLinkRow = UseLiveLink ? CheckLiveLink() : null;
            if (LiveLinkRow == null)
            {
                dtLink = null;
                return;
            }
            // The card field / table field pairs, read by the photo and signature folder mapping.
            dtLink = LiveLinkModel.SelectLiveLinkDetailsById(Convert.ToInt32(LiveLinkRow["LiveLinkId"]));
            if (LiveLinkRow["LinkedTo"].ToString() == "Excel")
            {
                ExcelFilePath = LiveLinkRow["ConnectionString"].ToString();
                TableName = LiveLinkRow["TableName"].ToString();
                DalnoTia.View.Admin.ReadExcel.linkid = LiveLinkRow["LiveLinkId"].ToString();
                GlobalServices.ModalService.NavigateTo(new DalnoTia.View.Admin.ReadExcel(), new BackNavigationEventHandler((returnValue) =>
                {
                    if (!returnValue)
                        return;
                    UpdateLiveLinkDT();
                    onFirstRecord(grdDataEntry);
                }));
            }
            else
            {
                UpdateLiveLinkDT();
                onFirstRecord(grdDataEntry);
            }
        }
    }
}
