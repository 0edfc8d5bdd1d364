/*
 * Implements the card designer's edit actions: replaying redo steps, and deleting, cutting and
 * copying controls. All of them work on static shared state such as currentAdornedElement, myCard,
 * ObjCollection and the actionUndoList and actionRedoList histories. Delete and cut take an
 * element off the card, keep it in ObjCollection, and push an ActionUndo entry whose ElementBool
 * flag marks a whole-element step and whose PropertyValue names the action. onRedo takes the redo
 * group with the lowest id, applies each step to the front or back canvas, and pushes an undo
 * entry holding what that step displaced. The dependency checks read currentAdornedElement, so the
 * delete loop points it at each selected element before testing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.ComponentModel;
using System.Data;
using System.Windows.Controls;
using System.Windows.Data;

namespace MITANIA.FrontEnd.ViewModel
{
    public partial class DragDropViewModel : ViewModelBase
    {
    //========================== For Control Redo ======================================//
        public void onRedo()
        {
            // An exception is shown, and the steps replayed before it stay applied. The group
            // leaves the redo list and ControlLoading is reset to false either way.
            try
            {
                // ControlLoading is raised before any canvas or property change in the replay and
                // is cleared only in the finally block.
                ControlLoading = true;               
                // sval holds what each step displaced: the action name for whole-element steps, or
                // the property's old value as text for property steps. It becomes the
                // PropertyValue of the undo entry pushed at the end of each pass.
                string sval = "";
                // Only the entries sharing the smallest ActionUndoId are replayed, in list order.
                // Example: redo ids 4, 4, 7 replay both id-4 steps and leave the id-7 step for the
                // next redo. The Min inside the filter is evaluated per entry, but the redo list
                // does not change until the finally block, so every entry is compared with the
                // same value.
                foreach(ActionRedo actRedo in actionRedoList.Where(x => x.ActionUndoId == actionRedoList.Min(y => y.ActionUndoId)))
                {
                    // CardSide picks the canvas: "Front" works on canFront and "Back" on canBack.
                    // Any other side string changes nothing on the card but still pushes an undo
                    // entry below.
                    if (actRedo.CardSide == "Front")
                    {
                        // The target is found by its Name matching CardControl. Only property
                        // steps use it; whole-element steps work on the stored FElement instead.
                        FrameworkElement objUndo = CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().ToList().
                                        FirstOrDefault(x => x.Name.ToString() == actRedo.CardControl.ToString());

                        // ElementBool true marks a whole-element step whose PropertyValue is the
                        // action name. False marks a property change on a control already on the
                        // canvas.
                        if (actRedo.ElementBool)
                        {
                            switch (actRedo.PropertyValue)
                            {
                                case "Add":
                                    sval = "Add";
                                    // The element is renamed to "dc_" plus GetMaxID over the front
                                    // canvas before it is put back. The undo entry pushed below
                                    // still carries the CardControl name from the redo entry, not
                                    // this new name.
                                    actRedo.FElement.Name = "dc_" + GetMaxID(CardDesignViewModel.canFront);
                                    CardDesignViewModel.canFront.Children.Add(actRedo.FElement);
                                    break;
                                case "Del":
                                    sval = "Del";
                                    // A hidden control also has a row in the non-printable
                                    // ListView. The row whose Tag is this element is removed
                                    // before the element leaves the canvas.
                                    if (actRedo.FElement.Visibility.Equals(Visibility.Hidden))
                                    {
                                        ListViewItem lstRemove = ((ListView)ActiveControl.CurrentNonPritableEntry).Items.SourceCollection.Cast<ListViewItem>().
                                               Where(x => x.Tag == actRedo.FElement).FirstOrDefault();
                                        ((ListView)ActiveControl.CurrentNonPritableEntry).Items.Remove(lstRemove);
                                    }
                                    CardDesignViewModel.canFront.Children.Remove(actRedo.FElement);
                                    break;
                                case "Paste":         // Paste Control
                                    sval = "Paste";
                                    // Named the same way as an added element before it goes back
                                    // on the front canvas.
                                    actRedo.FElement.Name = "dc_" + GetMaxID(CardDesignViewModel.canFront);
                                    CardDesignViewModel.canFront.Children.Add(actRedo.FElement);
                                    break;
                                case "Cut":         // Delete Control
                                    sval = "Cut";
                                    // Cut only takes the element off the canvas; unlike Del, no
                                    // non-printable list row is touched.
                                    CardDesignViewModel.canFront.Children.Remove(actRedo.FElement);
                                    break;
                            }
                        }
                        else if (objUndo != null) 
                        {
                            // The control is made the active one before its property is written.
                            ActiveControl.CurrentControl = objUndo;

                            // The control's properties are read from the view attached through
                            // CtrPCollection, and the item whose ActualPropertyName equals
                            // ControlProperty is changed. If no item matches, no value changes.
                            ControlViewModel cmUndo = System.Windows.Data.CollectionViewSource.GetDefaultView(objUndo.GetValue(CtrPCollection)).SourceCollection
                                            .Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.ToString() == actRedo.ControlProperty.ToString());
                            if (cmUndo != null)
                            {
                                // isPropChanged is false while the value is written and is set
                                // back to true afterwards. The finally block sets it true again if
                                // a setter throws.
                                isPropChanged = false;
                                // These are exact type checks, so a subclass of these item types
                                // matches no branch. Each branch first stores the current value as
                                // text in sval, then writes the redo value.
                                if (cmUndo.GetType() == typeof(ViewModel.TextItem))
                                {
                                    sval = ((TextItem)cmUndo).TextValue.ToString();
                                    ((TextItem)cmUndo).TextValue = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.ComboItem))
                                {
                                    sval = ((ComboItem)cmUndo).ComboValue.ToString();
                                    ((ComboItem)cmUndo).ComboValue = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.FontItem))
                                {
                                    sval = ((FontItem)cmUndo).FontValue.ToString();
                                    ((FontItem)cmUndo).FontValue = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.ListItem))
                                {
                                    sval = ((ListItem)cmUndo).TextValue.ToString();
                                    ((ListItem)cmUndo).TextValue = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.FileItem))
                                {
                                    sval = ((FileItem)cmUndo).SelectedPath.ToString();
                                    ((FileItem)cmUndo).SelectedPath = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.ColorItem))
                                {
                                    // The old Color is stored as its string form, and the redo
                                    // string is parsed back into a Color by ColorConverter. Both
                                    // directions therefore use the text form that ColorConverter
                                    // reads.
                                    sval = ((ColorItem)cmUndo).ItemColor.ToString();
                                    ((ColorItem)cmUndo).ItemColor = (Color)(ColorConverter.ConvertFromString(actRedo.PropertyValue.ToString()));
                                }
                                isPropChanged = true;
                            }
                        }
                    }
                    else if (actRedo.CardSide == "Back")
                    {
                        // Same steps as the front branch, applied to canBack.
                        FrameworkElement objUndo = CardDesignViewModel.canBack.Children.Cast<FrameworkElement>().ToList().
                                        FirstOrDefault(x => x.Name.ToString() == actRedo.CardControl.ToString());

                        if (actRedo.ElementBool)
                        {
                            switch (actRedo.PropertyValue)
                            {
                                case "Add":
                                    sval = "Add";
                                    // Named from GetMaxID over canBack, so back-side numbering is
                                    // computed apart from the front.
                                    actRedo.FElement.Name = "dc_" + GetMaxID(CardDesignViewModel.canBack);
                                    CardDesignViewModel.canBack.Children.Add(actRedo.FElement);
                                    break;
                                case "Del":
                                    sval = "Del";
                                    if (actRedo.FElement.Visibility.Equals(Visibility.Hidden))
                                    {
                                        ListViewItem lstRemove = ((ListView)ActiveControl.CurrentNonPritableEntry).Items.SourceCollection.Cast<ListViewItem>().
                                               Where(x => x.Tag == actRedo.FElement).FirstOrDefault();
                                        ((ListView)ActiveControl.CurrentNonPritableEntry).Items.Remove(lstRemove);
                                    }
                                    CardDesignViewModel.canBack.Children.Remove(actRedo.FElement);
                                    break;
                                case "Paste":         // Paste Control
                                    sval = "Paste";
                                    actRedo.FElement.Name = "dc_" + GetMaxID(CardDesignViewModel.canBack);
                                    CardDesignViewModel.canBack.Children.Add(actRedo.FElement);
                                    break;
                                case "Cut":         // Delete Control
                                    sval = "Cut";
                                    CardDesignViewModel.canBack.Children.Remove(actRedo.FElement);
                                    break;
                            }
                        }
                        else if (objUndo != null)
                        {
                            ActiveControl.CurrentControl = objUndo;

                            // As on the front, the item is matched on ActualPropertyName against
                            // ControlProperty.
                            ControlViewModel cmUndo = System.Windows.Data.CollectionViewSource.GetDefaultView(objUndo.GetValue(CtrPCollection)).SourceCollection
                                            .Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.ToString() == actRedo.ControlProperty.ToString());
                            if (cmUndo != null)
                            {
                                isPropChanged = false;                                
                                if (cmUndo.GetType() == typeof(ViewModel.TextItem))
                                {
                                    sval = ((TextItem)cmUndo).TextValue.ToString();
                                    ((TextItem)cmUndo).TextValue = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.ComboItem))
                                {
                                    sval = ((ComboItem)cmUndo).ComboValue.ToString();
                                    ((ComboItem)cmUndo).ComboValue = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.FontItem))
                                {
                                    sval = ((FontItem)cmUndo).FontValue.ToString();
                                    ((FontItem)cmUndo).FontValue = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.ListItem))
                                {
                                    sval = ((ListItem)cmUndo).TextValue.ToString();
                                    ((ListItem)cmUndo).TextValue = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.FileItem))
                                {
                                    sval = ((FileItem)cmUndo).SelectedPath.ToString();
                                    ((FileItem)cmUndo).SelectedPath = actRedo.PropertyValue.ToString();
                                }
                                else if (cmUndo.GetType() == typeof(ViewModel.ColorItem))
                                {
                                    sval = ((ColorItem)cmUndo).ItemColor.ToString(); 
                                    ((ColorItem)cmUndo).ItemColor = (Color)(ColorConverter.ConvertFromString(actRedo.PropertyValue.ToString()));
                                }
                                isPropChanged = true;
                            }
                        }
                    }
                    // The undo entry copies the redo entry's id, name, side, property, flag and
                    // element. Its PropertyValue is sval, so the entry holds what this redo step
                    // overwrote.
                    actionUndoList.Add(new ActionUndo
                    {
                        ActionUndoId = actRedo.ActionUndoId,
                        CardControl = actRedo.CardControl,
                        CardSide = actRedo.CardSide,
                        ControlProperty = actRedo.ControlProperty,
                        ElementBool = actRedo.ElementBool,
                        FElement = actRedo.FElement,
                        PropertyValue = sval
                    });
                }

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // The replayed group, the lowest id on the redo list, leaves the redo list whether
                // or not a step above threw. The id is read once, before any entry is removed.
                int? redoId = actionRedoList.Min(y => y.ActionUndoId);
                actionRedoList.RemoveAll(x => x.ActionUndoId == redoId);
                isPropChanged = true;
                ControlLoading = false;
            }
        }

        /// <summary>
        /// Returns one more than the highest id on the redo list. Max over nullable ids is null for
        /// an empty list, and null + 1 stays null, so the ?? gives 1. Example: ids 2 and 5 give 6;
        /// no entries give 1.
        /// </summary>
        public static int NewRedoId()
        {
            return (actionRedoList.Max(d => d.ActionUndoId) + 1) ?? 1;
        }

    //=========================== For Deleting the Control ==============================//
        public ICommand ControlDelete
        {
            // Each read builds a new RelayCommand around onControlDelete; the command parameter is
            // ignored.
            get { return new RelayCommand(param => this.onControlDelete()); }
        }

        public void onControlDelete()
        {
            try
            {
                // Nothing is deleted unless an element is adorned, even when selectedElementArray
                // has entries.
                if (currentAdornedElement == null) return;

                foreach (FrameworkElement tmpElement in selectedElementArray)
                {
                    // The check methods below read the static currentAdornedElement, so it must
                    // point at the element under test before they run.
                    DragDropViewModel.currentAdornedElement = tmpElement;

                    string strControlType = DragDropViewModel.currentAdornedElement.GetValue(DragDropViewModel.ControlType).ToString();
                    // Lines, ellipses, rectangles, barcodes, stripes and smart cards are not
                    // tested as barcode or stripe data sources. Every other type is tested.
                    if (strControlType != "LINE" && strControlType != "ELLIPSE" && strControlType != "RECTANGLE" && 
                        strControlType != "BARCODE" && strControlType != "MAGNETIC STRIPE" && strControlType != "SMART CARD")
                    {
                        if (CheckBarcodeDependancy())
                        {
                            MessageBox.Show("Barcode binding field cannot be deleted");
                            // break ends the whole loop. Elements already removed stay removed,
                            // and this element and the later selected ones are kept.
                            break;
                        }

                        if (CheckMagneticStripeDependancy())
                        {
                            MessageBox.Show("Magnetic stripe binding field cannot delete");
                            break;
                        }
                    }

                    if (CheckConditionApply())
                    {
                        // The prompt defaults to No. Answering No stops the loop the same way a
                        // failed dependency check does, and Yes deletes the field anyway.
                        if (MessageBox.Show("Current Field is used in Condition Display. " + Environment.NewLine +
                                "Are you sure you want to Delete ?",
                                "LORVOTO", MessageBoxButton.YesNo, MessageBoxImage.Question,
                                MessageBoxResult.No) == MessageBoxResult.No)
                        {
                            break;
                        }
                    }

                    // A control with no ControlPlace value is recorded with an empty side.
                    string strCurSide = DragDropViewModel.currentAdornedElement.GetValue(DragDropViewModel.ControlPlace) == null ? 
                                        "" : DragDropViewModel.currentAdornedElement.GetValue(DragDropViewModel.ControlPlace).ToString();

                    // For a hidden control, the selected row of the non-printable ListView is
                    // removed. A failed removal is ignored, for example when no row is selected
                    // and SelectedIndex is -1.
                    if (DragDropViewModel.currentAdornedElement.Visibility == Visibility.Hidden)        // For Hidden Controls
                    {
                        try
                        {
                            ((ListView)ActiveControl.CurrentNonPritableEntry).Items.RemoveAt(((ListView)ActiveControl.CurrentNonPritableEntry).SelectedIndex );
                        }
                        catch
                        { }
                    }

                    // The element leaves the card but the object itself is kept in ObjCollection
                    // and in the undo entry below.
                    DragDropViewModel.myCard.Children.Remove(DragDropViewModel.currentAdornedElement);
                    DragDropViewModel.ObjCollection.Add(DragDropViewModel.currentAdornedElement);

                    // ElementBool true with PropertyValue "Del" is the form that the Del case in
                    // onRedo reads.
                    DragDropViewModel.actionUndoList.Add(new ActionUndo
                    {
                        FElement = DragDropViewModel.currentAdornedElement,
                        ActionUndoId = ControlViewModel.NewActId(),
                        CardControl = DragDropViewModel.currentAdornedElement.Name,
                        CardSide = strCurSide,
                        ElementBool = true,
                        PropertyValue = "Del"
                    });

                    // Deleting a magnetic stripe clears PlaceStripe.
                    if (strControlType == "MAGNETIC STRIPE") DragDropViewModel.PlaceStripe = false;
                    // The property grid is emptied because the control it showed has left the
                    // card.
                    CardDesignViewModel.cardPropertyGrid.lvPropertyACC.ItemsSource = null;

                    // Focus leaves the deleted control and moves to CardDesign.tbc.
                    Keyboard.ClearFocus();
                    Keyboard.Focus(MITANIA.Card.FrontEnd.CardDesign.tbc);
                }
            }
            catch (Exception ex) { }
        }

        /// <summary>
        /// Returns true when any text-like control on either side has a property whose
        /// ActualPropertyName contains "ConditionField" and whose ComboValue equals the current
        /// element's name. Example: if a TEXT control's condition field names "dc_3", deleting dc_3
        /// returns true. The current element is scanned too when its type is in the list.
        /// </summary>
        private bool CheckConditionApply()
        {
            foreach(FrameworkElement TmpFE in CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Where(x => x.GetValue(DragDropViewModel.ControlType).ToString() == "TEXT" ||
                            x.GetValue(DragDropViewModel.ControlType).ToString() == "STATIC TEXT" || x.GetValue(DragDropViewModel.ControlType).ToString() == "PHOTO" ||
                            x.GetValue(DragDropViewModel.ControlType).ToString() == "AUTO NUMBER" || x.GetValue(DragDropViewModel.ControlType).ToString() == "DATE" ||
                            x.GetValue(DragDropViewModel.ControlType).ToString() == "SIGNATURE" || x.GetValue(DragDropViewModel.ControlType).ToString() == "LOGO" ||
                x.GetValue(DragDropViewModel.ControlType).ToString() == "LIST").Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>().Where(x => x.GetValue(DragDropViewModel.ControlType).ToString() == "TEXT" ||
                            x.GetValue(DragDropViewModel.ControlType).ToString() == "STATIC TEXT" || x.GetValue(DragDropViewModel.ControlType).ToString() == "PHOTO" ||
                            x.GetValue(DragDropViewModel.ControlType).ToString() == "AUTO NUMBER" || x.GetValue(DragDropViewModel.ControlType).ToString() == "DATE" ||
                            x.GetValue(DragDropViewModel.ControlType).ToString() == "SIGNATURE" || x.GetValue(DragDropViewModel.ControlType).ToString() == "LOGO" ||
                x.GetValue(DragDropViewModel.ControlType).ToString() == "LIST")))
            {
                ControlViewModel TmpCVM = ((System.ComponentModel.ICollectionView)TmpFE.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection.Cast<ControlViewModel>()
                                    .FirstOrDefault(m => m.ActualPropertyName.Contains("ConditionField"));
                // The item is read as a CListItem, and only the first ConditionField item on each
                // control is compared.
                if (TmpCVM != null && DragDropViewModel.currentAdornedElement.Name == ((CListItem)TmpCVM).ComboValue)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when the current element's text equals one of the fields bound to any
        /// magnetic stripe on either side.
        /// </summary>
        private bool CheckMagneticStripeDependancy()
        {
            string strPropVal = "";
            System.ComponentModel.ICollectionView Barview = null;
            ControlViewModel TmpCVM = null;

            foreach (FrameworkElement stripe in CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Where(x => x.GetValue(DragDropViewModel.ControlType).ToString() == "MAGNETIC STRIPE")
                .Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>().Where(x => x.GetValue(DragDropViewModel.ControlType).ToString() == "MAGNETIC STRIPE")))
            {
                // Reset for each stripe so that one stripe's fields do not carry over to the next.
                strPropVal = "";

                Barview = (ICollectionView)stripe.GetValue(DragDropViewModel.CtrPCollection);
                TmpCVM = Barview.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.PropertyName.Contains("MS Field1- Track1"));
                // Tracks 1 and 2 are read as DataFieldItem and track 3 as TextItem. They are
                // joined with "\r", and the text so far is trimmed before each join.
                if (TmpCVM != null) strPropVal = ((DataFieldItem)TmpCVM).TextValue;

                TmpCVM = Barview.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.PropertyName.Contains("MS Field2- Track2"));
                if (TmpCVM != null) strPropVal = strPropVal.Trim() + "\r" + ((DataFieldItem)TmpCVM).TextValue;

                TmpCVM = Barview.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.PropertyName.Contains("MS Field3- Track3"));
                if (TmpCVM != null) strPropVal = strPropVal.Trim() + "\r" + ((TextItem)TmpCVM).TextValue;

                System.ComponentModel.ICollectionView DataTextView = (ICollectionView)DragDropViewModel.currentAdornedElement.GetValue(DragDropViewModel.CtrPCollection);
                // The current element's Text item is the first property whose ActualPropertyName
                // contains "Text".
                ControlViewModel CVM_DataText = DragDropViewModel.currentAdornedElement.GetValue(DragDropViewModel.ControlType).ToString() == "STATIC TEXT" ?
                                       DataTextView.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Contains("Text")) :
                                       DataTextView.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.ActualPropertyName.Contains("Text"));

                // Angle brackets and line feeds are stripped. Example: tracks "<Name>", "<ID>" and
                // "" join to "<Name>\r<ID>\r", which becomes "Name\rID\r"; the Trim below drops
                // the trailing "\r", and the split gives Name and ID.
                string strDataText = strPropVal.Replace("<", "").Replace(">", "").Replace("\n", "");
                // With all three tracks empty the joined value is just "\r", because the empty
                // first track is trimmed away before each "\r" is appended. This test skips that
                // case.
                if (strDataText != string.Empty && strDataText != "\r")
                {
                    // The current element's Text item may be a ListItem or a TextItem. A missing
                    // item or any other type has no text to match.
                    string strCurText = CVM_DataText == null ? null :
                                        CVM_DataText.GetType() == typeof(ViewModel.ListItem) ? ((ViewModel.ListItem)CVM_DataText).TextValue :
                                        CVM_DataText is ViewModel.TextItem ? ((ViewModel.TextItem)CVM_DataText).TextValue : null;
                    // The match is exact and case-sensitive against whole field names: "Name"
                    // matches, but "Nam" does not.
                    if (strCurText != null && strDataText.Trim().Split('\r').Contains(strCurText))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Runs the same test as the stripe check, against each barcode's "DATA FIELD" property on
        /// either side. Here properties are matched by PropertyName rather than ActualPropertyName.
        /// </summary>
        private bool CheckBarcodeDependancy()
        {
            string strPropVal = "";
            System.ComponentModel.ICollectionView Barview = null;
            ControlViewModel TmpCVM = null;

            foreach (FrameworkElement barcode in CardDesignViewModel.canFront.Children.Cast<FrameworkElement>().Where(x => x.GetValue(DragDropViewModel.ControlType).ToString() == "BARCODE")
                .Union(CardDesignViewModel.canBack.Children.Cast<FrameworkElement>().Where(x => x.GetValue(DragDropViewModel.ControlType).ToString() == "BARCODE")))
            {
                // Reset for each barcode, so a barcode without a data field tests an empty string
                // and is skipped.
                strPropVal = "";

                Barview = (ICollectionView)barcode.GetValue(DragDropViewModel.CtrPCollection);
                TmpCVM = Barview.SourceCollection.Cast<ControlViewModel>()
                                        .FirstOrDefault(m => m.PropertyName.Contains("DATA FIELD"));
                // The data field text can name several fields separated by "\r"; they are split
                // apart below.
                if (TmpCVM != null) strPropVal = ((DataFieldItem)TmpCVM).TextValue;

                System.ComponentModel.ICollectionView DataTextView = (ICollectionView)DragDropViewModel.currentAdornedElement.GetValue(DragDropViewModel.CtrPCollection);
                ControlViewModel CVM_DataText = DragDropViewModel.currentAdornedElement.GetValue(DragDropViewModel.ControlType).ToString() == "STATIC TEXT" ?
                                       DataTextView.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.PropertyName.Contains("Text")) :
                                       DataTextView.SourceCollection.Cast<ControlViewModel>().FirstOrDefault(m => m.PropertyName.Contains("Text"));

                string strDataText = strPropVal.Replace("<", "").Replace(">", "").Replace("\n", "");
                // Unlike the stripe check, there is no separate test for a lone "\r" here.
                if (strDataText != string.Empty)
                {
                    if (CVM_DataText != null)
                    {

                        // An exact ListItem is compared through ListItem.TextValue, and any other
                        // item type is read as a TextItem.
                        if (CVM_DataText.GetType() == typeof(ListItem))
                        {
                            if (strDataText.Trim().Split('\r').Contains(((ViewModel.ListItem)CVM_DataText).TextValue)) return true;
                        }
                        else
                        {
                            if (strDataText.Trim().Split('\r').Contains(((ViewModel.TextItem)CVM_DataText).TextValue)) return true;
                        }
                    }
                }
            }

            return false;
        }

    //=========================== For Cutting the Control ==============================//
        public ICommand ControlCut
        {
            // Each read returns a new RelayCommand calling onControlCut.
            get { return new RelayCommand(param => this.onControlCut()); }
        }

        public void onControlCut()
        {
            try
            {
                // Nothing is cut unless an element is adorned.
                if (currentAdornedElement == null) return;

                // CutCopyElement and CutCopyAction together record the pending cut or copy.
                CutCopyElement = currentAdornedElement;
                string strCurSide = CutCopyElement.GetValue(ControlPlace) == null ?
                                            "" : CutCopyElement.GetValue(ControlPlace).ToString();

                // Only the adorned element is cut, not the whole selection, and no dependency or
                // condition checks run first.
                DragDropViewModel.myCard.Children.Remove(CutCopyElement);
                DragDropViewModel.ObjCollection.Add(CutCopyElement);

                // Recorded in the same form as a delete, but with "Cut", which onRedo's Cut case
                // reads.
                DragDropViewModel.actionUndoList.Add(new ActionUndo
                {
                    FElement = CutCopyElement,
                    ActionUndoId = ControlViewModel.NewActId(),
                    CardControl = CutCopyElement.Name,
                    CardSide = strCurSide,
                    ElementBool = true,
                    PropertyValue = "Cut"
                });
                // CutCopyAction is set only after the removal and the undo entry succeed. An
                // exception before this point is swallowed and leaves the previous action in
                // place.
                CutCopyAction = "Cut";
            }
            catch (Exception ex) { }

        }

    //======================== For Copying the Control =============================//
        public ICommand ControlCopy
        {
            // Each read returns a new RelayCommand calling onControlCopy.
            get { return new RelayCommand(param => this.onControlCopy()); }
        }

        /// <summary>
        /// Copy only records the element and the action. The card and the undo list are left as
        /// they are.
        /// </summary>
        public void onControlCopy()
        {
            if (currentAdornedElement == null) return;

            CutCopyElement = currentAdornedElement;

            CutCopyAction = "Copy";
        }

    //=========================== For Pasting the Control ==============================//
        public ICommand ControlPaste
        {
            // Each read returns a new RelayCommand calling onControlPaste.
            get { return new RelayCommand(param => this.onControlPaste()); }
        }

        public void onShowGrid()
        {
        }
    }
}
