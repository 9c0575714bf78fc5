/*
 * A progress dialog whose Value rises on a timer while a submission or restore runs, with its
 * title chosen from a Headings value. The heading constructor sets the title, hooks the tick
 * handler and starts progress at once. The parameterless constructor does none of this, so its
 * timer has no handler attached. StartProgress resets Value to MinimumValue and starts the timer,
 * and StopProgress only pauses it.
 */
using Client.Base.Dialogs.AbstractLayer;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace eClaim.Dialogs
{
    /// <summary>
    /// Interaction logic for SubmissionProgressDialog.xaml
    /// </summary>
    public partial class SubmissionProgressDialog : AbstractDialog
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(nameof(Value),
                                                                                              typeof(int),
                                                                                              typeof(SubmissionProgressDialog),
                                                                                              new PropertyMetadata(1));

        private readonly Dictionary<Headings, string> _titles = new Dictionary<Headings, string>
        {
            { Headings.submission, "Submission progress..." },
            { Headings.restoring, "Restoring progress..." }
        };

        /// <summary>
        /// At 10 ms per tick, Value would go from 1 to 1000 in about ten seconds if every tick
        /// arrived on time.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer() { IsEnabled = false, Interval = new TimeSpan(0, 0, 0, 0, 10) };

        public SubmissionProgressDialog ()
        {
            InitializeComponent();
        }

        public SubmissionProgressDialog (Headings heading)
        {
            InitializeComponent();

            // Indexing throws KeyNotFoundException for any Headings value that has no entry in
            // _titles.
            Title = _titles[heading];
            _timer.Tick += (sender, e) => Value++;

            StartProgress();
        }

        public void StartProgress ()
        {
            // Resetting first means each call to StartProgress begins again from 1 instead of
            // resuming from the last value.
            Value = MinimumValue;
            _timer.Start();
        }

        public void StopProgress ()
        {
            _timer.Stop();
        }

        protected override void OnDiscard (object commandParameter) => Close();

        public int Value {
            get { return (int)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public int MaximumValue => 1000;

        public int MinimumValue => 1;

        public enum Headings
        {
            submission = 0,
            restoring = 1
        }
    }
}
