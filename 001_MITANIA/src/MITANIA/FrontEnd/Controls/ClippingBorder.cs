/*
 * Clips its child to a rounded rectangle that follows the border's top-left corner, so the content
 * stays inside the rounded edge. The clip is rebuilt on every render from the current size and
 * corner radius. When the child is replaced, the old child gets back the Clip value it had
 * locally, and the new child's local Clip is saved.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
namespace MITANIA.FrontEnd.Controls
{
    public class ClippingBorder : Border
    {
        private RectangleGeometry _clipRect = new RectangleGeometry();
        private Object _oldClip;
        protected override void OnRender(DrawingContext dc)
        {
            OnApplyChildClip();
            base.OnRender(dc);
        }
        public override UIElement Child
        {
            get { return base.Child; }
            set
            {
                if (Child != value)
                {
                    // The outgoing child gets back the Clip it had before this border overwrote
                    // it.
                    if (Child != null)
                        Child.SetValue(ClipProperty, _oldClip);
                    _oldClip = value == null ? null : value.ReadLocalValue(ClipProperty);
                    base.Child = value;
                }
            }
        }
        protected virtual void OnApplyChildClip()
        {
            UIElement element = Child;
            if (element == null)
                return;
            // The radius is measured to the middle of the border line. For example, CornerRadius
            // 10 with a left thickness of 4 gives 8. Max stops a thick border from giving a
            // negative radius.
            _clipRect.RadiusY = _clipRect.RadiusX = Math.Max(0.0, CornerRadius.TopLeft - (BorderThickness.Left * 0.5));
            _clipRect.Rect = new Rect(Child.RenderSize);
            element.Clip = _clipRect;
        }
    }
}
