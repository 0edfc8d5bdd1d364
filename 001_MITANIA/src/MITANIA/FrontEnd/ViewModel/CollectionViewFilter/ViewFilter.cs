/*
 * Filters an ICollectionView with a DataTable expression. Setting FilterExpression builds a
 * one-row table with a column for each property of the view's current item plus a computed boolean
 * "_filter" column. The predicate then copies each item's property values into that row and reads
 * "_filter" back. An empty or null expression removes filtering.
 */
using System.ComponentModel;
using System.Data;

namespace MITANIA.FrontEnd.ViewModel.CollectionViewFilter
{
    public class ViewFilter
    {
        private ICollectionView _view;
        private string _filterExpression;
        private DataTable _dt;

        public ViewFilter(ICollectionView view) => _view = view;

        public string FilterExpression
        {
            get => _filterExpression;
            set
            {
                _filterExpression = value;
                UpdateFilter();
                _view.Filter = null;
                if (string.IsNullOrEmpty(_filterExpression)) return;
                _view.Filter = FilterPredicate;
            }
        }

        private bool FilterPredicate(object obj)
        {
            // When the view had no current item at update time, the table is built here from the
            // first item filtered.
            if (_dt == null) _dt = CreateTable(obj);
            var row = _dt.Rows[0];
            var properties = obj.GetType().GetProperties();
            // Each item's property names must exist as columns of the table built from the first
            // type, and every call overwrites the one shared row.
            foreach (var propertyInfo in properties) row[propertyInfo.Name] = propertyInfo.GetValue(obj, null);
            // The computed column evaluates the expression against the row; for example, "Age >
            // 30" with Age 42 gives true.
            return (bool)row["_filter"];
        }

        private DataTable CreateTable(object item)
        {
            var dt = new DataTable();
            foreach (var propertyInfo in item.GetType().GetProperties())
                dt.Columns.Add(propertyInfo.Name, propertyInfo.PropertyType);
            dt.Columns.Add("_filter", typeof(bool), _filterExpression);
            dt.Rows.Add(dt.NewRow());
            return dt;
        }

        private void UpdateFilter()
        {
            _dt = null;
            if (_view.CurrentItem == null || string.IsNullOrEmpty(_filterExpression)) return;
            var dt = new DataTable();
            var properties = _view.CurrentItem.GetType().GetProperties();
            foreach (var propertyInfo in properties)
                dt.Columns.Add(propertyInfo.Name, propertyInfo.PropertyType);
            dt.Columns.Add("_filter", typeof(bool), _filterExpression);
            if (dt.Rows.Count == 0)
                dt.Rows.Add(dt.NewRow());
            _dt = dt;
        }
    }
}
