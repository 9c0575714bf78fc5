/*
 * A presenter that adds an Icon and an optional Link. While Link is set, a left click opens that
 * address through the system shell and marks the click as handled.
 */
using System;
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

namespace CustomElements.Controls
{
    public class InformationPresenter : DataPresenter
    {
        private void OnMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // UseShellExecute lets the operating system choose the program registered for the
            // address. AbsoluteUri needs Link to be an absolute Uri.
            Process.Start(new ProcessStartInfo(Link.AbsoluteUri) { UseShellExecute = true });
            e.Handled = true;
        }

        public static readonly DependencyProperty IconProperty = DependencyProperty.Register("Icon"
            , typeof(object), typeof(InformationPresenter), default);
        
        public object Icon
        {
            get => GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }
        
        /// <summary>
        /// The callback removes the click handler for a non-null old value and adds it for a
        /// non-null new one. Changing from one address to another therefore keeps a single
        /// subscription, and clearing Link stops clicks from opening anything.
        /// </summary>
        public static readonly DependencyProperty LinkProperty = DependencyProperty.Register("Link"
            , typeof(Uri), typeof(InformationPresenter), new PropertyMetadata(default,
                (d, e) =>
                {
                    if (d is not InformationPresenter presenter) return;

                    if (e.OldValue is not null)
                        presenter.MouseLeftButtonDown -= presenter.OnMouseLeftButtonDown;
                    if (e.NewValue is not null)
                        presenter.MouseLeftButtonDown += presenter.OnMouseLeftButtonDown;
                }));

        public Uri Link
        {
            get => (Uri)GetValue(LinkProperty);
            set => SetValue(LinkProperty, value);
        }
    }
}
