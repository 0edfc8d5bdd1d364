/*
 * Project entity plus static data access for projects, their cards and lookup lists. The static
 * CurrentUser and CurrentUId hold the signed-in user and feed queries here and in DefaultModule.
 * Saving inserts the Project_Master row and stores its new id in ProjectViewModel.projectID. It
 * then gives the project a 'Default' card, directly or by importing a template file, and points
 * Default_CardTemplate at that card through UpdateDefaultModuleInfo. Lookup properties return WPF
 * collection views headed by a placeholder row with id 0. Most methods show errors in a message
 * box instead of throwing.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Windows.Data;
using MITANIA.FrontEnd.DataAccess;
using MITANIA.FrontEnd.ViewModel;

namespace MITANIA.FrontEnd.Model
{
    public class Project : IDataErrorInfo
    {

        /// <summary>
        /// This function is used as to get project name by its ID
        /// </summary>
        /// <param name="ProjectId"></param>
        /// <returns></returns>
        public string GetProjectNameByID(long ProjectId)
        {
             try
            {
                // An unknown id leaves no row, so Rows[0] throws, the message is shown and an
                // empty string is returned.
                System.Data.DataTable dtMisCard = ConnectionHelper.ExecuteDataTable("select ProjectName from Project_Master where ProjectID='" + ProjectId + "'");
                dtMisCard.TableName = "Project";
                return dtMisCard.Rows[0][0].ToString();
            }
             catch (Exception ex)
             {
                 MessageBox.Show(ex.Message); 
             }
            return "";
        }  

        #region IDataErrorInfo Members

        string IDataErrorInfo.this[string propertyName]
        {
            get
            {
                string result = null;


                // Both names run the ProjectName check; any other property name throws.
                switch (propertyName)
                {
                    case "ProjectName":
                        result = this.ValidateName();
                        break;
                    case "ProjectType":
                        result = this.ValidateName();
                        break;

                    default:
                        throw new ApplicationException("Unknown Property being validated.");
                }
                return result;
            }
        }
        string IDataErrorInfo.Error
        {
            get
            {
                return null;
            }
        }
        #endregion

        private string ValidateName()
        {
            // Only new projects require a name. With IsNewProject true and ProjectName "" this
            // gives the message, while an existing project gives an empty string, which
            // IDataErrorInfo treats as no error.
            if (this.IsNewProject && string.IsNullOrEmpty(this.ProjectName))
                return "Project Name needs to be entered.";
            return string.Empty;
        }

        public long ProjectID { get; set; }
        public string ProjectName { get; set; }
        public string ProjectDesc { get; set; }
        public bool IsNewProject { get; set; }

        public static string CurrentUser { get; set; }

        public static int CurrentUId { get; set; }
       

        public static ICollectionView Encoding
        {
            get
            {
                DataTable dt = ConnectionHelper.ExecuteDataTable("SELECT * FROM Encoding");
                // There is no try block, so query errors reach the caller. "--Select--" with id 0
                // goes in at index 0, ahead of the real encodings.
                DataRow dr = dt.NewRow();
                dr["EncodingName"] = "--Select--";
                dr["ID"] = "0";
                dt.Rows.InsertAt(dr,0);
                return CollectionViewSource.GetDefaultView(dt);

            }
        }

        


        /// <summary>
        /// This function is used to get all projects
        /// </summary>
        public static ICollectionView GetProjectTemplates
        {
            get
            {
                System.Data.DataTable dt = new System.Data.DataTable();

                try
                {
                    dt = ConnectionHelper.ExecuteDataTable("select * from Project_Master");
                    dt.TableName = "Project";
                    // The renames give upper-case columns the names the placeholder row below
                    // writes to. On failure the view wraps whatever dt holds at that point, so it
                    // is never null.
                    if (dt.Columns.Contains("PROJECTID"))
                        dt.Columns["PROJECTID"].ColumnName = "ProjectId";
                    if (dt.Columns.Contains("PROJECTNAME"))
                        dt.Columns["PROJECTNAME"].ColumnName = "ProjectName";
                    DataRow dr = dt.NewRow();
                    dr["ProjectName"] = "--Select--";
                    dr["ProjectId"] = "0";
                    dt.Rows.InsertAt(dr, 0);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

                return CollectionViewSource.GetDefaultView(dt);
            }
            // Assignments are accepted and ignored.
            set { }
        }


        public static ICollectionView GetProjectTemplatesRept
        {
            get
            {
                System.Data.DataTable dt = new System.Data.DataTable();

                try
                {
                    dt = ConnectionHelper.ExecuteDataTable("select * from Project_Master");
                    dt.TableName = "Project";
                    // Unlike GetProjectTemplates, the renames happen only under Oracle, and the
                    // placeholder reads "All".
                    if (ConnectionHelper.ActiveConnection == "Oracle")
                    {
                        if (dt.Columns.Contains("PROJECTID"))
                            dt.Columns["PROJECTID"].ColumnName = "ProjectId";
                        if (dt.Columns.Contains("PROJECTNAME"))
                            dt.Columns["PROJECTNAME"].ColumnName = "ProjectName";
                    }
                    DataRow dr = dt.NewRow();
                    dr["ProjectName"] = "All";
                    dr["ProjectId"] = "0";
                    dt.Rows.InsertAt(dr, 0);
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }

                return CollectionViewSource.GetDefaultView(dt);
            }
            set { }
        }

        /// <summary>
        /// This function is used for saving project to Project_Master Table
        /// </summary>
        /// <param name="projectName"> - project Name</param>
        /// <returns>Boolean</returns>
        public bool SaveProject(string projectName)
        {
            try
            {
                // An empty name skips all work and still returns true. A null name passes this
                // test, fails at Replace, and the catch returns false.
                if (projectName != "")
                {
                    if (ConnectionHelper.ExecuteDataTable("select 1 from Project_Master where ProjectName = '" + projectName.Replace("'", "''") + "'").Rows.Count > 0)
                    {
                        MessageBox.Show("Project Name Already Exists");
                        return false;
                    }
                     if (ConnectionHelper.ActiveConnection == "Oracle")
                     {
                         ConnectionHelper.ExecuteNonQuery("insert into Project_Master (ProjectName) values('" + projectName.Replace("'", "''") + "')");
                         // Oracle reads the new id back as the highest ProjectId. Other
                         // connections append ConnectionHelper.GetLastInsertRowID to the insert,
                         // so one call returns the id in the first cell.
                         ProjectViewModel.projectID = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("SELECT MAX(ProjectId) FROM  Project_Master").Rows[0][0].ToString());

                     }
                     else
                     {
                         ProjectViewModel.projectID = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("insert into  Project_Master (ProjectName) values('" + projectName.Replace("'", "''") + "');" + ConnectionHelper.GetLastInsertRowID).Rows[0][0]);
                     }
                    // The card is 338 by 213, Landscape, stamped with the current time and user,
                    // or empty when CurrentUser is null. It is inserted before Cards.GetCardID()
                    // is called for the white card_graphic row and the default template.
                    ConnectionHelper.ExecuteDataTable("insert into card_master(projectid,cardname,cardwidth,cardheight,orientation,createdon,createdby)values(" + ProjectViewModel.projectID.ToString() + ",'Default',338,213,'Landscape','" + DateTime.Now.ToString() + "','" + (Project.CurrentUser ?? string.Empty).Replace("'", "''") + "')");
                    ConnectionHelper.ExecuteNonQuery("insert into  card_graphic (CardId,FrontBgColor,BackBgColor,FrontBgPic,BackBgPic) values(" + Cards.GetCardID().ToString() + ",'#ffffff','#ffffff','" + string.Empty + "','" + string.Empty + "')");
                    this.UpdateDefaultModuleInfo((int)ProjectViewModel.projectID, Cards.GetCardID());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }
        /// <summary>
        /// This function is used when default project is created  when we if not have any project in registered user;s
        /// </summary>
        /// <returns></returns>
        public bool SaveDefaultProjectClientServer(string projectName)
        {

            try
            {
                if (projectName != "")
                {
                    // Oracle and Access read the id back with MAX; other connections use the
                    // batched insert.
                    if (ConnectionHelper.ActiveConnection == "Oracle" || ConnectionHelper.ActiveConnection == "Access")
                    {
                        ConnectionHelper.ExecuteNonQuery("insert into  Project_Master (ProjectName) values('" + projectName.Replace("'", "''") + "')");
                        ProjectViewModel.projectID = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("SELECT MAX(ProjectID) FROM Project_Master").Rows[0][0].ToString());
                    }
                    else
                    {
                        ProjectViewModel.projectID = Convert.ToInt64(ConnectionHelper.ExecuteDataTable("insert into  Project_Master (ProjectName) values('" + projectName.Replace("'", "''") + "');" + ConnectionHelper.GetLastInsertRowID).Rows[0][0]);
                    }
                     
                    // Cards come from importing Default.lorvoto from the program folder as
                    // "Default". If the import fails this returns false, and the Project_Master
                    // row already inserted stays.
                    if (!new ImportTemplateModel().ImportTemplate(AppDomain.CurrentDomain.BaseDirectory + "/Default.lorvoto", "Default", ProjectViewModel.projectID.ToString()))
                        return false;
                    this.UpdateDefaultModuleInfo((int)ProjectViewModel.projectID, Cards.GetCardID());
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
            return true;
        }
      
        /// <summary>
        /// This function is used for updating the Default project information for particular registered user
        /// </summary>
        /// <param name="projectid"></param>
        /// <param name="cardid"></param>
        public void UpdateDefaultModuleInfo(int projectid, int cardid)
        {
            // Kept as one global row: inserted when the table is empty, otherwise overwritten by a
            // WHERE-less UPDATE, so (3, 17) leaves ProjectId 3 and CardId 17. There is no catch
            // here, so callers handle errors.
            if (ConnectionHelper.ExecuteDataTable("SELECT * FROM Default_CardTemplate").Rows.Count == 0)
                ConnectionHelper.ExecuteNonQuery("Insert into Default_CardTemplate(CardId, ProjectId)" +
                                                 "VALUES(" + cardid + "," + projectid + ")");
            else
                ConnectionHelper.ExecuteNonQuery("UPDATE Default_CardTemplate SET CardId = " + cardid + ", ProjectId=" + projectid);
        }

        /// <summary>
        /// Returns the highest ProjectID in Project_Master
        /// </summary>
        /// <returns>ProjectID</returns>
        private static long GetProjectID()
        {
            int ProjectId = 0;
            try
            {
                // With Project_Master empty, MAX yields NULL and Convert.ToInt32 throws, so after
                // the message 0 is returned.
                System.Data.DataTable dt_projecdId = ConnectionHelper.ExecuteDataTable("select Max(ProjectID) as ProjectID from Project_Master");
                dt_projecdId.TableName = "Project";
                if (dt_projecdId.Rows.Count > 0)
                    ProjectId =  Convert.ToInt32(dt_projecdId.Rows[0]["ProjectID"]);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }           
            return ProjectId;
        }

        /// <summary>
        /// This fuction is used to gETDllInfo
        /// </summary>
        /// <param name="dllNme"></param>
        /// <returns></returns>
        public static string SelectDllInfo(string dllNme)
        {
            try
            {
                return ConnectionHelper.ExecuteDataTable("SELECT version FROM DllInfo where DllName='" + dllNme.Replace("'", "''") + "'").Rows[0][0].ToString();
            }
            catch (Exception)
            {

            }
            return "0.0.0.0";
        }

        public static System.Data.DataTable getprivileges()
        {
            // Errors propagate to the caller.
            return ConnectionHelper.ExecuteDataTable("select * from User_roll where Uid='" + Project.CurrentUId.ToString() + "'");
        }
        internal static void BarcodeSettings()
        {

        }

        /// <summary>
        /// Runs on the shared connection, which stays open: the template export calls this while its
        /// file is ATTACHed there.
        /// </summary>
        public static System.Data.DataSet SelectCropImages(int cardid)
        {
            return ConnectionHelper.ExecuteDataSet("SELECT * FROM ImageSave WHERE CardId=" + cardid.ToString());
        }
    }
}
