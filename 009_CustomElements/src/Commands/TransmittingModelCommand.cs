/*
 * Chains commands: executing this one forwards the stored TransmittedData to whatever command
 * NextCommand holds, so one command can feed a value into another.
 */
using System.Windows;

namespace CustomElements.Commands
{
    public class TransmittingModelCommand : LabeledModelCommand
    {
        public static readonly DependencyProperty NextCommandProperty = DependencyProperty.Register("NextCommand", typeof(ModelCommand), typeof(TransmittingModelCommand));
        public static readonly DependencyProperty TransmittedDataProperty = DependencyProperty.Register("TransmittedData", typeof(object), typeof(TransmittingModelCommand));

        public TransmittingModelCommand()
        {
            Executed += (sender, e) =>
            {
                // The handler is attached once, in the constructor. When NextCommand is null,
                // nothing happens. The argument passed on is always TransmittedData, never
                // anything taken from this command's own event args.
                NextCommand?.Execute(TransmittedData);
            };
        }

        public ModelCommand NextCommand
        {
            get => (ModelCommand)GetValue(NextCommandProperty);
            set => SetValue(NextCommandProperty, value);
        }

        public object TransmittedData
        {
            get => GetValue(TransmittedDataProperty);
            set => SetValue(TransmittedDataProperty, value);
        }
    }
}
