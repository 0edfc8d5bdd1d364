/*
 * Supplies WPF collection views over all of Project_Master and over one project's cards. ProjectId
 * must hold a numeric id before GetCardTemplates is read. Errors are shown in a message box and
 * the property then returns null.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.FrontEnd.Model
{
   public class ExportProjectModel
    {
        public ICollectionView GetProjectTemplates
        {
            get
            {
                string query = "select * from Project_Master";
                try
                {
                    DataTable dt = ConnectionHelper.ExecuteDataTable(query);
                    // Each read runs the query again and wraps a new table.
                    return CollectionViewSource.GetDefaultView(dt);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return null;
            }
        }

        /// <summary>
        /// The project id; it filters Card_Master by ProjectId.
        /// </summary>
        public string ProjectId { get; set; }

        public ICollectionView GetCardTemplates
        {
            get
            {

                string query;
                try
                {
                    // Parsing first means "12" gives ...ProjectId = 12, while a null or "abc"
                    // throws before any SQL runs and yields null.
                    query = "select CardId, CardName from Card_Master Where ProjectId = " + long.Parse(this.ProjectId).ToString();
                    DataTable dt = ConnectionHelper.ExecuteDataTable(query);
                    return CollectionViewSource.GetDefaultView(dt);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                }
                return null;
            }
        }

    }
}
