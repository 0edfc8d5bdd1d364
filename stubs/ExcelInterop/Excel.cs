// Stand-in for Microsoft.Office.Interop.Excel (Excel's COM automation, not served by any registry).
// Only the members ObviRel's ExportToExcel and the record import call. Workbooks are ClosedXML workbooks;
// .xls files are read through ExcelDataReader. Objects handed out as dynamic (cells, fonts) also answer the
// lower-case member names late-bound callers use (.value, .font.bold, .select()), as Excel's automation does.
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Reflection;
using ClosedXML.Excel;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Answers late-bound member names without regard to case.</summary>
    public abstract class LateBound : DynamicObject
    {
        private MemberInfo Find(string name, MemberTypes kind)
        {
            return GetType().GetMember(name, kind, BindingFlags.Public | BindingFlags.Instance | BindingFlags.IgnoreCase).FirstOrDefault();
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            PropertyInfo p = (PropertyInfo)Find(binder.Name, MemberTypes.Property);
            result = p == null ? null : p.GetValue(this, null);
            return p != null;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            PropertyInfo p = (PropertyInfo)Find(binder.Name, MemberTypes.Property);
            if (p != null) p.SetValue(this, value, null);
            return p != null;
        }

        public override bool TryInvokeMember(InvokeMemberBinder binder, object[] args, out object result)
        {
            MethodInfo m = (MethodInfo)Find(binder.Name, MemberTypes.Method);
            result = m == null ? null : m.Invoke(this, args);
            return m != null;
        }
    }

    public class Application
    {
        internal readonly List<Workbook> Books = new List<Workbook>();
        private bool visible;

        public Application()
        {
            Workbooks = new Workbooks(this);
        }

        public Workbooks Workbooks { get; private set; }

        /// <summary>Showing Excel shows its workbooks: each one not yet in a file is saved as Book1.xlsx, ... in the temp folder.</summary>
        public bool Visible
        {
            get { return visible; }
            set
            {
                visible = value;
                // Excel itself writes no file when it is made visible, and hiding it again here
                // saves nothing.
                if (value)
                    foreach (Workbook wb in Books)
                        if (wb.FullName == null) wb.SaveAs(Path.Combine(Path.GetTempPath(), wb.Name + ".xlsx"));
            }
        }

        public bool UserControl { get; set; }

        public void Quit()
        {
            // Closes every workbook and discards unsaved changes without asking, whereas Excel's
            // Quit asks about unsaved books unless alerts are turned off.
            foreach (Workbook wb in Books.ToArray()) wb.Close();
        }
    }

    public class ApplicationClass : Application
    {
    }

    public class Workbooks
    {
        private readonly Application app;
        private int added;

        internal Workbooks(Application app)
        {
            this.app = app;
        }

        public Workbook Add(object Template = null)
        {
            // Template is ignored, so the book always starts with the single sheet Sheet1, where
            // Excel would build it from the template.
            XLWorkbook book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return Keep(new Workbook(app, book, "Book" + (++added), null));
        }

        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null, object Password = null,
            object WriteResPassword = null, object IgnoreReadOnlyRecommended = null, object Origin = null, object Delimiter = null,
            object Editable = null, object Notify = null, object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            // Every option after Filename is ignored, so read-only, password and delimiter
            // settings that Excel would apply have no effect here.
            string ext = Path.GetExtension(Filename).ToLowerInvariant();
            XLWorkbook book = ext == ".xlsx" || ext == ".xlsm" ? new XLWorkbook(Filename) : ReadWithExcelDataReader(Filename);
            return Keep(new Workbook(app, book, Path.GetFileName(Filename), Path.GetFullPath(Filename)));
        }

        private Workbook Keep(Workbook wb)
        {
            app.Books.Add(wb);
            return wb;
        }

        private static XLWorkbook ReadWithExcelDataReader(string Filename)
        {
            // Only plain cell values are copied, one sheet per reader result, so the formatting
            // and formulas Excel would open are lost.
            XLWorkbook book = new XLWorkbook();
            using (FileStream stream = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    IXLWorksheet ws = book.AddWorksheet(reader.Name);
                    int row = 0;
                    while (reader.Read())
                    {
                        row++;
                        for (int col = 0; col < reader.FieldCount; col++)
                        {
                            object value = reader.GetValue(col);
                            if (value != null) ws.Cell(row, col + 1).Value = XLCellValue.FromObject(value);
                        }
                    }
                } while (reader.NextResult());
            }
            return book;
        }
    }

    public class Workbook
    {
        private readonly Application app;
        internal readonly XLWorkbook Book;

        internal Workbook(Application app, XLWorkbook book, string name, string fullName)
        {
            this.app = app;
            Book = book;
            Name = name;
            FullName = fullName;
            Sheets = new Sheets(book);
        }

        public string Name { get; private set; }
        public string FullName { get; private set; }
        public Sheets Sheets { get; private set; }
        /// <summary>
        /// Always the first sheet, whereas Excel gives whichever sheet is active.
        /// </summary>
        public object ActiveSheet { get { return Sheets[1]; } }

        public void SaveAs(object Filename)
        {
            Book.SaveAs(Filename.ToString());
            FullName = Filename.ToString();
        }

        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            // SaveChanges and Filename are ignored, so closing never saves, while Excel saves when
            // SaveChanges is true.
            app.Books.Remove(this);
            Book.Dispose();
        }
    }

    public class Sheets : System.Collections.IEnumerable
    {
        private readonly XLWorkbook book;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        public int Count { get { return book.Worksheets.Count; } }

        public System.Collections.IEnumerator GetEnumerator()
        {
            foreach (IXLWorksheet sheet in book.Worksheets) yield return new Worksheet(sheet);
        }

        /// <summary>Sheets by position (from 1) or by name.</summary>
        public object this[object Index]
        {
            get
            {
                return new Worksheet(Index is string ? book.Worksheet((string)Index) : book.Worksheet(Convert.ToInt32(Index)));
            }
        }
    }

    public class Worksheet
    {
        internal readonly IXLWorksheet Sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
        }

        public string Name { get { return Sheet.Name; } set { Sheet.Name = value; } }
        public Range Cells { get { return new Range(Sheet.Range(1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber)); } }
        public Range Rows { get { return Cells.Rows; } }

        /// <summary>The block from the first to the last cell holding a value (A1 on an empty sheet).</summary>
        public Range UsedRange
        {
            get
            {
                IXLRange used = Sheet.RangeUsed();
                return new Range(used ?? Sheet.Range(1, 1, 1, 1));
            }
        }
    }

    public class Range : LateBound
    {
        private readonly IXLRange range;
        private readonly int kind; // 0 cells, 1 rows, 2 columns

        internal Range(IXLRange range, int kind = 0)
        {
            this.range = range;
            this.kind = kind;
        }

        /// <summary>Cells[row, column] (from 1, within this range); Rows[row] and Columns[column] give whole rows/columns.</summary>
        public dynamic this[object RowIndex, object ColumnIndex = null]
        {
            get
            {
                int i = Convert.ToInt32(RowIndex);
                if (kind == 1) return new Range(range.Row(i).AsRange());
                if (kind == 2) return new Range(range.Column(i).AsRange());
                // With no column given, Cells[n] here means row n, column 1 of the range, whereas
                // Excel counts n across the range's cells row by row.
                int j = ColumnIndex == null || ColumnIndex == Type.Missing ? 1 : Convert.ToInt32(ColumnIndex);
                return new Range(range.Cell(i, j).AsRange());
            }
        }

        public Range Cells { get { return new Range(range); } }
        public Range Rows { get { return new Range(range, 1); } }
        public Range Columns { get { return new Range(range, 2); } }

        public int Count
        {
            get { return kind == 1 ? range.RowCount() : kind == 2 ? range.ColumnCount() : range.RowCount() * range.ColumnCount(); }
        }

        public object Value
        {
            get
            {
                // Only the first cell is read, whereas Excel returns a two-dimensional array for a
                // range of several cells.
                XLCellValue v = range.FirstCell().Value;
                if (v.IsBlank) return null;
                if (v.IsNumber) return v.GetNumber();
                if (v.IsBoolean) return v.GetBoolean();
                if (v.IsDateTime) return v.GetDateTime();
                return v.ToString();
            }
            set { range.Value = XLCellValue.FromObject(value); }
        }

        /// <summary>The value as shown in the cell.</summary>
        public dynamic Text { get { return range.FirstCell().GetFormattedString(); } }

        public Font Font { get { return new Font(range.Style.Font); } }

        public object Select()
        {
            range.Select();
            return true;
        }
    }

    public class Font : LateBound
    {
        private readonly IXLFont font;

        internal Font(IXLFont font)
        {
            this.font = font;
        }

        public object Bold { get { return font.Bold; } set { font.Bold = Convert.ToBoolean(value); } }
    }
}
