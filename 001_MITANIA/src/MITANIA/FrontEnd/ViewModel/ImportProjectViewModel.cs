/*
 * Backs a project-import view: the browse command lets the user pick a template file, the import
 * command reads the new project name from a text box and hands both to ImportProjectTemplate, and
 * the close command steps the modal service back. ImportProjectTemplate attaches the chosen file
 * to the application's SQLite connection as schema CTemplate. It then copies the project row, each
 * card, its graphics, designs and design properties, and the card's record table into the live
 * tables, giving each copy a new id. The path property is the only state shared between browsing
 * and importing; import refuses to run while it is still empty.
 */
using MITANIA.Card.FrontEnd;
using System.Windows.Input;
using Microsoft.Win32;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.Animation;
using System.Collections.Generic;
using System.Data;
using MITANIA.FrontEnd.DataAccess;
using System.Windows.Forms;
using System;
namespace MITANIA.FrontEnd.ViewModel
{
    public class ImportProjectViewModel : ViewModelBase
    {
        /// <summary>
        /// Holds the ImportProjects instance passed to the second constructor; the parameterless
        /// constructor leaves it null.
        /// </summary>
        private MITANIA.Card.FrontEnd.ImportProjects objimprot;
        /// <summary>
        /// Container that onclose removes the closed element from.
        /// </summary>
        public Grid grdMain = new Grid();
        /// <summary>
        /// Backing field for path; it starts empty, and onimport reads empty as "no file chosen
        /// yet".
        /// </summary>
        public string _path = "";

