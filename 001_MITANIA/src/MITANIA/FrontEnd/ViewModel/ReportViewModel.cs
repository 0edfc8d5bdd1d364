using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Windows.Controls;
using MITANIA.FrontEnd.DataAccess;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// Serves the custom report (Report) and the data-entry advanced search (SearchCriteria): both
    /// screens pick up to three conditions and two sorts, kept as searchcriteria items.
    /// </summary>
    public partial class ReportViewModel : ViewModelBase
    {
        /// <summary>
        /// The Report or SearchCriteria view; kept as object so the class loads where WPF is
        /// absent (the static members below serve DEntry and the tests).
        /// </summary>
        object objView;

        /// <summary>
        /// The operator captions of the criteria rows, as the quick search names them.
        /// </summary>
        public List<string> Operators
        {
            get { return new List<string> { "Equal to", "Starts With", "End With", "Contains", "Greater than or equal to", "Less than or equal to" }; }
        }

        /// <summary>
        /// The value compared against, with the LIKE wildcards its operator caption asks for.
        /// </summary>
        public static string FormatString(string search, string value)
        {
            if (search == "Starts With")
                return value + "%";
            else if (search == "End With")
                return "%" + value;
            else if (search == "Contains")
                return "%" + value + "%";
            return value;
        }

        /// <summary>
        /// The SQL operator of a caption; an operator already turned to SQL (the quick search
        /// keeps " LIKE ", "&gt;=" or "&lt;=") stays as it is.
        /// </summary>
        public static string GetOperatorText(string text)
        {
            text = (text ?? "").Trim();
            if (text == "Greater than or equal to" || text == ">=")
                return ">=";
            else if (text == "Less than or equal to" || text == "<=")
                return "<=";
            return "LIKE";
        }

        /// <summary>
        /// The filter of a Card_ table for the conditions and sorts: "( cond OR cond ) Order By ...",
        /// or " Order By ..." alone, as DEntry.LoadCardRecords reads it.
        /// </summary>
        public static string GetCriteriaText(List<searchcriteria> lst)
        {
            string strWhere = "";
            string strSort = "";
            foreach (searchcriteria sc in lst)
            {
                if (sc.DbFld == "Primary Sort" || sc.DbFld == "Second Sort")
                    strSort += (strSort == "" ? " Order By " : ", ") + "Field_" + sc.DesignId + " " + sc.Operator;
                else
                    strWhere += (strWhere == "" ? " ( " : " " + sc.Operator + " ") + sc.DbFld + " " + GetOperatorText(sc.OperatorString) + " '" + FormatString(sc.Search, sc.ConditionString).Replace("'", "''") + "'";
            }
            return (strWhere == "" ? "" : strWhere + " )") + strSort;
        }

        /// <summary>
        /// The rows in use (a field chosen; row 2 and 3 only when the row above is joined by OR or
        /// AND) and the chosen sorts, as searchcriteria items.
        /// </summary>
        private static List<searchcriteria> GetCriteria(bool byCriteria, ComboBox[] fields, ComboBox[] operators, TextBox[] values, RadioButton[] ors, RadioButton[] ands,
            bool byPrimary, ComboBox primary, RadioButton primaryDesc, bool bySecond, ComboBox second, RadioButton secondDesc)
        {
            List<searchcriteria> lst = new List<searchcriteria>();
            for (int i = 0; byCriteria && i < 3 && fields[i].SelectedIndex > 0; i++)
            {
                lst.Add(new searchcriteria()
                {
                    ConditionString = values[i].Text,
                    DbFld = "Field_" + fields[i].SelectedValue.ToString(),
                    DesignId = fields[i].SelectedValue.ToString(),
                    Operator = i == 0 ? "" : ((bool)ors[i - 1].IsChecked ? "OR" : "AND"),
                    OperatorString = GetOperatorText(operators[i].Text),
                    Search = operators[i].Text
                });
                if (i == 2 || !((bool)ors[i].IsChecked || (bool)ands[i].IsChecked))
                    break;
            }
            if (byPrimary && primary.SelectedIndex > 0)
                lst.Add(new searchcriteria() { DbFld = "Primary Sort", DesignId = primary.SelectedValue.ToString(), Operator = (bool)primaryDesc.IsChecked ? "DESC" : "ASC" });
            if (bySecond && second.SelectedIndex > 0)
                lst.Add(new searchcriteria() { DbFld = "Second Sort", DesignId = second.SelectedValue.ToString(), Operator = (bool)secondDesc.IsChecked ? "DESC" : "ASC" });
            return lst;
        }

        /// <summary>
        /// The user activity report: the Activities rows of a user ("" for all), a card ("" or
        /// "All" for all) and a day range (dd/MM/yyyy as Cards.WriteCardLog writes DateValue; ""
        /// for open).
        /// </summary>
        public static DataTable GetActivities(string username, string cardname, string fromdate, string todate)
        {
            SQLiteCommand cmd = ConnectionHelper.NewSqlLiteCommand("select UserName, CardName, Action, DateAndTime from Activities where (@user = '' or UserName = @user) and (@card = '' or @card = 'All' or CardName = @card)"
                + " and (@from = '' or substr(DateValue,7,4) || substr(DateValue,4,2) || substr(DateValue,1,2) >= @from) and (@to = '' or substr(DateValue,7,4) || substr(DateValue,4,2) || substr(DateValue,1,2) <= @to)");
            cmd.Parameters.AddWithValue("@user", username ?? "");
            cmd.Parameters.AddWithValue("@card", cardname ?? "");
            cmd.Parameters.AddWithValue("@from", DayKey(fromdate));
            cmd.Parameters.AddWithValue("@to", DayKey(todate));
            return ConnectionHelper.ExecuteDataSet(cmd).Tables[0];
        }

        /// <summary>
        /// The user activity report from the menu: the user, card and days picked in
        /// UserReptCriteria, then their rows in the report window.
        /// </summary>
        public static void ShowUserReport()
        {
            MITANIA.Card.FrontEnd.UserReptCriteria criteria = new MITANIA.Card.FrontEnd.UserReptCriteria();
            criteria.ShowDialog();
            if (criteria.username == "")
                return;
            DalnoTia.View.Base.Report report = new DalnoTia.View.Base.Report();
            report.activitiesTable = GetActivities(criteria.username, criteria.cardname, criteria.fromdate, criteria.todate);
            report.ShowDialog();
        }

        /// <summary>
        /// dd/MM/yyyy (any separator) as yyyyMMdd, so days compare in order.
        /// </summary>
        private static string DayKey(string date)
        {
            return string.IsNullOrEmpty(date) ? "" : date.Substring(6, 4) + date.Substring(3, 2) + date.Substring(0, 2);
        }
    }
}
