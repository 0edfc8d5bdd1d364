using System.Data;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.DataAccess;

namespace DalnoTia.View.Admin
{
    public partial class ImportProgress : UserControl
    {

        /// <summary>
        /// Links images still at RecId 0 for card type cardId to the newest record in that
        /// type's table, so run it only after the import has written its records.
        /// </summary>
        private void UpdateCardImages(int cardId)
        {
            using (DataTable dtRecId = ConnectionHelper.ExecuteDataTable("SELECT MAX(RecId) FROM Card_" + cardId))
            {
                if (dtRecId.Rows.Count > 0)
                {
                    // Both updates use the same maximum RecId, so photos and saved images end up
                    // on one record.
                    ConnectionHelper.ExecuteNonQuery("UPDATE imagesource SET RecId=" + dtRecId.Rows[0][0] + " WHERE RecId=0 and CardId=" + cardId);
                    ConnectionHelper.ExecuteNonQuery("UPDATE ImageSave SET RecId=" + dtRecId.Rows[0][0] + " WHERE RecId=0 and CardId=" + cardId);
                }
            }
        }

    }

}