        public ImportProjectViewModel()
        {
            
        }
         public ImportProjectViewModel(MITANIA.Card.FrontEnd.ImportProjects p)
        {
            objimprot=p;         

          
        }
        public string path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
                // Raising the change notification lets a bound text box show the file picked by
                // onbrowse.
                this.OnPropertyChanged("path");
            }
        }
        public ICommand Close
        {
            get
            {
                // A new RelayCommand is built on every read; the command parameter is passed
                // through to onclose as the element to remove.
                return new RelayCommand(param => this.onclose(param));
            }
        }
        private void onclose(object param)
        {

            // The modal service is stepped back first; the element is then removed from grdMain's
            // children.
            GlobalServices.ModalService.GoBackward(false);
            if (grdMain != null)
                this.grdMain.Children.Remove((UIElement)param);
        }
        public ICommand browse
        {
            get
            {
                return new RelayCommand(param => this.onbrowse());
            }
        }
        private void onbrowse()
        {  
           Microsoft.Win32.OpenFileDialog op = new Microsoft.Win32.OpenFileDialog();
            op.FileName = "Document";
            op.DefaultExt = ".lorvoto";
            // ShowDialog returns a nullable bool: true for OK, and false or null otherwise.
            Nullable<bool> result = op.ShowDialog();
            if(result==true)
            {
                 // Only a confirmed choice replaces path, so cancelling keeps any earlier
                 // selection.
                 path = op.FileName;
            }

        }

        /// <summary>
        /// Imports the template file at filePath as a new project named projectname. Returns false
        /// when the name already exists or the import fails, after showing why.
        /// </summary>
        public bool ImportProjectTemplate(string projectname, string filePath)
        {
            try
            {
                // Single quotes are doubled so a name such as O'Neil becomes O''Neil inside the
                // literal and still matches its stored row.
                if (ConnectionHelper.ExecuteDataSet("select * from Project_Master where ProjectName='" + projectname.Replace("'", "''") + "'").Tables[0].Rows.Count > 0)
                {
                    // Project already exists, Please choose a different name.
                    System.Windows.Forms.MessageBox.Show("Project already exists, Please choose a different name.", "Templatename already exists.");
                    return false;
                }

                System.Data.SQLite.SQLiteConnection conn = ConnectionHelper.sqlCon();
                System.Data.SQLite.SQLiteCommand cmd = new System.Data.SQLite.SQLiteCommand(conn);
                // ATTACH makes the template file's tables reachable as CTemplate.<table> on this
                // connection; every CTemplate query below relies on it.
                cmd.CommandText = "ATTACH DATABASE '" + filePath.Replace("'", "''") + "' AS CTemplate KEY 'TEMPLATE_DB_PASSWORD';";
                cmd.ExecuteNonQuery();

                System.Data.SQLite.SQLiteCommand sqlCommand = conn.CreateCommand();
                sqlCommand.CommandText = "insert into Project_Master (ProjectName) VaLUES('" + projectname.Replace("'", "''") + "'); " + ConnectionHelper.GetLastInsertRowID;

                System.Data.SQLite.SQLiteDataAdapter sqlDataAdap = new System.Data.SQLite.SQLiteDataAdapter(sqlCommand);

                string ProjectId = "";
                // On Oracle the insert and the id lookup are two calls, and the new id is taken as
                // the largest ProjectId. Otherwise the insert and
                // ConnectionHelper.GetLastInsertRowID go in one batch whose single result cell is
                // the new id.
                if(ConnectionHelper.ActiveConnection=="Oracle")
                {
                    ConnectionHelper.ExecuteNonQuery("insert into Project_Master (ProjectName) VaLUES('" + projectname.Replace("'", "''") + "') ");
                    ProjectId=ConnectionHelper.ExecuteDataTable("SELECT MAX(ProjectId) FROM Project_Master").Rows[0][0].ToString();
                }
                else
                    ProjectId=ConnectionHelper.ExecuteDataTable("insert into Project_Master (ProjectName) VaLUES('" + projectname.Replace("'", "''") + "'); " + ConnectionHelper.GetLastInsertRowID).Rows[0][0].ToString();

                // Each template card is copied under the new ProjectId; the ids read from the
                // template (dr["CardId"]) are used only to find the matching template rows.
                foreach (DataRow dr in ConnectionHelper.ExecuteDataSet("SELECT * FROM CTemplate.Card_Master").Tables[0].Rows)
                {
                    string CardId = "";
                    if(ConnectionHelper.ActiveConnection=="Oracle")
                    {
                        // Only the name and project id come from code; width, height and
                        // orientation are copied straight from the template row with the same
                        // CardId.
                        ConnectionHelper.ExecuteNonQuery("insert into Card_Master (CardName,ProjectId,CardWidth,CardHeight, Orientation) select '" + dr["CardName"].ToString().Replace("'", "''") + "','" + ProjectId + "', CardWidth, CardHeight, Orientation from CTemplate.Card_Master where CardId = " + dr["CardId"].ToString() + ";");
                        CardId = ConnectionHelper.ExecuteDataTable("SELECT Max(CardId) FROM Card_Master").Rows[0][0].ToString();
                    }
                    else
                        CardId = ConnectionHelper.ExecuteDataTable("insert into Card_Master (CardName,ProjectId,CardWidth,CardHeight, Orientation) select '" + dr["CardName"].ToString().Replace("'", "''") + "','" + ProjectId + "', CardWidth, CardHeight, Orientation from CTemplate.Card_Master where CardId = " + dr["CardId"].ToString() + "; " + ConnectionHelper.GetLastInsertRowID).Rows[0][0].ToString();

                    // The shared cmd is reused for each plain statement by swapping its
                    // CommandText; the graphic row is keyed to the new CardId.
                    cmd.CommandText = "insert into Card_Graphic (CardId,FrontBgColor,BackBgColor,FrontBgPic,BackBgPic) select " + CardId + ",FrontBgColor,BackBgColor,FrontBgPic,BackBgPic from CTemplate.Card_Graphic where CardId = " + dr["CardId"].ToString();
                    ConnectionHelper.ExecuteNonQuery(cmd);

                    DataTable dtDesignList = ConnectionHelper.ExecuteDataTable("select * from CTemplate.Design_Master where CardId = " + dr["CardId"].ToString());
                    string columnNames = "";
                    // The template's field column of each design and the new card's one.
                    Dictionary<string, string> fieldColumns = new Dictionary<string, string>();
                    foreach (DataRow drDesignList in dtDesignList.Rows)
                    {
                        string DesignId = "";
                        if (ConnectionHelper.ActiveConnection == "Oracle")
                        {
                            ConnectionHelper.ExecuteNonQuery("insert into Design_Master (CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values ('" + CardId + "','" + drDesignList["TypeId"].ToString().Replace("'", "''") + "','" + drDesignList["ControlUniqueName"].ToString().Replace("'", "''") + "','" + drDesignList["Place"].ToString().Replace("'", "''") + "','" + drDesignList["NonPrintEntry"].ToString().Replace("'", "''") + "','" + drDesignList["Zindex"].ToString().Replace("'", "''") + "')");
                            DesignId=ConnectionHelper.ExecuteDataTable("SELECT MAX(DesignId) FROM Design_Master").Rows[0][0].ToString();
                        }
                        else
                            DesignId = ConnectionHelper.ExecuteDataTable("insert into Design_Master (CardId, TypeId, ControlUniqueName, Place,NonPrintEntry,Zindex) values ('" + CardId + "','" + drDesignList["TypeId"].ToString().Replace("'", "''") + "','" + drDesignList["ControlUniqueName"].ToString().Replace("'", "''") + "','" + drDesignList["Place"].ToString().Replace("'", "''") + "','" + drDesignList["NonPrintEntry"].ToString().Replace("'", "''") + "','" + drDesignList["Zindex"].ToString().Replace("'", "''") + "'); " + ConnectionHelper.GetLastInsertRowID).Rows[0][0].ToString();

                        // Each design gets a TEXT column named after its new id, which becomes
                        // part of the new card table's definition.
                        columnNames += "Field_" + DesignId + " TEXT,";
                        // Maps the template's column to the new one; e.g. template design 7 copied
                        // as design 41 gives "Field_7" -> "Field_41", which the data copy below
                        // uses to move values.
                        fieldColumns["Field_" + drDesignList["DesignId"].ToString()] = "Field_" + DesignId;

                        // The design's properties are copied under the new DesignId, matched by
                        // the template design id.
                        cmd.CommandText = "insert into Design_Property (DesignId, TypeDetId, PropertyValue) select " + DesignId + ",TypeDetId, PropertyValue from CTemplate.Design_Property where DesignId = '" + drDesignList["DesignId"].ToString().Replace("'", "''") + "'";
                        ConnectionHelper.ExecuteNonQuery(cmd);
                    }
                    // The template card's record table name; it decides below whether any record
                    // data is copied.
                    string TableName = ConnectionHelper.ExecuteDataTable("select TableName from CTemplate.Card_Master where CardId = " + dr["CardId"].ToString()).Rows[0][0].ToString();
                    // Drops the trailing comma, so "Field_41 TEXT,Field_42 TEXT," becomes
                    // "Field_41 TEXT,Field_42 TEXT". A card with no designs (a new project's
                    // Default card) gives an empty string.
                    string columnsToCreate = columnNames.TrimEnd(',');
                    // The table is created and filled only when the template names a table and
                    // that table actually exists in the template's sqlite_master.
                    if (TableName != "" && ConnectionHelper.ExecuteDataTable("SELECT name FROM CTemplate.sqlite_master WHERE type='table' AND name='" + TableName.Replace("'", "''") + "'").Rows.Count > 0)
                    {
                        // The new record table is named Card_<new CardId> and holds the fixed
                        // bookkeeping columns followed by one column per copied design.
                        cmd.CommandText = "create table Card_" + CardId + " (RecId INTEGER PRIMARY KEY  AUTOINCREMENT  NOT NULL , AddedDate TEXT, AddedBy TEXT, ModifiedDate TEXT, ModifiedBy TEXT, Printed NUMERIC, " + columnsToCreate + ")";
                        ConnectionHelper.ExecuteNonQuery(cmd);

                        // Stores the new table's name on the card so it points at its own records
                        // rather than the template's.
                        cmd.CommandText = "update Card_Master set TableName = 'Card_" + CardId + "' where CardId = " + CardId;
                        ConnectionHelper.ExecuteNonQuery(cmd);

                        // Copies by name: the template table's Field_ columns (those of the fields
                        // that take input) go to the new designs' columns.
                        string oldColumns = "", newColumns = "";
                        // "where 1=0" returns no rows but still gives the column list; the table
                        // name is double-quoted with inner quotes doubled.
                        foreach (DataColumn column in ConnectionHelper.ExecuteDataTable("select * from CTemplate.\"" + TableName.Replace("\"", "\"\"") + "\" where 1=0").Columns)
                            if (fieldColumns.ContainsKey(column.ColumnName))
                            {
                                oldColumns += "," + column.ColumnName;
                                newColumns += "," + fieldColumns[column.ColumnName];
                            }
                        // RecId is copied along with the bookkeeping columns, so each record keeps
                        // the id it had in the template. Template columns with no mapped design
                        // are left behind.
                        cmd.CommandText = "insert into Card_" + CardId + " (RecId, AddedDate, AddedBy, ModifiedDate, ModifiedBy, Printed" + newColumns + ") select RecId, AddedDate, AddedBy, ModifiedDate, ModifiedBy, Printed" + oldColumns + " from CTemplate.\"" + TableName.Replace("\"", "\"\"") + "\"";
                        ConnectionHelper.ExecuteNonQuery(cmd);
                    }
                }

                // Closing the connection also lets go of the attached template file.
                conn.Close();
                System.Windows.Forms.MessageBox.Show("Project Imported Successfully");
            }
            catch (Exception ex)
            {
                // Closing lets go of the attached file, so that the next import can attach one.
                ConnectionHelper.sqlCon().Close();
                // Any failure in the steps above shows its message and reports false. Rows
                // inserted before the failure stay in place.
                System.Windows.Forms.MessageBox.Show(ex.Message, "Project not imported");
                return false;
            }
            // Reached only after every card has been copied and the success message shown.
            return true;
        }

        public ICommand import
        {
            get
            {
                return new RelayCommand(param => this.onimport(param));
            }
        }
        private void onimport(object param)
        {

            // The command parameter must be a List<object> whose second item is the TextBox
            // holding the new project name; any other shape throws here.
            string createProjectName = ((param as List<object>)[1] as System.Windows.Controls.TextBox).Text;
            // Only the file path is checked here; the name is checked for duplicates inside
            // ImportProjectTemplate, whose result is not used.
            if (path == "")
            {
                System.Windows.MessageBox.Show("Please select one project to import....");
            }
            else
                ImportProjectTemplate(createProjectName, path);
            
        }
    }
}
