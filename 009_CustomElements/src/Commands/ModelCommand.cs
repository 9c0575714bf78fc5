using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;

namespace CustomElements.Commands
{
    /// <summary>
    /// Bindable command for view models: Execute raises Executed with the parameter as e.Argument.
    /// IsEnabled only tells the bound controls (CanExecute); code may still execute a disabled command.
    /// </summary>
    public class ModelCommand : DependencyObject, ICommand
    {
        public static readonly DependencyProperty IsEnabledProperty = DependencyProperty.Register("IsEnabled", typeof(bool), typeof(ModelCommand), new PropertyMetadata(true, (d, e) =>
        {
            (d as ModelCommand).CanExecuteChanged?.Invoke(d, EventArgs.Empty);
        }));

        public bool IsEnabled
        {
            get => (bool)GetValue(IsEnabledProperty);
            set => SetValue(IsEnabledProperty, value);
        }

        public event DoWorkEventHandler Executed;

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => IsEnabled;

        public void Execute(object parameter)
        {
            Executed?.Invoke(this, new DoWorkEventArgs(parameter));
        }

        public BindingExpressionBase SetBinding(DependencyProperty dp, BindingBase binding)
        {
            return BindingOperations.SetBinding(this, dp, binding);
        }
    }
}
