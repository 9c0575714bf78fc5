/*
 * Zooms and pans the single child of a Border by giving it a scale-then-translate transform group
 * and changing those two transforms from mouse events. Assigning a new child installs the group
 * with its origin at the top left, which is what the Scale and Translate lookups find; if the
 * child's RenderTransform is later replaced, both return null and every handler does nothing. The
 * wheel zooms about the cursor, a left-button drag pans under mouse capture, and Set and Reset
 * overwrite both transforms.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace CustomElements.Controls
{
    /// <summary>
    /// Border whose child can be zoomed with the mouse wheel and panned with the left button.
    /// Set shows the child at the given size (actual size), Reset fits it to the border again.
    /// </summary>
    public class ZoomBorder : Border
    {
        /// <summary>
        /// origin holds the translation when the drag began; start holds the cursor position then,
        /// in the border's coordinates.
        /// </summary>
        private Point origin;
        private Point start;

        public override UIElement Child
        {
            get => base.Child;
            set
            {
                if (value != null && value != base.Child)
                {
                    value.RenderTransformOrigin = new Point(0, 0);
                    // Scaling comes first in the group, so the translation is in border units and
                    // is not itself scaled.
                    value.RenderTransform = new TransformGroup { Children = { new ScaleTransform(), new TranslateTransform() } };
                }
                base.Child = value;
            }
        }

        public ZoomBorder()
        {
            ClipToBounds = true;
            // Each notch up multiplies the scale by 1.2 and each notch down by 1/1.2, so one up
            // and one down give back the same scale.
            MouseWheel += (s, e) => Zoom(e.Delta > 0 ? 1.2 : 1 / 1.2, e.GetPosition(Child));
            MouseLeftButtonDown += (s, e) =>
            {
                if (Translate == null) return;
                start = e.GetPosition(this);
                origin = new Point(Translate.X, Translate.Y);
                CaptureMouse();
            };
            MouseLeftButtonUp += (s, e) => ReleaseMouseCapture();
            MouseMove += (s, e) =>
            {
                if (Translate == null || !IsMouseCaptured) return;
                // v is the cursor's movement since the press, reversed; subtracting it adds that
                // movement to the starting translation.
                var v = start - e.GetPosition(this);
                Translate.X = origin.X - v.X;
                Translate.Y = origin.Y - v.Y;
            };
        }

        private ScaleTransform Scale => (Child?.RenderTransform as TransformGroup)?.Children.OfType<ScaleTransform>().FirstOrDefault();

        private TranslateTransform Translate => (Child?.RenderTransform as TransformGroup)?.Children.OfType<TranslateTransform>().FirstOrDefault();

        private void Zoom(double factor, Point at)
        {
            if (Scale == null) return;
            // Keeps the child point under the cursor in place: absX is its border position under
            // the old scale, then the translation is chosen so that the new scale maps the point
            // there again. Example: at.X 100, scale 1 and translate 0 give absX 100; after factor
            // 1.2 the translate becomes 100 - 120 = -20.
            var absX = at.X * Scale.ScaleX + Translate.X;
            var absY = at.Y * Scale.ScaleY + Translate.Y;
            Scale.ScaleX *= factor;
            Scale.ScaleY *= factor;
            Translate.X = absX - at.X * Scale.ScaleX;
            Translate.Y = absY - at.Y * Scale.ScaleY;
        }

        /// <summary>Shows the child at width x height (device-independent units), from the top left corner.</summary>
        public void Set(double width, double height)
        {
            if (Scale == null || !(Child is FrameworkElement element) || element.ActualWidth <= 0 || element.ActualHeight <= 0) return;
            // The scale is relative to the laid-out size. Example: ActualWidth 200 and width 400
            // give ScaleX 2.
            Scale.ScaleX = width / element.ActualWidth;
            Scale.ScaleY = height / element.ActualHeight;
            Translate.X = 0;
            Translate.Y = 0;
        }

        /// <summary>Back to no zoom and no pan.</summary>
        public void Reset()
        {
            if (Scale == null) return;
            Scale.ScaleX = 1;
            Scale.ScaleY = 1;
            Translate.X = 0;
            Translate.Y = 0;
        }
    }
}
