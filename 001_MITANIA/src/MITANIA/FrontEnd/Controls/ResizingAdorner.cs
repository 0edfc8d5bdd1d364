/*
 * Draws handles around a control placed on a Canvas so the user can resize it from eight edge or
 * corner thumbs or rotate it from a ninth, and it records the old geometry for undo. Each resize
 * gesture runs in three steps: a PreviewMouseDown handler snapshots the element's size and Canvas
 * position into the o* fields, then DragDelta handlers change Width, Height, Left or Top and set
 * Dragged, then the PreviewMouseUp handler writes the snapshot into
 * DragDropViewModel.actionUndoList under one new id and clears it. Rotation stores a start vector
 * and angle when the drag starts, then sets a RotateTransform angle from the swept angle and
 * copies it into the control's Rotation property item for some control types. Controls of type
 * MAGNETIC STRIPE cannot be resized or rotated, and LINE controls keep their height.
 */
namespace MITANIA.FrontEnd.Controls
{
	using MITANIA.FrontEnd.ViewModel;
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Documents;
	using System.Windows.Input;
	using System.Windows.Media;
	using System.Windows.Controls;
	using System.Linq;
	using System.Windows.Controls.Primitives;
	using System.Windows.Media.Animation;
	using System.Windows.Data;
	using System.Windows.Shell;
	using System.IO;

