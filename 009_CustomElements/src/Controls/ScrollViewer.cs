/*
 * Lets the mouse wheel pass to the logical parent when this viewer is already at the edge in the
 * wheel's direction, so an enclosing element can keep scrolling.
 */
namespace CustomElements.Controls
{
    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
        protected override void OnMouseWheel(System.Windows.Input.MouseWheelEventArgs e)
        {
            if (Parent is System.Windows.UIElement parent)
            {
                // A positive Delta means the wheel turned up. Example: at VerticalOffset 0 with
                // Delta 120, the event is forwarded to the parent.
                if ((e.Delta > 0 && VerticalOffset == 0) ||
                    (e.Delta < 0 && VerticalOffset == ScrollableHeight) ||
                    (ScrollableWidth > 0 && e.Delta > 0 && HorizontalOffset == 0) ||
                    ((ScrollableWidth > 0 && e.Delta < 0 && HorizontalOffset == ScrollableWidth)))
                {
                    e.Handled = true;

                    var eventArgs = new System.Windows.Input.MouseWheelEventArgs(e.MouseDevice, e.Timestamp, e.Delta)
                    {
                        RoutedEvent = System.Windows.UIElement.MouseWheelEvent
                    };

                    parent.RaiseEvent(eventArgs);
                }
            }

            base.OnMouseWheel(e);
        }
    }
}
