/*
 * Reads and writes DataEntry_Settings rows that link a card and a photo to a field and a stored
 * path. It also lists a card's text fields from the design tables. Each statement is built by
 * joining strings, with string arguments passed through Escape. savephotopath leaves its last
 * statement text in the shared static query field.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.ViewModel;
using System.Windows.Data;
using System.ComponentModel;

namespace MITANIA.FrontEnd.Model
{
    public class DataEntrySettingModel
    {
        public static string query = "";

        /// <summary>
        /// Doubles each single quote so the value stays inside its SQL string literal, e.g. it's
        /// becomes it''s. null is returned as null and is joined into the query as empty text.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        public static string GetFieldDetails(string cardid, string photoid, string fieldid)
        {
            try
            {
                // Returns the Path of the first matching row. Any exception, including the one
                // raised when no row matches, is caught and gives an empty string.
                return ConnectionHelper.ExecuteDataTable("select * from DataEntry_Settings where cardID='" + Escape(cardid) + "' and PhotoID='" + Escape(photoid) + "' and FieldID='" + Escape(fieldid) + "'").Rows[0]["Path"].ToString();
            }
            catch
            {
                return "";
            }
        }

        public static ICollectionView GetFieldIds
        {
            // Runs the query again on every read, using the card id from
            // DataEntryViewModel.getcardid converted to a number. It returns only Text properties
            // of fields whose type is TEXT.
            get { return CollectionViewSource.GetDefaultView(ConnectionHelper.ExecuteDataTable("select dp.DesignId, dp.PropertyValue, ftd.ActualPropertyName from Design_Property dp inner join Design_Master dm on dp.DesignId = dm.DesignId inner join FieldType_Details ftd on dp.TypeDetId = ftd.TypeDetId inner join FieldType_Master ftm on ftm.TypeId = ftd.TypeId where CardId = " + Convert.ToInt64(DataEntryViewModel.getcardid).ToString() + " and ActualPropertyName in ('Text') and ftm.TypeName = 'TEXT'")); }
            set { }
        }


        public void savephotopath(string cardid, string Fielid, string path, string photoid)
        {
            DataTable dt = ConnectionHelper.ExecuteDataTable("select * from DataEntry_Settings where cardID='" + Escape(cardid) + "' and Photoid='" + Escape(photoid) + "'");
            // A row that already exists for the same card and photo is updated in place, matched
            // by the ID read from its third column. Only the first match changes; with no match a
            // new row is inserted.
            if (dt.Rows.Count > 0)
            {
                int idd = Convert.ToInt32(dt.Rows[0][2]);
                query = "update DataEntry_Settings set FieldID='" + Escape(Fielid) + "',PhotoID='" + Escape(photoid) + "',Path='" + Escape(path) + "'  where ID='" + idd.ToString() + "'";
                ConnectionHelper.ExecuteNonQuery(query);
            }
            else
            {
                query = "insert into DataEntry_Settings (CardID,FieldID,path,PhotoID)  values ('" + Escape(cardid) + "','" + Escape(Fielid) + "','" + Escape(path) + "','" + Escape(photoid) + "')";
                ConnectionHelper.ExecuteNonQuery(query);
            }
        }

        public static void deletefields(string id)
        {
            ConnectionHelper.ExecuteNonQuery("delete from DataEntry_Settings where ID='" + Escape(id) + "'");
        }
    }
}
