/*
 * A text box built on EditBox that adds a search command and a style for the search button. The
 * command runs on Enter when SearchByEnter is true and after the inherited clear command when
 * SearchByClear is true. Each trigger passes the current Text as the command parameter. The search
 * button itself is left to the control template, which reads ShowSearchButton, SearchCommand and
 * SearchButtonStyle.
 */
using System.Windows;
using System.Windows.Input;
using CustomElements.Commands;

namespace CustomElements.Controls
{
    public class SearchBox : EditBox
    {
        /// <summary>
        /// Nullable, with a registered default of true, so the search button shows unless a caller
        /// turns it off.
        /// </summary>
        public static readonly DependencyProperty ShowSearchButtonProperty =
            DependencyProperty.Register(nameof(ShowSearchButton), typeof(bool?), typeof(SearchBox),
                new PropertyMetadata(true));

        public static readonly DependencyProperty SearchCommandProperty =
            DependencyProperty.Register(nameof(SearchCommand), typeof(ModelCommand), typeof(SearchBox), null);

        public static readonly DependencyProperty SearchButtonStyleProperty =
            DependencyProperty.Register(nameof(SearchButtonStyle), typeof(Style), typeof(SearchBox), null);

        /// <summary>
        /// Both triggers default to false, so Enter and clearing do not search until enabled.
        /// </summary>
        public static readonly DependencyProperty SearchByEnterProperty =
            DependencyProperty.Register(nameof(SearchByEnter), typeof(bool), typeof(SearchBox),
                new PropertyMetadata(false));

        public static readonly DependencyProperty SearchByClearProperty =
            DependencyProperty.Register(nameof(SearchByClear), typeof(bool), typeof(SearchBox),
                new PropertyMetadata(false));

        static SearchBox()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SearchBox),
                new FrameworkPropertyMetadata(typeof(SearchBox)));
        }

        public SearchBox()
        {
            // PreviewKeyDown tunnels, so Enter is seen here before the inner text box handles it.
            PreviewKeyDown += (sender, e) =>
            {
                if (e.Key == Key.Return && SearchByEnter)
                {
                    if (SearchCommand != null)
                    {
                        SearchCommand.Execute(Text);
                        // Enter is marked handled only when a command actually ran; with no
                        // SearchCommand the key continues to the text box.
                        e.Handled = true;
                    }
                }
            };
            // ClearCommand comes from EditBox; Text is passed as it stands when this handler runs.
            ClearCommand.Executed += (sender, e) =>
            {
                if (SearchByClear) SearchCommand?.Execute(Text);
            };
        }

        public bool? ShowSearchButton
        {
            get => (bool?)GetValue(ShowSearchButtonProperty);
            set => SetValue(ShowSearchButtonProperty, value);
        }

        public ModelCommand SearchCommand
        {
            get => (ModelCommand)GetValue(SearchCommandProperty);
            set => SetValue(SearchCommandProperty, value);
        }

        public Style SearchButtonStyle
        {
            get => (Style)GetValue(SearchButtonStyleProperty);
            set => SetValue(SearchButtonStyleProperty, value);
        }

        public bool SearchByEnter
        {
            get => (bool)GetValue(SearchByEnterProperty);
            set => SetValue(SearchByEnterProperty, value);
        }

        public bool SearchByClear
        {
            get => (bool)GetValue(SearchByClearProperty);
            set => SetValue(SearchByClearProperty, value);
        }
    }
}
