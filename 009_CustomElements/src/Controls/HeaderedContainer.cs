/*
 * A headered content control whose layout choices are all dependency properties for its template
 * to read. They set which side the header docks to, how it aligns vertically, and the grid lengths
 * of the header, the content and the gap between them. The static constructor sets the default
 * style key so the themed template is picked up. The class holds no other logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace CustomElements.Controls
{
    public class HeaderedContainer : HeaderedContentControl
    {
        /// <summary>
        /// The header sits on the left by default. Any Dock value is accepted, and how each one is
        /// laid out is up to the template.
        /// </summary>
        public static readonly DependencyProperty HeaderPlacementProperty = DependencyProperty.Register("HeaderPlacement", typeof(Dock), typeof(HeaderedContainer), new PropertyMetadata(Dock.Left));
        /// <summary>
        /// Defaults to centring the header vertically.
        /// </summary>
        public static readonly DependencyProperty VerticalHeaderAlignmentProperty = DependencyProperty.Register("VerticalHeaderAlignment", typeof(VerticalAlignment), typeof(HeaderedContainer), new PropertyMetadata(VerticalAlignment.Center));

        /// <summary>
        /// These three size properties have no metadata default, so each starts at the default
        /// GridLength value until a style or a caller sets it.
        /// </summary>
        public static readonly DependencyProperty HeaderSizeProperty = DependencyProperty.Register("HeaderSize", typeof(GridLength), typeof(HeaderedContainer));
        public static readonly DependencyProperty ContentSizeProperty = DependencyProperty.Register("ContentSize", typeof(GridLength), typeof(HeaderedContainer));
        public static readonly DependencyProperty GapProperty = DependencyProperty.Register("Gap", typeof(GridLength), typeof(HeaderedContainer));
        static HeaderedContainer()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(HeaderedContainer), new FrameworkPropertyMetadata(typeof(HeaderedContainer)));
        }
        public Dock HeaderPlacement
        {
            get => (Dock)GetValue(HeaderPlacementProperty);
            set => SetValue(HeaderPlacementProperty, value);
        }
        public VerticalAlignment VerticalHeaderAlignment
        {
            get => (VerticalAlignment)GetValue(VerticalHeaderAlignmentProperty);
            set => SetValue(VerticalHeaderAlignmentProperty, value);
        }
        public GridLength HeaderSize
        {
            get => (GridLength)GetValue(HeaderSizeProperty);
            set => SetValue(HeaderSizeProperty, value);
        }
        public GridLength ContentSize
        {
            get => (GridLength)GetValue(ContentSizeProperty);
            set => SetValue(ContentSizeProperty, value);
        }
        public GridLength Gap
        {
            get => (GridLength)GetValue(GapProperty);
            set => SetValue(GapProperty, value);
        }

    }
}
