/*
 * Reads and writes the per-user Default_Module row and the global Default_CardTemplate row through
 * ConnectionHelper. The per-user methods filter on the static Project.CurrentUser, so that must be
 * set before they run. CreateDefaultProject first makes sure a 'Default Project' exists, creating
 * it with Project.SaveProject if needed. It then points Default_CardTemplate at one of that
 * project's cards through Project.UpdateDefaultModuleInfo. Every public method catches and
 * discards all exceptions, returning null or 0 where a value is expected.
 */
using System;
using System.Linq;
using System.Data;
using MITANIA.FrontEnd.DataAccess;
using System.ComponentModel;

namespace MITANIA.FrontEnd.Model
{
    public class DefaultModule : IDataErrorInfo
    {
        #region IDataErrorInfo Members
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                // Every property name lands here, so validating any property through this indexer
                // raises ApplicationException.
                throw new ApplicationException("Unknown Property being validated on Product.");
               
            }

        }

        #endregion

        /// <summary>
        /// This function is used for update the information of default loaded module wheter it is project template,graphic template
        /// </summary>
        /// <param name="moduleName"></param>
        public static void UpdateDefaultModuleMaster(string moduleName)
        {
            try
            {
                // Single quotes are doubled, which keeps them inside the SQL string literal: it's
                // becomes it''s. A user with no row gets an insert, otherwise the row is updated.
                // The insert stamps LastOpened with the current culture's short date, while the
                // update always writes dd/MM/yyyy. On update a null moduleName is stored as empty;
                // on insert it makes Replace throw, and the exception is swallowed.
                if (ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT * FROM Default_Module WHERE UserName='" + Project.CurrentUser.Replace("'", "''") + "'")).Tables[0].Rows.Count == 0)
                    ConnectionHelper.ExecuteNonQuery("INSERT INTO Default_Module(UserName,ModuleName,LastOpened)VALUES('" + Project.CurrentUser.Replace("'", "''") + "','" +
                        moduleName.Replace("'", "''") + "','" + DateTime.Now.ToShortDateString() + "')");
                else
                    ConnectionHelper.ExecuteNonQuery("UPDATE Default_Module SET ModuleName = '" + (moduleName ?? string.Empty).Replace("'", "''") + "',LastOpened = '" + DateTime.Now.ToString("dd/MM/yyyy") +
                        "' WHERE Username='" + Project.CurrentUser.Replace("'", "''") + "'");
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// This function is used for select information of default loaded module for particular registered user
        /// </summary>
        /// <returns></returns>
        public static DataRow SelectDefaultModuleByUserName()
        {
            try
            {
                // Gives the user's first row, or null when there is no row or the query fails.
                DataSet dsSelectDefaultModuleByUserName = ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT * FROM Default_Module WHERE UserName='" + Project.CurrentUser.Replace("'", "''") + "'"));
                if (dsSelectDefaultModuleByUserName.Tables[0].Rows.Count == 0)
                    return null;
                return dsSelectDefaultModuleByUserName.Tables[0].Rows[0];
            }
            catch (Exception ex)
            {
            }
            return null;
        }
        /// <summary>
        /// This function is used for Retriving the CardID from corresponding Project ID
        /// </summary>
        /// <param name="projectid"></param>
        /// <returns></returns>
        public static int GetDefaultCardIdByProject(int projectid)
        {
            try
            {
                // MAX over a project with no cards yields NULL, which int.Parse cannot read, so
                // the catch leaves the result at 0, as it does for any query error.
                return int.Parse(ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("Select max(cardid) from card_master where projectid=" + projectid.ToString())).Tables[0].Rows[0][0].ToString());
            }
            catch (Exception ex)
            {
            }

            return 0;
        }
        /// <summary>
        /// This function is used for creating default project;s default card templete
        /// </summary>
        public static void CreateDefaultProject()
        {
            try
            {
                // SaveProject also gives the new project a 'Default' card and calls
                // UpdateDefaultModuleInfo itself.
                if (ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT * FROM Project_Master WHERE ProjectName='Default Project'")).Tables[0].Rows.Count == 0)
                    new Project().SaveProject("Default Project");
                // Finds a default template whose project still exists in Project_Master; only the
                // first joined row is used.
                DataSet dsDefaultTemplate = ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT * FROM Project_Master p INNER JOIN Default_CardTemplate d on D.ProjectID = p.ProjectId"));
                int projectid;
                DataSet dsdefaultProjectCard;
                if (dsDefaultTemplate.Tables[0].Rows.Count == 0)
                {
                    // With no such template, the default project's highest card id becomes the
                    // default card.
                    projectid = int.Parse(ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT * FROM Project_Master WHERE projectname='Default Project'")).Tables[0].Rows[0]["ProjectId"].ToString());
                    DataSet dsCardId = ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT max(cardid) FROM CARD_Master WHERE projectid=" + projectid.ToString()));
                    new Project().UpdateDefaultModuleInfo(projectid, int.Parse(dsCardId.Tables[0].Rows[0][0].ToString()));
                }
                else
                    projectid = int.Parse(dsDefaultTemplate.Tables[0].Rows[0]["ProjectID"].ToString());

                // The template must also name a card of this project. If it does not, the card
                // named 'Default' in the project is used. Row 0 is read unchecked, so a project
                // without that card throws here and the method ends in the catch.
                if (ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT * FROM Default_CardTemplate d INNER JOIN CARD_MASTER C ON d.Cardid = c.cardid AND C.ProjectId = " + projectid.ToString())).Tables[0].Rows.Count == 0)
                {
                    dsdefaultProjectCard = ConnectionHelper.ExecuteDataSet(ConnectionHelper.NewSqlLiteCommand("SELECT * FROM CARD_MASTER WHERE CardName='Default' AND ProjectId = " + projectid.ToString()));
                    new Project().UpdateDefaultModuleInfo(projectid, int.Parse(dsdefaultProjectCard.Tables[0].Rows[0]["CardId"].ToString()));
                }
            }
            catch (Exception ex)
            {
            }
        }

    }
}
