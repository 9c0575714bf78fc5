using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using CustomElements.Commands;

namespace Client.Base.Models.AbstractLayer
{
    /// <summary>
    /// The command bar of a module: its page commands and system commands, with the selected one.
    /// </summary>
    public abstract class AbstractServiceModel : DependencyObject, INotifyPropertyChanged
    {
        private LabeledModelCommand _currentCommand;
        private LabeledModelCommand _currentSystemCommand;

        public event PropertyChangedEventHandler PropertyChanged;

        public ObservableCollection<LabeledModelCommand> Commands { get; } = new ObservableCollection<LabeledModelCommand>();

        public ObservableCollection<IconModelCommand> SystemCommands { get; } = new ObservableCollection<IconModelCommand>();

        /// <summary>
        /// The module's "create new" commands (a new document of each kind), shown by the shell beside the page commands.
        /// </summary>
        public ObservableCollection<LabeledModelCommand> CreateCommands { get; } = new ObservableCollection<LabeledModelCommand>();

        /// <summary>
        /// Selecting a command executes it, with its Label as the argument.
        /// </summary>
        public LabeledModelCommand CurrentCommand
        {
            get => _currentCommand;
            set
            {
                if (_currentCommand == value) return;
                _currentCommand = value;
                OnPropertyChanged();
                value?.Execute(value.Label);
            }
        }

        public LabeledModelCommand CurrentSystemCommand
        {
            get => _currentSystemCommand;
            set
            {
                if (_currentSystemCommand == value) return;
                _currentSystemCommand = value;
                OnPropertyChanged();
                value?.Execute(value.Label);
            }
        }

        public virtual Task Refresh() => Task.FromResult(0);

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