	/// <summary>
	/// Adorner whose visual children are the Thumbs; WPF lays out, renders and hit-tests them
	/// through VisualChildrenCount, GetVisualChild and ArrangeOverride.
	/// </summary>
	public class ResizingAdorner : Adorner
	{
		// Resizing adorner uses Thumbs for visual elements.  
		// The Thumbs have built-in mouse input handling.
		private Thumb topLeft, topRight, bottomLeft, bottomRight, midLeft, midRight, midTop, midBottom, rotateControl;
		/// <summary>
		/// Read once in the constructor from the ControlType attached property; the handlers
		/// compare it against "MAGNETIC STRIPE" and "LINE" to block resizing or height changes.
		/// </summary>
		private string ctrType;
		// To store and manage the adorner's visual children.
		VisualCollection visualChildren;
		/// <summary>
		/// Angle of the element's RotateTransform when a rotate drag starts; the swept angle is
		/// added to it, so successive rotations accumulate.
		/// </summary>
		private double initialAngle = 0;
		private RotateTransform rotateTransform = null;
		/// <summary>
		/// Vector from the rotation center to the mouse at drag start; each rotate DragDelta
		/// measures the angle from this vector to the current one.
		/// </summary>
		private Vector startVector;
		/// <summary>
		/// Rotation center in the parent's coordinates, computed at drag start.
		/// </summary>
		private Point centerPoint;
		/// <summary>
		/// Set by any resize DragDelta and reset on mouse-up; while false AddToActionUndo records
		/// nothing, so clicking a handle without moving it adds no undo entry.
		/// </summary>
		bool Dragged = false;
		/// <summary>
		/// Snapshot of the element's size and Canvas position taken at mouse-down, with NaN meaning
		/// no snapshot. The top and left handlers compute the new position from these so the
		/// opposite edge stays put.
		/// </summary>
		private double owidth = double.NaN, oheight = double.NaN, otop = double.NaN, oleft = double.NaN;
		/// <summary>
		/// Rotation captured by HandleDragStarted; HandleDrag maps drag offsets through it.
		/// </summary>
		private RotateTransform rotateTransformDrag;
		// Initialize the ResizingAdorner.
		public ResizingAdorner(UIElement adornedElement)
			: base(adornedElement)
		{
			// Children must be registered in this collection so the overrides at the end of the
			// class expose them to layout and rendering.
			visualChildren = new VisualCollection(this);

			// The type is captured once; changing the attached property later does not affect this
			// adorner.
			ctrType = adornedElement.GetValue(DragDropViewModel.ControlType).ToString();

			// The order of these calls is the order the thumbs enter visualChildren, and later
			// children draw above earlier ones, so the rotate handle is topmost.
			BuildAdornerCorner(ref topLeft, Cursors.SizeNWSE);
			BuildAdornerCorner(ref topRight, Cursors.SizeNESW);
			BuildAdornerCorner(ref bottomLeft, Cursors.SizeNESW);
			BuildAdornerCorner(ref bottomRight, Cursors.SizeNWSE);
			// Edge strips take their initial length from the adorned element's DesiredSize at this
			// moment; HandleDragSize later refits them as the element changes.
			BuildAdornerCornerHorz(ref midTop, Cursors.SizeNS);
			BuildAdornerCornerHorz(ref midBottom, Cursors.SizeNS);
			BuildAdornerCornerVert(ref midLeft, Cursors.SizeWE);
			BuildAdornerCornerVert(ref midRight, Cursors.SizeWE);
			BuildAdornerCorner(ref rotateControl, Cursors.Hand);

			// Add handlers for resizing.
			bottomLeft.DragDelta += new DragDeltaEventHandler(this.HandleBottomLeft);
			bottomRight.DragDelta += new DragDeltaEventHandler(this.HandleBottomRight);
			topLeft.DragDelta += new DragDeltaEventHandler(this.HandleTopLeft);
			topRight.DragDelta += new DragDeltaEventHandler(this.HandleTopRight);
			midTop.DragDelta += new DragDeltaEventHandler(this.HandleMiddleTop);
			midBottom.DragDelta += new DragDeltaEventHandler(this.HandleMiddleBottom);
			midLeft.DragDelta += new DragDeltaEventHandler(this.HandleMiddleLeft);
			midRight.DragDelta += new DragDeltaEventHandler(this.HandleMiddleRight);

            // PreviewMouseDown tunnels before the Thumb starts its drag, so each snapshot exists
            // before the first DragDelta of the gesture; PreviewMouseUp then turns the snapshot
            // into undo entries.
            midRight.PreviewMouseDown+= new MouseButtonEventHandler(midRight_PreviewMouseDown);
            midRight.PreviewMouseUp+=new MouseButtonEventHandler(midRight_PreviewMouseUp);

            midLeft.PreviewMouseDown+= new MouseButtonEventHandler(midLeft_PreviewMouseDown);
            midLeft.PreviewMouseUp+=new MouseButtonEventHandler(midLeft_PreviewMouseUp);

            midBottom.PreviewMouseDown+= new MouseButtonEventHandler(midBottom_PreviewMouseDown);
            midBottom.PreviewMouseUp+=new MouseButtonEventHandler(midBottom_PreviewMouseUp);

            midTop.PreviewMouseDown+= new MouseButtonEventHandler(midTop_PreviewMouseDown);
            midTop.PreviewMouseUp+=new MouseButtonEventHandler(midTop_PreviewMouseUp);

            bottomLeft.PreviewMouseDown+= new MouseButtonEventHandler(bottomLeft_PreviewMouseDown);
            bottomLeft.PreviewMouseUp+=new MouseButtonEventHandler(bottomLeft_PreviewMouseUp);

            bottomRight.PreviewMouseDown+= new MouseButtonEventHandler(bottomRight_PreviewMouseDown);
            bottomRight.PreviewMouseUp+=new MouseButtonEventHandler(bottomRight_PreviewMouseUp);

            topLeft.PreviewMouseDown+= new MouseButtonEventHandler(topLeft_PreviewMouseDown);
            topLeft.PreviewMouseUp+=new MouseButtonEventHandler(topLeft_PreviewMouseUp);
            
            topRight.PreviewMouseDown+= new MouseButtonEventHandler(topRight_PreviewMouseDown);
            topRight.PreviewMouseUp+=new MouseButtonEventHandler(topRight_PreviewMouseUp);

			// The rotate handle has no mouse-down or mouse-up handlers, so rotation produces no
			// undo entry here.
			rotateControl.DragDelta += new DragDeltaEventHandler(this.HandleRotateControl);
			rotateControl.DragStarted += new DragStartedEventHandler(this.HandleRotateControlDragStarted);
		}

		/// <summary>
		/// Top-right resizing changes Height, Width and Top but not Left, so only those three old
		/// values are recorded, all under one action id so they undo together.
		/// </summary>
		void topRight_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			int actId = NewActId();
			AddToActionUndo(actId, "Height", oheight.ToString());
			AddToActionUndo(actId, "Width", owidth.ToString());
			AddToActionUndo(actId, "Top", otop.ToString());
			ClearSides();

			// Dragged must be cleared only after the AddToActionUndo calls, which return early
			// while it is false.
			Dragged = false;
		}

