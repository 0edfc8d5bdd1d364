/*
 * Plain data holders with settable properties and no behaviour. ActionUndo and ActionRedo have the
 * same shape, and the designer state keeps them in the static actionUndoList and actionRedoList.
 * ControlList and AllObjects describe placed controls, and TemplateSummary pairs an item with its
 * details.
 */
using System;
using System.Windows;

namespace MITANIA.FrontEnd.ViewModel
{
    /// <summary>
    /// One recorded change: the card side, control and property it touched, the value as text and
    /// the element itself. ActionUndoId is nullable, so an entry may carry no id.
    /// </summary>
    public class ActionUndo
        {
            public int? ActionUndoId { get; set; }
            public string CardSide { get; set; }
            public string CardControl { get; set; }
            public string ControlProperty { get; set; }
            public string PropertyValue { get; set; }
            public FrameworkElement FElement { get; set; }
            public bool ElementBool { get; set; }
        }
        public class ActionRedo
        {
            public int? ActionUndoId { get; set; }
            public string CardSide { get; set; }
            public string CardControl { get; set; }
            public string ControlProperty { get; set; }
            public string PropertyValue { get; set; }
            public FrameworkElement FElement { get; set; }
            public bool ElementBool { get; set; }
        }
        public class ControlList
        {
            public long DesignId { get; set; }
            public string Name { get; set; }
            public string FieldName { get; set; }
            public string Type { get; set; }
        }

        /// <summary>
        /// Position and size are kept as strings, so callers must parse them before doing any
        /// arithmetic.
        /// </summary>
        public class AllObjects
        {
            public string ID { get; set; }
            public string Type { get; set; }
            public string Left { get; set; }
            public string Top { get; set; }
            public string Width { get; set; }
            public string Height { get; set; }
            public string CardSide { get; set; }
            public string FieldName { get; set; }
        }

        public class TemplateSummary
        {
            public string Item { get; set; }
            public string Details { get; set; }
        }
}
