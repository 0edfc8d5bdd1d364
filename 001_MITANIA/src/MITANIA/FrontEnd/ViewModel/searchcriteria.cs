/*
 * Plain data holder for one search condition: six string properties, each backed by a private
 * field that starts as an empty string, so an unset property never reads as null. No property
 * checks or transforms what it is given.
 */
using System.Windows;
using MITANIA.FrontEnd.Model;


namespace MITANIA.FrontEnd.ViewModel
{
    public class searchcriteria
    {
        public string ConditionString
        {
            get { return _ConditionString; }
            set { _ConditionString = value; }
        }

        public string DbFld
        {
            get { return _DbFld; }
            set { _DbFld = value; }
        }

        public string DesignId
        {
            get { return _DesignId; }
            set { _DesignId = value; }
        }
        public string Operator
        {
            get { return _Operator; }
            set { _Operator = value; }
        }

        public string OperatorString
        {
            get { return _OperatorString; }
            set { _OperatorString = value; }
        }

        public string Search
        {
            get { return _Search; }
            set { _Search = value; }
        }
        /// <summary>
        /// Assigning null through a setter stores null; only the starting value is empty.
        /// </summary>
        private string _ConditionString = "";
        private string _DbFld = "";
        private string _DesignId = "";
        private string _Operator = "";
        private string _OperatorString = "";
        private string _Search = "";
    }
}