		/// <summary>
		/// HandleTopRight uses otop and oheight from here to keep the bottom edge fixed.
		/// </summary>
		void topRight_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			oheight = adornedElement.ActualHeight;
			owidth = adornedElement.ActualWidth;
			otop = Canvas.GetTop(adornedElement);
			oleft = Canvas.GetLeft(adornedElement);
		}
		/// <summary>
		/// Top-left resizing can move both Top and Left, so all four old values are recorded.
		/// </summary>
		void topLeft_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			int actId = NewActId();
			AddToActionUndo(actId, "Height", oheight.ToString());
			AddToActionUndo(actId, "Width", owidth.ToString());
			AddToActionUndo(actId, "Top", otop.ToString());
			AddToActionUndo(actId, "Left", oleft.ToString());
			ClearSides();

			Dragged = false;
		}

		/// <summary>
		/// HandleTopLeft needs all four snapshots: oleft and owidth for the new Left, otop and
		/// oheight for the new Top.
		/// </summary>
		void topLeft_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			oheight = adornedElement.ActualHeight;
			owidth = adornedElement.ActualWidth;
			otop = Canvas.GetTop(adornedElement);
			oleft = Canvas.GetLeft(adornedElement);

			if(adornedElement.Cursor == null)
			{

			}
			else
			{
				if (adornedElement.Cursor.ToString() != "SizeAll")
				{
					otop = Canvas.GetTop(adornedElement);
					oleft = Canvas.GetLeft(adornedElement);
				}
			}
		}
		/// <summary>
		/// The bottom-right handle only changes Width and Height and leaves Top and Left alone, so
		/// only the size is recorded.
		/// </summary>
		void bottomRight_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			int actId = NewActId();
			AddToActionUndo(actId, "Height", oheight.ToString());
			AddToActionUndo(actId, "Width", owidth.ToString());
			ClearSides();

			Dragged = false;
		}

		/// <summary>
		/// No position snapshot is needed because HandleBottomRight never moves the element.
		/// </summary>
		void bottomRight_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			oheight = adornedElement.ActualHeight;
			owidth = adornedElement.ActualWidth;
		}

		/// <summary>
		/// Bottom-left resizing moves Left but not Top, so Top is not recorded even though it was
		/// snapshotted.
		/// </summary>
		void bottomLeft_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			int actId = NewActId();
			AddToActionUndo(actId, "Height", oheight.ToString());
			AddToActionUndo(actId, "Width", owidth.ToString());
			AddToActionUndo(actId, "Left", oleft.ToString());
			ClearSides();
			Dragged = false;
		}

		/// <summary>
		/// HandleBottomLeft uses oleft and owidth to keep the right edge fixed.
		/// </summary>
		void bottomLeft_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			oheight = adornedElement.ActualHeight;
			owidth = adornedElement.ActualWidth;
			oleft = Canvas.GetLeft(adornedElement);
			otop = Canvas.GetTop(adornedElement);
		}

		/// <summary>
		/// Dragging the top edge changes Top and Height together, so both share one id.
		/// </summary>
		void midTop_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			int actId = NewActId();
			AddToActionUndo(actId, "Top", otop.ToString());
			AddToActionUndo(actId, "Height", oheight.ToString());
			ClearSides();
			Dragged = false;
		}

		void midTop_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			oheight = adornedElement.ActualHeight;
			otop = Canvas.GetTop(adornedElement);

		}
		/// <summary>
		/// Only Height changes when the bottom edge moves, so a single entry is written under its
		/// own fresh id.
		/// </summary>
		void midBottom_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			AddToActionUndo(NewActId(), "Height", oheight.ToString());
			ClearSides();
			Dragged = false;
		}

		void midBottom_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			oheight = adornedElement.ActualHeight;
		}

		/// <summary>
		/// The left edge changes both Left and Width.
		/// </summary>
		void midLeft_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			int actId = NewActId();
			AddToActionUndo(actId, "Left", oleft.ToString());
			AddToActionUndo(actId, "Width", owidth.ToString());
			ClearSides();
			Dragged = false;
		}

		/// <summary>
		/// Example for HandleMiddleLeft: with owidth 120 and oleft 40, dragging to width 150 sets
		/// Left to 40 - 30 = 10, which keeps the right edge at 160.
		/// </summary>
		void midLeft_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			owidth = adornedElement.ActualWidth;
			oleft = Canvas.GetLeft(adornedElement);
		}
		/// <summary>
		/// The right edge changes only Width.
		/// </summary>
		void midRight_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			AddToActionUndo(NewActId(), "Width", owidth.ToString());
			ClearSides();
			Dragged = false;
		}

		void midRight_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			owidth = adornedElement.ActualWidth;
		}
		/// <summary>
		/// Gives each gesture one id, one above the largest id in the shared undo list: ids 3 and 7
		/// give 8. When the maximum is null, the lifted + 1 stays null and 1 is returned. A gesture
		/// with Dragged false still computes an id but adds no entry, so no id is used up.
		/// </summary>
		private int NewActId()
		{
			int? actId = DragDropViewModel.actionUndoList.Max(d => d.ActionUndoId) + 1;
			return actId != null ? actId.GetValueOrDefault() : 1;
		}
		/// <summary>
		/// Appends one entry holding the pre-drag value of one property, keyed by the element's
		/// ControlPlace attached property and its Name, so an undo can write the old value back.
		/// The value arrives as text from double.ToString, which formats with the current culture.
		/// Any exception is swallowed and that entry is skipped.
		/// </summary>
		private void AddToActionUndo(int actId, string CProperty, string PValue)
		{
			try
			{
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				if(Dragged == false)
				return;
				DragDropViewModel.actionUndoList.Add(new ActionUndo { ActionUndoId = actId, CardSide = adornedElement.GetValue(DragDropViewModel.ControlPlace).ToString(), CardControl = adornedElement.Name.ToString(), ControlProperty = CProperty, PropertyValue = PValue });
			}
			catch
			{

			}
		}
		/// <summary>
		/// Resets the snapshot to NaN, the same state as after construction, so no gesture reads
		/// values left over from an earlier one.
		/// </summary>
		private void ClearSides()
		{
			owidth = double.NaN;
			oheight = double.NaN;
			otop = double.NaN;
			oleft = double.NaN;
		}

		/// <summary>
		/// Prepares a rotation by computing the center in the parent's coordinates, the vector from
		/// it to the mouse, and the current angle. If RenderTransform is not a RotateTransform,
		/// including a TransformGroup, it is replaced by one at 0 degrees so HandleRotateControl's
		/// cast finds one.
		/// </summary>
		private void HandleRotateControlDragStarted(object sender, DragStartedEventArgs e)
		{
			if (ctrType == "MAGNETIC STRIPE") return;
			FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
			Thumb rotateControl = sender as Thumb;
			if (adornedElement == null || rotateControl == null) return;
			FrameworkElement designerCanvas = adornedElement.Parent as FrameworkElement;
			// Arrive at the center of the element
			this.centerPoint = adornedElement.TranslatePoint(new Point(adornedElement.Width * adornedElement.RenderTransformOrigin.X, adornedElement.Height * adornedElement.RenderTransformOrigin.Y), designerCanvas);
			Point startPoint = Mouse.GetPosition(designerCanvas);
			this.startVector = Point.Subtract(startPoint, this.centerPoint);
			this.rotateTransform = adornedElement.RenderTransform as RotateTransform;
			if (this.rotateTransform == null)
			{
				adornedElement.RenderTransform = new RotateTransform(0);
				this.initialAngle = 0; 
			}
			else
				this.initialAngle = this.rotateTransform.Angle;
		}

		/// <summary>
		/// Sets the angle to initialAngle plus the signed angle in degrees between the start vector
		/// and the current center-to-mouse vector, rounded to a whole degree. Example: initialAngle
		/// 30 and a sweep of 44.6 degrees give 75. Vector.AngleBetween returns values within
		/// -180..180, so one drag offsets the start angle by at most half a turn either way.
		/// </summary>
		private void HandleRotateControl(object sender, DragDeltaEventArgs e)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb rotateControl = sender as Thumb;
				if (adornedElement == null || rotateControl == null) return;
				FrameworkElement designerCanvas = adornedElement.Parent as FrameworkElement;
				Point currentPoint = Mouse.GetPosition(designerCanvas);
				Vector deltaVector = Point.Subtract(currentPoint, this.centerPoint);
				double angle = Vector.AngleBetween(this.startVector, deltaVector);
				RotateTransform rotateTransform = adornedElement.RenderTransform as RotateTransform;
				rotateTransform.Angle = this.initialAngle + Math.Round(angle, 0);
				adornedElement.InvalidateMeasure();

				// Only these element types mirror the angle into their property list; First throws
				// when no Rotation item exists, and the catch then ends the handler after the
				// transform has already changed.
				if(adornedElement.GetType()==typeof(StackPanel)||adornedElement.GetType()==typeof(DesignControl)||adornedElement.GetType()==typeof(LineControl)||
					adornedElement.GetType() == typeof(RectangleControl) || adornedElement.GetType() == typeof(EllipseControl))
				{
					ControlViewModel ctrItem = (System.Windows.Data.CollectionViewSource.
						GetDefaultView(adornedElement.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).First(m => m.ActualPropertyName.Equals("Rotation"));
					if (ctrItem != null)
						((TextItem)ctrItem).TextValue = rotateTransform.Angle.ToString();
				}
			}
			catch (Exception e1)
			{
			}
		}

		/// <summary>
		/// Captures the element's RotateTransform, if any, for HandleDrag; null means offsets are
		/// applied unrotated.
		/// </summary>
		private void HandleDragStarted(object sender, DragStartedEventArgs e)
		{
			try
			{
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb dotLeft = sender as Thumb;
				if (adornedElement == null || dotLeft == null) return;
				rotateTransformDrag = adornedElement.RenderTransform as RotateTransform;
			}
			catch (Exception ex5)
			{
			}
		}

		/// <summary>
		/// Moves the element by the drag offset, first rotating the offset when a rotation was
		/// captured; with a zero center, a 90-degree rotation turns a rightward change of 10 into a
		/// downward move of 10 on the canvas.
		/// </summary>
		private void HandleDrag(object sender, DragDeltaEventArgs args)
		{
			try
			{
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				if (adornedElement == null) return;

				Point dragDelta = new Point(args.HorizontalChange, args.VerticalChange);
				if (rotateTransformDrag != null)
					dragDelta = rotateTransformDrag.Transform(dragDelta);

				double newLeft = Canvas.GetLeft(adornedElement) + dragDelta.X;
				double newTop = Canvas.GetTop(adornedElement) + dragDelta.Y;
				Canvas.SetLeft(adornedElement, newLeft);
				Canvas.SetTop(adornedElement, newTop);
			}
			catch (Exception e1)
			{
			}
		}
		/// <summary>
		/// Keeps the edge strips 10 units shorter than the element, so an element 200 by 80 gets
		/// strips 190 and 70 long. Each dimension is checked on its own, and one under 10 leaves
		/// its strips at their old length. It runs after most resize steps and on every arrange.
		/// </summary>
		private void HandleDragSize()
		{
			try
			{
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				if (adornedElement.Height - 10 >= 0)
				{
					midLeft.Height = adornedElement.Height - 10;
					midRight.Height = adornedElement.Height - 10;
				}
				if (adornedElement.Width - 10 < 0) return;
					midTop.Width = adornedElement.Width - 10;
				midBottom.Width = adornedElement.Width - 10;
				adornedElement.Width = adornedElement.Width;
			}
			catch (Exception e)
			{
			}

		}

		/// <summary>
		/// Adds the vertical change to Height, never below the thumb's own desired height; Top is
		/// untouched, so the top edge stays fixed.
		/// </summary>
		private void HandleMiddleBottom(object sender, DragDeltaEventArgs args)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb thumb = sender as Thumb;
				if (adornedElement == null || thumb == null) return;
				// EnforceSize first turns an automatic (NaN) Height into a number, since NaN plus
				// the change would stay NaN, and caps growth at the parent's bottom edge.
				EnforceSize(adornedElement);
				double height = Math.Max(args.VerticalChange + adornedElement.Height, thumb.DesiredSize.Height);
               
					// LINE controls keep their height, but Dragged is still set, so the mouse-up
					// still records the old Height.
					if (ctrType != "LINE")
					{
						adornedElement.Height = height;
						// For a StackPanel the first child is given the same height, truncated to
						// a whole number.
						if (adornedElement.GetType() == typeof(StackPanel))
							((FrameworkElement)((StackPanel)adornedElement).Children[0]).Height = (int)adornedElement.Height;
					}
					HandleDragSize();
				Dragged = true;
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Subtracts the vertical change, since dragging up gives a negative change and a taller
		/// element. Top then moves by the height gained since mouse-down: otop 100, oheight 50 and
		/// a new height of 70 give Top 80, keeping the bottom at 150.
		/// </summary>
		private void HandleMiddleTop(object sender, DragDeltaEventArgs args)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb thumb = sender as Thumb;
				if (adornedElement == null || thumb == null) return;
				EnforceSize(adornedElement);
				double height = Math.Max(adornedElement.Height - args.VerticalChange, thumb.DesiredSize.Height);
					if (ctrType != "LINE")
					{
						adornedElement.Height = height;
						// Needs otop and oheight from midTop_PreviewMouseDown; with NaN snapshots
						// Top becomes NaN.
						Canvas.SetTop(adornedElement, otop - (height - oheight));
					}
					HandleDragSize();
				Dragged = true;
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Works like HandleMiddleTop on the horizontal axis and also writes the new Left into the
		/// control's Left property item so the property list follows the drag. FirstOrDefault lets
		/// a control without that item skip the update. Unlike the other resize handlers it does
		/// not call HandleDragSize.
		/// </summary>
		private void HandleMiddleLeft(object sender, DragDeltaEventArgs args)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb thumb = sender as Thumb;
				if (adornedElement == null || thumb == null) return;
				EnforceSize(adornedElement);
				double width = Math.Max(adornedElement.Width - args.HorizontalChange, thumb.DesiredSize.Width);
				adornedElement.Width = width;
				Canvas.SetLeft(adornedElement, oleft - (width - owidth));
                ControlViewModel PCtrl = (System.Windows.Data.CollectionViewSource.
                    GetDefaultView(adornedElement.GetValue(DragDropViewModel.CtrPCollection)).SourceCollection as IEnumerable<ControlViewModel>).FirstOrDefault(m => m.ActualPropertyName.Equals("Left"));
				if (PCtrl != null)
					((TextItem)PCtrl).TextValue = (oleft - (width - owidth)).ToString();
				Dragged = true;
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Width grows by the horizontal change with the thumb's desired width as the floor, and
		/// the MaxWidth set by EnforceSize limits the laid-out width to the room right of Left.
		/// </summary>
		private void HandleMiddleRight(object sender, DragDeltaEventArgs args)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb middleRight = sender as Thumb;
				if (adornedElement == null || middleRight == null) return;
				EnforceSize(adornedElement);
				// Dragging the right edge only changes the width. Left stays unchanged, so nothing
				// needs to be stored at mouse-down beyond the old width.
				double width = Math.Max(adornedElement.Width + args.HorizontalChange, middleRight.DesiredSize.Width);
					adornedElement.Width = width;
					HandleDragSize();

				Dragged = true;
			}
			catch (Exception e)
			{
			}
		}

		/// <summary>
		/// Grows right and down from a fixed top-left corner, so neither Canvas coordinate changes
		/// and no snapshot is read; LINE controls change width only.
		/// </summary>
		private void HandleBottomRight(object sender, DragDeltaEventArgs args)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb dotRight = sender as Thumb;
				if (adornedElement == null || dotRight == null) return;
				EnforceSize(adornedElement);
				double width = Math.Max(adornedElement.Width + args.HorizontalChange, dotRight.DesiredSize.Width);

				adornedElement.Width = width;

				if (ctrType != "LINE")
				{
					double height = Math.Max(args.VerticalChange + adornedElement.Height, dotRight.DesiredSize.Height);

					adornedElement.Height = height;
				}
				HandleDragSize();
				Dragged = true;
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Width follows the drag to the right, while height uses the inverted vertical change and
		/// Top is shifted by the height gained since mouse-down, holding the bottom edge. For LINE
		/// both the height and the Top shift are skipped.
		/// </summary>
		private void HandleTopRight(object sender, DragDeltaEventArgs args)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb topRight = sender as Thumb;
				if (adornedElement == null || topRight == null) return;
				EnforceSize(adornedElement);
				// Change the size by the amount the user drags the mouse, as long as it's larger 
				// than the width or height of an adorner, respectively.
				double width = Math.Max(adornedElement.Width + args.HorizontalChange, topRight.DesiredSize.Width);
				adornedElement.Width = width;
				double height = Math.Max(adornedElement.Height - args.VerticalChange, topRight.DesiredSize.Height);
				if (ctrType != "LINE")
				{
					adornedElement.Height = height;
				Canvas.SetTop(adornedElement, otop - (height - oheight));
				}
				HandleDragSize();
				Dragged = true;
			}
			catch (Exception e)
			{
			}
		}

		private void HandleTopLeft(object sender, System.Windows.Controls.Primitives.DragDeltaEventArgs args)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb dotLeft = sender as Thumb;
				if (adornedElement == null || dotLeft == null) return;
				EnforceSize(adornedElement);
				// Change the size by the amount the user drags the mouse, as long as it's larger 
				// than the width or height of an adorner, respectively.
				// The new left is computed from the width before it is assigned.
				double width = Math.Max(adornedElement.Width - args.HorizontalChange, dotLeft.DesiredSize.Width);
				// Example: oleft 40, owidth 100 and a new width of 130 give Left 10, so the right
				// edge stays at 140.
				Canvas.SetLeft(adornedElement, oleft - (width - owidth));

				adornedElement.Width = width;

				// Height is computed even for LINE controls but is only applied, together with the
				// matching Top, when the type is not LINE.
				double height = Math.Max((adornedElement.Height) - args.VerticalChange, dotLeft.DesiredSize.Height);

				if (ctrType != "LINE")
				{
					Canvas.SetTop(adornedElement, otop - (height - oheight));
					adornedElement.Height = height;
				}
				HandleDragSize();
				Dragged = true;
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Height grows downward with Top untouched, while width grows leftward and Left is moved
		/// from the snapshot to keep the right edge fixed.
		/// </summary>
		private void HandleBottomLeft(object sender, DragDeltaEventArgs args)
		{
			try
			{
				if (ctrType == "MAGNETIC STRIPE") return;
				FrameworkElement adornedElement = this.AdornedElement as FrameworkElement;
				Thumb dotLeft = sender as Thumb;
				if (adornedElement == null || dotLeft == null) return;
				EnforceSize(adornedElement);
				if (ctrType != "LINE")
				{
					double heightC = Math.Max(args.VerticalChange + adornedElement.Height, dotLeft.DesiredSize.Height);

					adornedElement.Height = heightC;
				}

				double widthC = Math.Max(adornedElement.Width - args.HorizontalChange, dotLeft.DesiredSize.Width);
				adornedElement.Width = widthC;
				Canvas.SetLeft(adornedElement, oleft - (widthC - owidth));

				HandleDragSize();
				Dragged = true;
			}
			catch (Exception e)
			{
			}
		}
		// Arrange the Adorners.
		protected override Size ArrangeOverride(Size finalSize)
		{
			// Each thumb gets a box the size of the adorner's own desired size, offset by half
			// that size so it straddles its corner or edge; for a 200 by 100 element and a 10 by
			// 10 box, bottomRight sits at (195, 95). The rotate handle sits 20 units above
			// midTop's box.
			try
			{
				string controlType = this.AdornedElement.GetValue(DragDropViewModel.ControlType).ToString();
				// desiredWidth and desiredHeight are the width and height of the element that's being adorned.  
				// These will be used to place the ResizingAdorner at the corners of the adorned element.  
				double desiredWidth = this.AdornedElement.DesiredSize.Width;
				double desiredHeight = this.AdornedElement.DesiredSize.Height;
				// adornerWidth & adornerHeight are used for placement as well.
				double adornerWidth = this.DesiredSize.Width;
				double adornerHeight = this.DesiredSize.Height;

				topLeft.Arrange(new Rect(-adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
				topRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, -adornerHeight / 2, adornerWidth, adornerHeight));
				bottomLeft.Arrange(new Rect(-adornerWidth / 2, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));
				bottomRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));
				midLeft.Arrange(new Rect(-adornerWidth / 2, 0, adornerWidth, adornerHeight));
				midRight.Arrange(new Rect(desiredWidth - adornerWidth / 2, desiredHeight - adornerHeight, adornerWidth, adornerHeight));
				midTop.Arrange(new Rect(0, -adornerHeight / 2, adornerWidth, adornerHeight));
				midBottom.Arrange(new Rect(0, desiredHeight - adornerHeight / 2, adornerWidth, adornerHeight));
				rotateControl.Arrange(new Rect(0, -adornerHeight / 2-20 , adornerWidth, adornerHeight));
				HandleDragSize();
				// The size is truncated to whole units; on any exception the method falls through
				// and returns finalSize unchanged.
				return new Size((int)finalSize.Width, (int)finalSize.Height);
			}
			catch (Exception e)
			{
			}
			return finalSize;
		}
		/// <summary>
		/// Creates a 10 by 10 translucent black square handle with the given cursor and adds it to
		/// the visual children. The ref parameter writes the new Thumb into the caller's field, and
		/// an existing Thumb is left as is, so a second call adds no second child.
		/// </summary>
		private void BuildAdornerCorner(ref Thumb cornerThumb, System.Windows.Input.Cursor customizedCursor)
		{
			try
			{
				if (cornerThumb != null) return;
				cornerThumb = new Thumb();
				// Set some arbitrary visual characteristics.
				cornerThumb.Cursor = customizedCursor;
				cornerThumb.Height = cornerThumb.Width = 10;
				cornerThumb.Opacity = 0.40;
				cornerThumb.Background = new SolidColorBrush(Colors.Black);
				visualChildren.Add(cornerThumb);
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Creates a strip 2 wide and 2 shorter than the adorned element's desired height; with no
		/// Background set it keeps the Thumb's default background.
		/// </summary>
		private void BuildAdornerCornerVert(ref Thumb cornerThumb, System.Windows.Input.Cursor customizedCursor)
		{
			try
			{
				if (cornerThumb != null) return;
				cornerThumb = new Thumb();
				// Set some arbitrary visual characteristics.
				cornerThumb.Cursor = customizedCursor;
				cornerThumb.Height = this.AdornedElement.DesiredSize.Height - 2;
				cornerThumb.Width = 2;
				cornerThumb.Opacity = 0.40;
				visualChildren.Add(cornerThumb);
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// The horizontal counterpart: a strip 2 high and 2 shorter than the element's desired
		/// width.
		/// </summary>
		private void BuildAdornerCornerHorz(ref Thumb cornerThumb, System.Windows.Input.Cursor customizedCursor)
		{
			try
			{
				if (cornerThumb != null) return;
				cornerThumb = new Thumb();
				// Set some arbitrary visual characteristics.
				cornerThumb.Cursor = customizedCursor;
				{
					cornerThumb.Height = 2;
					cornerThumb.Width = this.AdornedElement.DesiredSize.Width - 2;
				}
				cornerThumb.Opacity = 0.40; 
				visualChildren.Add(cornerThumb);
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Builds a thumb covering the whole adorned element at its desired size, black and
		/// translucent like the corner handles.
		/// </summary>
		private void BuildAdornerCornerDrag(ref Thumb cornerThumb, System.Windows.Input.Cursor customizedCursor)
		{
			try
			{
				if (cornerThumb != null) return;
				cornerThumb = new Thumb();
				// Set some arbitrary visual characteristics.
				cornerThumb.Cursor = customizedCursor;
				cornerThumb.Height = this.AdornedElement.DesiredSize.Height;
				{
					cornerThumb.Width = this.AdornedElement.DesiredSize.Width;
				}
				cornerThumb.Opacity = 0.40;
				cornerThumb.Background = new SolidColorBrush(Colors.Black);
				visualChildren.Add(cornerThumb);
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Prepares the element for arithmetic on Width and Height by replacing an unset, NaN size
		/// with the laid-out DesiredSize. It then caps MaxHeight and MaxWidth at the room left in
		/// the parent below Top and right of Left, so a parent 400 wide with Left 350 gives
		/// MaxWidth 50. Without a FrameworkElement parent no cap is set.
		/// </summary>
		private void EnforceSize(FrameworkElement adornedElement)
		{
			try
			{
				// Equals is used because NaN == NaN is false, while double.Equals treats NaN as
				// equal to itself.
				if (adornedElement.Width.Equals(Double.NaN))
					adornedElement.Width = adornedElement.DesiredSize.Width;
				if (adornedElement.Height.Equals(Double.NaN))
					adornedElement.Height = adornedElement.DesiredSize.Height;
				FrameworkElement parent = adornedElement.Parent as FrameworkElement;
				if (parent == null) return;
				adornedElement.MaxHeight = parent.ActualHeight - Canvas.GetTop(adornedElement);
				adornedElement.MaxWidth = parent.ActualWidth - Canvas.GetLeft(adornedElement);
			}
			catch (Exception e)
			{
			}
		}
		/// <summary>
		/// Appends one line to a log file named by the current day, prefixed with a timestamp on a
		/// 12-hour clock with an AM/PM marker. Any failure, such as a missing folder, is swallowed,
		/// so the method never throws.
		/// </summary>
		public static void WriteLines(string line)
		{
			try
			{
				using (StreamWriter sw = new StreamWriter("C:\\logs\\errlog_" + DateTime.Now.ToString("ddMMyyyy") + ".txt", true))
				{
					sw.WriteLine(DateTime.Now.ToString("dd-MM-yyyy hh:mm:ss tt, ") + line);

				}
			}
			catch
			{

			}
		}
		// Override the VisualChildrenCount and GetVisualChild properties to interface with 
		// the adorner's visual collection.
		protected override int VisualChildrenCount { get { return visualChildren.Count; } }
		/// <summary>
		/// The index follows the order the thumbs were added in the constructor.
		/// </summary>
		protected override Visual GetVisualChild(int index) { return visualChildren[index]; }
	}
}
