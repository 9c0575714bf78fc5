/*
 * Shows paging controls for the items From through To out of TotalCount, and exposes whether the
 * previous and next buttons should be enabled. Each of the three numeric properties has a change
 * callback that recomputes both flags, so they stay current whichever one is set last. Icons, the
 * buttons template and NavigationCommand are only stored for the control template to use; this
 * class contains no navigation logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using CustomElements.Commands;

namespace CustomElements.Controls
{
    public class PageNavigator : Control
    {

        /// <summary>
        /// All three counts default to 0. Change callbacks do not run for default values, so both
        /// flags keep their default false until one of the counts changes.
        /// </summary>
        public static readonly DependencyProperty FromProperty = DependencyProperty.Register(nameof(From),
            typeof(int), typeof(PageNavigator), new PropertyMetadata(0,
                (d, e) => (d as PageNavigator)?.CalculateIsEnabled()));
       
        public static readonly DependencyProperty ToProperty = DependencyProperty.Register(nameof(To),
            typeof(int), typeof(PageNavigator), new PropertyMetadata(0,
                (d, e) => (d as PageNavigator)?.CalculateIsEnabled()));

        public static readonly DependencyProperty TotalCountProperty = DependencyProperty.Register(nameof(TotalCount),
            typeof(int), typeof(PageNavigator), new PropertyMetadata(0, (d, e) => (d as PageNavigator)?.CalculateIsEnabled()));

        public static readonly DependencyProperty ButtonsTemplateProperty = DependencyProperty.Register(nameof(ButtonsTemplate), typeof(ControlTemplate), typeof(PageNavigator), null);

        public static readonly DependencyProperty PreviousIconProperty = DependencyProperty.Register(nameof(PreviousIcon), typeof(object), typeof(PageNavigator), null);

        public static readonly DependencyProperty NextIconProperty = DependencyProperty.Register(nameof(NextIcon), typeof(object), typeof(PageNavigator), null);

        public static readonly DependencyProperty NavigationCommandProperty = DependencyProperty.Register(nameof(NavigationCommand), typeof(ModelCommand), typeof(PageNavigator), null);

        /// <summary>
        /// Registered with null metadata, so both flags default to false.
        /// </summary>
        public static readonly DependencyProperty IsPreviousEnabledProperty = DependencyProperty.Register(nameof(IsPreviousEnabled), typeof(bool), typeof(PageNavigator), null);

        public static readonly DependencyProperty IsNextEnabledProperty = DependencyProperty.Register(nameof(IsNextEnabled), typeof(bool), typeof(PageNavigator), null);

        static PageNavigator()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PageNavigator), new FrameworkPropertyMetadata(typeof(PageNavigator)));
        }

        /// <summary>
        /// Example: From 11, To 20 and TotalCount 25 enable both previous (11 &gt; 1) and next (20
        /// &lt; 25). From 1, To 10 and TotalCount 10 disable both.
        /// </summary>
        private void CalculateIsEnabled()
        {
            SetValue(IsPreviousEnabledProperty, From > 1);
            SetValue(IsNextEnabledProperty, To < TotalCount);
        }
        
        public int From
        {
            get { return (int)GetValue(FromProperty); }
            set { SetValue(FromProperty, value); }
        }

        public int To
        {
            get { return (int)GetValue(ToProperty); }
            set { SetValue(ToProperty, value); }
        }

        public int TotalCount
        {
            get { return (int)GetValue(TotalCountProperty); }
            set { SetValue(TotalCountProperty, value); }
        }

        public ControlTemplate ButtonsTemplate
        {
            get { return (ControlTemplate)GetValue(ButtonsTemplateProperty); }
            set { SetValue(ButtonsTemplateProperty, value); }
        }

        public object PreviousIcon
        {
            get { return GetValue(PreviousIconProperty); }
            set { SetValue(PreviousIconProperty, value); }
        }

        public object NextIcon
        {
            get { return GetValue(NextIconProperty); }
            set { SetValue(NextIconProperty, value); }
        }

        public ModelCommand NavigationCommand
        {
            get { return (ModelCommand)GetValue(NavigationCommandProperty); }
            set { SetValue(NavigationCommandProperty, value); }
        }

        /// <summary>
        /// The CLR wrappers for the two flags have getters only; CalculateIsEnabled writes them
        /// through SetValue.
        /// </summary>
        public bool IsPreviousEnabled => (bool)GetValue(IsPreviousEnabledProperty);

        public bool IsNextEnabled => (bool)GetValue(IsNextEnabledProperty);

    }
}
