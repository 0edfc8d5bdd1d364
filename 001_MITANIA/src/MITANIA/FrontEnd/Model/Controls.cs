using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using MITANIA.FrontEnd.DataAccess;
using System.Windows.Ink;

namespace MITANIA.FrontEnd.Model
{
    public class ToolBoxControls
    {
        /// <summary>
        /// Used for UIControls
        /// </summary>
        public static List<ToolBoxControls> GetToolBoxControls
        {
            get
            {
                List<ToolBoxControls> lstToolboxControls = new List<ToolBoxControls>();
                // Only rows with a display order up to 12 (the shapes list takes those above) and a
                // non-empty thumbnail image are listed, sorted by display order ascending.
                using (DataTable dt = ConnectionHelper.ExecuteDataTable("select ThumpImg, Seperator,  TypeId, TypeName from FieldType_Master where DisplyOrder <=12 AND ThumpImg !='' Order by DisplyOrder ASC"))
                {
                    // A Seperator value of "0" hides the separator; any other value, including an
                    // empty cell, shows it.
                    foreach (DataRow dr in dt.Rows)
                        lstToolboxControls.Add(new ToolBoxControlValue() { ToolBoxControlText = dr["TypeName"].ToString(), ToolBoxThumbImage = dr["ThumpImg"].ToString(), Sperator = dr["Seperator"].ToString() == "0" ? Visibility.Hidden : Visibility.Visible });
                    return lstToolboxControls;
                }
            }
        }

        /// <summary>
        /// Shapes are rows whose display order is above 12 and that have a thumbnail; the controls
        /// list takes the rows up to 12.
        /// </summary>
        public static List<ToolBoxControls> GetToolBoxShapes
        {
            get
            {
                List<ToolBoxControls> lstToolboxControls = new List<ToolBoxControls>();
                using (DataTable dt = ConnectionHelper.ExecuteDataTable("select TypeId, TypeName, FieldImage, ThumpImg from FieldType_Master where DisplyOrder >12  AND ThumpImg !='' Order by DisplyOrder"))
                {
                    foreach (DataRow dr in dt.Rows)
                        lstToolboxControls.Add(new ToolBoxControlValue() { ToolBoxControlText = dr["TypeName"].ToString(), ToolBoxThumbImage = dr["ThumpImg"].ToString() });
                    return lstToolboxControls;
                }
            }
        }
    }

    /// <summary>
    /// Each entry is returned through the base type, so binding code reaches these properties on
    /// the derived instance.
    /// </summary>
    public class ToolBoxControlValue : ToolBoxControls
    {
        public String ToolBoxControlText { get; set; }
        public String ToolBoxControlImage { get; set; }
        public String ToolBoxThumbImage { get; set; }
        public Visibility Sperator { get; set; }
    }
}
