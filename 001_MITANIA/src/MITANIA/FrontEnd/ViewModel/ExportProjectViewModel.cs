/*
 * Backs the project export form and performs the export itself. The constructor loads project
 * templates from ExportProjectModel, and choosing a project stores its id in the model and reloads
 * that project's card templates. ExportData asks for a folder and calls the static ExportProject,
 * which creates a new SQLite file named after the project, attaches it to the main connection as
 * CTemplate, and copies the project's row, its cards and their related rows into it card by card.
 * SelectAll and UncheckItem keep a select-all check box and a ListView selection in step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using MITANIA.FrontEnd.Model;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using Microsoft.Win32;
using MITANIA.Card.FrontEnd;
using System.Windows;
using System.Windows.Controls;
namespace MITANIA.FrontEnd.ViewModel
{
    public class ExportProjectViewModel : ViewModelBase
    {

        /// <summary>
        /// onCloseForm removes the passed element from this Grid; it starts as a new empty Grid.
        /// </summary>
        public Grid grdMain = new Grid();
        private ExportProjectModel exportProjectModel = new ExportProjectModel();
        public ExportProjectViewModel()
        {
            ProjectTemplates = exportProjectModel.GetProjectTemplates;

        }


        private ICollectionView _projectTemplates = null;
        /// <summary> 
        /// Retrieve and set list of template for project 
        /// </summary> 
        public ICollectionView ProjectTemplates
        {
            get { return _projectTemplates; }
            set { _projectTemplates = value; OnPropertyChanged("ProjectTemplates"); }
        }

        private DataRowView _selectedProject = null;
        /// <summary> 
        /// Retrieve and set the selected project 
        /// </summary> 
        public DataRowView SelectedProject
        {
            get { return _selectedProject; }
            set
            {
                _selectedProject = value;
                // Column 0 of the row is taken as the project id, and it is set before
                // GetCardTemplates is read, so this order matters. A null value throws here.
                exportProjectModel.ProjectId = value[0].ToString();
                CardTemplates = exportProjectModel.GetCardTemplates;
                OnPropertyChanged("SelectedProject");
            }
        }

        private ICollectionView _cardTemplates = null;
        /// <summary> 
        /// Retrieve and set list of card templates for the selected project 
        /// </summary> 
        public ICollectionView CardTemplates
        {
            get { return _cardTemplates; }
            set { _cardTemplates = value; OnPropertyChanged("CardTemplates"); }
        }

        /// <summary>
        /// Each read of a command property builds a new RelayCommand.
        /// </summary>
        public ICommand CloseForm
        {
            get
            {
                return new RelayCommand(param => onCloseForm(param));
            }
        }

        /// <summary> 
        /// To export the selected project to a template file 
        /// </summary> 
        public ICommand ExportData
        {
            get
            {
                return new RelayCommand(param => onExportData(param));
            }
        }

        public ICommand SelectAll
        {
            get
            {
                return new RelayCommand(param => onSelectAll(param));
            }
        }

        public ICommand UncheckItem
        {
            get
            {
                return new RelayCommand(param => onUncheckItem());
            }
        }

        private bool _selectAllChecked;
        public bool SelectAllChecked
        {
            get
            {
                return _selectAllChecked;
            }
            set
            {
                _selectAllChecked = value;
                OnPropertyChanged("SelectAllChecked");
            }
        }

        /// <summary>
        /// Calls GoBackward with false, then removes the element passed as param from grdMain;
        /// param must be a UIElement.
        /// </summary>
        private void onCloseForm(object param)
        {
            GlobalServices.ModalService.GoBackward(false);
            if (grdMain != null)
                grdMain.Children.Remove((UIElement)param);
        }

        private void onExportData(object param)
        {
            // The file goes into the folder picked here, for example "C:\Out\Staff.lorvoto".
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            if (fbd.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                ExportProject(SelectedProject["ProjectId"].ToString(), SelectedProject["ProjectName"].ToString(), true, fbd.SelectedPath);
        }

        /// <summary>
        /// param must be the ListView; the current SelectAllChecked value decides between selecting
        /// and clearing every item.
        /// </summary>
        private void onSelectAll(object param)
        {
            ListView view = (ListView)param;
            if (SelectAllChecked)
                view.SelectAll();
            else
                view.UnselectAll();
        }

        /// <summary>
        /// Clears the select-all flag only; the ListView selection is left as it is.
        /// </summary>
        private void onUncheckItem()
        {
            SelectAllChecked = false;
        }

        /// <summary>
        /// Builds the export file in a fixed order: create and open the new file, attach it, copy
        /// PROJECT_MASTER, read the project's cards, then copy each card's rows. Any exception ends
        /// the export and is swallowed, leaving whatever was already copied in the file.
        /// </summary>
        public static void ExportProject(string Projectid, string projectname, bool includeData, string SavePath)
        {
            try
            {
                // For example, SavePath "C:\Out" and project "Staff" give "C:\Out\Staff.lorvoto".
                // CreateFile replaces an existing file of that name with an empty one.
                string templateFile = SavePath + "\\" + projectname + ".lorvoto";
                SQLiteConnection.CreateFile(templateFile);
                SQLiteConnection con = new SQLiteConnection("Data Source=" + templateFile + ";Version=3;New=False;Compress=True;Password=TEMPLATE_DB_PASSWORD;");
                con.Open();
                SQLiteCommand creatCmd = con.CreateCommand();

                creatCmd.CommandText = "create table tbl1(one varchar(10), two smallint);" +
                                                "insert into tbl1 values('hello!',10);" +
                                                "insert into tbl1 values('goodbye', 20);";

                creatCmd.ExecuteNonQuery();
                con.Close();

                // The ATTACH runs on this connection, so every later CTemplate statement must use
                // the same SqlCmd and connection.
                SQLiteConnection conn = DataAccess.ConnectionHelper.sqlCon();
                SQLiteCommand SqlCmd = new SQLiteCommand(conn);
                SqlCmd.CommandText = "ATTACH DATABASE @TemplateFile AS CTemplate KEY 'TEMPLATE_DB_PASSWORD';";
                SqlCmd.Parameters.AddWithValue("@TemplateFile", templateFile);
                SqlCmd.ExecuteNonQuery();


                // Both parameters stay in the collection until Clear. PROJECT_MASTER takes the
                // project's own row.
                SqlCmd.Parameters.AddWithValue("@ProjectId", Projectid);
                // CREATE TABLE AS copies columns and rows without keys or constraints.
                SqlCmd.CommandText = "create table CTemplate.PROJECT_MASTER as select * from project_master where ProjectId = @ProjectId";
                SqlCmd.ExecuteNonQuery();
                SqlCmd.CommandText = "SELECT * FROM CARD_MASTER WHERE ProjectId = @ProjectId";
                DataSet cards = new DataSet();
                // The card rows are read into memory before the loop, so the loop can reuse SqlCmd
                // for its own statements.
                new SQLiteDataAdapter(SqlCmd).Fill(cards);
                // The loop's statements embed the card id in the text and bind no parameters.
                SqlCmd.Parameters.Clear();

                foreach (DataRow card in cards.Tables[0].Rows)
                {
                    string cardId = card["cardid"].ToString();

                    // WHERE 0 matches no rows, so the first card creates an empty table with the
                    // source columns and later cards skip creation; each card then appends its own
                    // rows. For example, cards 3 and 7 leave both cards' rows in
                    // CTemplate.Card_Master.
                    SqlCmd.CommandText = "create table if not exists CTemplate.Card_Master as select * from card_master where 0; insert into CTemplate.Card_Master select * from card_master where cardid = " + cardId;
                    SqlCmd.ExecuteNonQuery();

                    SqlCmd.CommandText = "create table if not exists CTemplate.Card_Graphic as select * from Card_Graphic where 0; insert into CTemplate.Card_Graphic select * from Card_Graphic where cardid = " + cardId;
                    SqlCmd.ExecuteNonQuery();
                    SqlCmd.CommandText = "create table if not exists CTemplate.Card_Laminate as select * from Card_Laminate where 0; insert into CTemplate.Card_Laminate select * from Card_Laminate where cardid = " + cardId;
                    SqlCmd.ExecuteNonQuery();
                    SqlCmd.CommandText = "create table if not exists CTemplate.Card_Print as select * from Card_Print where 0; insert into CTemplate.Card_Print select * from Card_Print where cardid = " + cardId;
                    SqlCmd.ExecuteNonQuery();
                    SqlCmd.CommandText = "create table if not exists CTemplate.Design_Master as select * from Design_Master where 0; insert into CTemplate.Design_Master select * from Design_Master where cardid = " + cardId;
                    SqlCmd.ExecuteNonQuery();
                    // Design_Property has no card id, so its rows are picked through the design
                    // ids that Design_Master lists for the card.
                    SqlCmd.CommandText = "create table if not exists CTemplate.Design_Property as select * from Design_Property where 0; insert into CTemplate.Design_Property select * from Design_Property where designid in (select designid from Design_Master where cardid = " + cardId + ")";
                    SqlCmd.ExecuteNonQuery();

                    // When includeData is true, the card's own data table and images are copied
                    // too. For example, card id 7 copies Card_7. A card with no records yet has no
                    // TableName and no table.
                    if (includeData && card["TableName"].ToString() != "")
                    {
                        // Unlike the shared tables, this one has no IF NOT EXISTS and is created
                        // once per card.
                        SqlCmd.CommandText = "create table CTemplate.Card_" + cardId + " as select * from Card_" + cardId;
                        SqlCmd.ExecuteNonQuery();
                        SqlCmd.CommandText = "create table if not exists CTemplate.ImageSave as select * from ImageSave where 0; insert into CTemplate.ImageSave select * from ImageSave where cardid = " + cardId;
                        SqlCmd.ExecuteNonQuery();
                    }
                }
                conn.Close();
            }
            catch
            {
                // Closing lets go of the attached file, so that the next export can attach one.
                DataAccess.ConnectionHelper.sqlCon().Close();
            }

        }

        /// <summary>
        /// Returns at once when MainWindowModel.isToV equals "1"; any other value shows a message
        /// box and shuts the application down.
        /// </summary>
        internal static void IsLoginNormalUser()
        {
            if (Model.MainWindowModel.isToV.Equals("1"))
            {
                return;
            }
            else
            {
                System.Windows.MessageBox.Show("1");
                System.Windows.Application.Current.Shutdown();
            }

        }
    }
}
