/*
 * Draws a ring of identical child controls inside the template's PART_ContentPanel and plays a
 * looping storyboard that fades each one's opacity mask in turn. On Loaded, or on a "start"
 * command, Start clears the previous run and builds the elements from the dependency-property
 * values. It then fills the panel, builds one key-frame color animation per element and begins the
 * shared storyboard as controllable. Changing a layout or timing property only raises
 * IsParametersChanged, and the ring is rebuilt at the next Start. A bound ModelCommand's Executed
 * event drives start, stop, pause and resume.
 */
using CustomElements.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CustomElements.Controls
{
    public class AnimatedLoading : Control
    {
        /// <summary>
        /// When false, nothing plays until a bound Command sends "start".
        /// </summary>
        public bool AutoStart { get; set; } = true;

        /// <summary>
        /// One storyboard instance is reused across runs; its children are replaced on every Start,
        /// and it loops until stopped.
        /// </summary>
        private readonly Storyboard _storyboard = new() { RepeatBehavior = RepeatBehavior.Forever };

        /// <summary>
        /// Stays null when the template lacks PART_ContentPanel; elements are then built and
        /// animated but never shown.
        /// </summary>
        private Panel _contentPanel;
        private Control[] _animationElements;

        /// <summary>
        /// Animates the Color of the SolidColorBrush used as each element's OpacityMask; only its
        /// alpha varies, and RGB stays black.
        /// </summary>
        private const string OpacityMaskPropertyPath = "(UIElement.OpacityMask).(SolidColorBrush.Color)";

        public AnimatedLoading()
        {
            // Loaded can fire more than once, for example after the control is re-added to the
            // visual tree; Start clears the previous run first, so elements are not duplicated.
            Loaded += (sender, e) => { if (AutoStart) Start(); };
        }

        static AnimatedLoading()
        {
            // Makes the theme style keyed by this type the default style, which supplies the
            // template searched for PART_ContentPanel.
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(AnimatedLoading), new FrameworkPropertyMetadata(typeof(AnimatedLoading)));
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _contentPanel = GetTemplateChild("PART_ContentPanel") as Panel;

            // Falls back to a template kept in the panel's resources only when none was set;
            // assigning it also raises IsParametersChanged.
            if (_contentPanel != null && AnimationElementTemplate == null)
                AnimationElementTemplate = _contentPanel.Resources["defaultAnimationElementTemplate"] as ControlTemplate;
        }

        private void InitAnimationElements()
        {
            // Alpha step and angular spacing between neighbours; with 8 elements these are 31.875
            // and 45 degrees.
            double opacityStep = 255.0 / AnimationElementsNumber;
            double stepAngle = 360.0 / AnimationElementsNumber;
            List<Control> animationElements = new();

            for (int i = 0; i < AnimationElementsNumber; i++)
            {
                Control element = new() { Width = ElementWidth, Height = ElementHeight, Template = AnimationElementTemplate };
                // Element i starts at alpha opacityStep·i, so with 8 elements element 7 gets
                // Convert.ToByte(223.125) = 223; the storyboard overrides this once running.
                element.OpacityMask = new SolidColorBrush(
                        Color.FromArgb(Convert.ToByte(opacityStep * i),
                        0, 0, 0));

                TransformGroup transform = new();
                transform.Children.Add(new TranslateTransform(0, Radius));
                // Angle is 180 − i·stepAngle, negated when below 180: with 8 elements this yields
                // 180, −135, −90, −45, 0, 45, 90, 135.
                double angle = 180 - i * stepAngle;
                if (angle < 180)
                {
                    angle = -angle;
                }

                // The translation moves the element Radius below its own centre, and rotating
                // about that unshifted centre swings it onto a circle of that radius.
                transform.Children.Add(new RotateTransform(angle, ElementWidth / 2, ElementHeight / 2));
                element.RenderTransform = transform;

                animationElements.Add(element);
            }

            _animationElements = animationElements.ToArray();

            InitContentPanel();
            InitStoryboard();
        }

        private void InitContentPanel()
        {
            if (_contentPanel == null)
                return;

            _contentPanel.Children.Clear();

            if (_animationElements != null)
            {
                foreach (Control control in _animationElements)
                {
                    _contentPanel.Children.Add(control);
                }
            }
        }

        private void InitStoryboard()
        {
            _storyboard.Stop(this);
            _storyboard.Children.Clear();
            for (int i = 0; i < _animationElements.Length; i++)
            {
                // BeginTime zero starts every element's animation together; the phase offset comes
                // from the shifted key-frame values instead.
                ColorAnimationUsingKeyFrames storyboard = new() { BeginTime = new TimeSpan(0) };
                // colorShift i + 1 gives each element a different starting point in the same fade
                // sequence.
                InitColorAnimation(storyboard, i + 1);
                Storyboard.SetTarget(storyboard, _animationElements[i]);
                Storyboard.SetTargetProperty(storyboard, new PropertyPath(OpacityMaskPropertyPath));
                _storyboard.Children.Add(storyboard);
            }
        }

        private void InitColorAnimation(ColorAnimationUsingKeyFrames colorAnimation, int colorShift)
        {
            double opacityStep = 255.0 / _animationElements.Length;

            for (int i = 0; i < _animationElements.Length; i++)
            {
                // Key times split CirclingInterval milliseconds evenly using integer arithmetic:
                // 1000 ms and 3 elements give 0, 333 and 666 ms.
                KeyTime keyTime = KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(CirclingInterval * i / _animationElements.Length));
                // shiftedIndex stays in 1..N: with N = 8 and colorShift 8, i = 1 gives 9, wrapped
                // to 1.
                int shiftedIndex = i + colorShift;

                if (shiftedIndex > _animationElements.Length)
                    shiftedIndex -= _animationElements.Length;

                // Alpha is 255 − opacityStep·shiftedIndex, so shiftedIndex N is transparent and 1
                // most opaque; for N = 8, element 0 runs 223, 191, ..., 0 while element 7 starts
                // at 0 then jumps to 223.
                var colorAnimationFrame = new SplineColorKeyFrame(
                    Color.FromArgb(Convert.ToByte(opacityStep * _animationElements.Length - opacityStep * (shiftedIndex)),
                    0, 0, 0), keyTime);

                colorAnimation.KeyFrames.Add(colorAnimationFrame);
            }
        }

        private void Start()
        {
            Stop();
            // Cleared here because the elements about to be built use the current property values.
            IsParametersChanged = false;
            InitAnimationElements();
            // isControllable true lets Stop, Pause and Resume, called with this same containing
            // object, control the running storyboard.
            _storyboard.Begin(this, true);
        }

        private void Stop()
        {
            _storyboard.Stop(this);
            _contentPanel?.Children?.Clear();
            _storyboard.Children.Clear();
        }

        public double Radius
        {
            get => (double)GetValue(RadiusProperty);
            set => SetValue(RadiusProperty, value);
        }
        /// <summary>
        /// Like the other layout and timing properties, this is registered without a default, so it
        /// is 0 until a style or binding sets it; a change only flags IsParametersChanged and does
        /// not rebuild.
        /// </summary>
        public static readonly DependencyProperty RadiusProperty =
            DependencyProperty.Register("Radius", typeof(double), typeof(AnimatedLoading), new PropertyMetadata(new PropertyChangedCallback((d, e) => { (d as AnimatedLoading).IsParametersChanged = true; })));

        public double ElementWidth
        {
            get => (double)GetValue(ElementWidthProperty);
            set => SetValue(ElementWidthProperty, value);
        }
        public static readonly DependencyProperty ElementWidthProperty =
            DependencyProperty.Register("ElementWidth", typeof(double), typeof(AnimatedLoading), new PropertyMetadata(new PropertyChangedCallback((d, e) => { (d as AnimatedLoading).IsParametersChanged = true; })));

        public double ElementHeight
        {
            get => (double)GetValue(ElementHeightProperty);
            set => SetValue(ElementHeightProperty, value);
        }
        public static readonly DependencyProperty ElementHeightProperty =
            DependencyProperty.Register("ElementHeight", typeof(double), typeof(AnimatedLoading), new PropertyMetadata(new PropertyChangedCallback((d, e) => { (d as AnimatedLoading).IsParametersChanged = true; })));

        public int CirclingInterval
        {
            get => (int)GetValue(CirclingIntervalProperty);
            set => SetValue(CirclingIntervalProperty, value);
        }
        public static readonly DependencyProperty CirclingIntervalProperty =
            DependencyProperty.Register("CirclingInterval", typeof(int), typeof(AnimatedLoading), new PropertyMetadata(new PropertyChangedCallback((d, e) => { (d as AnimatedLoading).IsParametersChanged = true; })));

        /// <summary>
        /// With zero or less, InitAnimationElements builds no elements and the storyboard gets no
        /// children.
        /// </summary>
        public int AnimationElementsNumber
        {
            get => (int)GetValue(AnimationElementsNumberProperty);
            set => SetValue(AnimationElementsNumberProperty, value);
        }
        public static readonly DependencyProperty AnimationElementsNumberProperty =
            DependencyProperty.Register("AnimationElementsNumber", typeof(int), typeof(AnimatedLoading), new PropertyMetadata(new PropertyChangedCallback((d, e) => { (d as AnimatedLoading).IsParametersChanged = true; })));

        public ControlTemplate AnimationElementTemplate
        {
            get => (ControlTemplate)GetValue(AnimationElementTemplateProperty);
            set => SetValue(AnimationElementTemplateProperty, value);
        }
        public static readonly DependencyProperty AnimationElementTemplateProperty =
            DependencyProperty.Register("AnimationElementTemplate", typeof(ControlTemplate), typeof(AnimatedLoading), new PropertyMetadata(new PropertyChangedCallback((d, e) => { (d as AnimatedLoading).IsParametersChanged = true; })));

        /// <summary>
        /// Set by each layout property's change callback and reset by Start; nothing in this class
        /// reads it, so it only reports whether the shown ring predates the latest change.
        /// </summary>
        public bool IsParametersChanged
        {
            get => (bool)GetValue(IsParametersChangedProperty);
            set => SetValue(IsParametersChangedProperty, value);
        }
        public static readonly DependencyProperty IsParametersChangedProperty =
            DependencyProperty.Register("IsParametersChanged", typeof(bool), typeof(AnimatedLoading));

        public ModelCommand Command
        {
            get => (ModelCommand)GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }
        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command", typeof(ModelCommand), typeof(AnimatedLoading),
                    new PropertyMetadata(new PropertyChangedCallback((d, e) =>
                    {
                        // Moves the Executed handler from the old command to the new one, so a
                        // replaced command no longer drives this control.
                        var obj = d as AnimatedLoading;
                        var oldCommand = e.OldValue as ModelCommand;
                        if (oldCommand != null) oldCommand.Executed -= obj.Command_Executed;
                        var command = e.NewValue as ModelCommand;
                        if (command != null) command.Executed += obj.Command_Executed;
                    })));

        public enum CommandTypes { start, stop, pause, resume }

        private void Command_Executed(object sender, DoWorkEventArgs e)
        {
            // An enum argument is matched by its lowercase member name and a string argument
            // as-is, so both CommandTypes.pause and "pause" pause; anything else is ignored.
            switch (e.Argument is CommandTypes ? e.Argument?.ToString() : e.Argument as string)
            {
                case "start":
                    Start();
                    break;
                case "stop":
                    Stop();
                    break;
                case "pause":
                    // Pause and resume act on the running storyboard without rebuilding the
                    // elements.
                    _storyboard.Pause(this);
                    break;
                case "resume":
                    _storyboard.Resume(this);
                    break;
            }
        }
    }
}
