/*
 * Keeps a list of label filter commands in line with the label counts from the client service. The
 * constructor wires RefreshCommand to Refresh and runs it once. Refresh fetches the counts on a
 * worker task and applies them on the dispatcher: it removes commands whose label is gone, adds
 * new ones wired to the main view model's handler, and relabels each one as "Name (count)". On the
 * first fill it selects the "All" command.
 */
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Client.Base.Models.AbstractLayer;
using CustomElements.Commands;
using TxTemplateLibrary.ServiceReference.TxLibrary;
using TxTemplateLibrary.ViewModels;

namespace TxTemplateLibrary.Models
{
    public class ModuleCommandsModel : AbstractServiceModel
    {
        private readonly MainViewModel _mainViewModel;

        public ModelCommand RefreshCommand { get; } = new ModelCommand();
        public ObservableCollection<TxLabelModelCommand> LabelCommands { get; } = new ObservableCollection<TxLabelModelCommand>();
        public static string AppName { get; } = "TX Forms Library";

        public ModuleCommandsModel(MainViewModel mainViewModel)
        {
            _mainViewModel = mainViewModel;
            // The discard starts Refresh without awaiting it, so Executed returns before the
            // counts arrive.
            RefreshCommand.Executed += (sender, e) => { _ = Refresh(); };
            RefreshCommand.Execute(null);
        }

        public override async Task Refresh()
        {
            var task = new Task(() =>
            {
                var labelCounts = ClientService.GetLabelCounts(out var errorMessage);
                // With no Dispatcher the fetched counts are dropped; the counts array is passed in
                // as the delegate's argument.
                Dispatcher?.BeginInvoke(new Action<LabelCountModel[]>(allCounts =>
                {
                    _mainViewModel.ExistsConnection = string.IsNullOrEmpty(errorMessage);
                    // Captured before any change, so only the very first fill selects a default
                    // command.
                    var first = !LabelCommands.Any();
                    foreach (var command in LabelCommands.Where(c => allCounts.All(l => l.Id != c.Id)).ToArray())
                    {
                        // Unsubscribing before removal stops a dropped command from still calling
                        // the main view model.
                        command.Executed -= _mainViewModel.ValueCommandExecuted;
                        LabelCommands.Remove(command);
                    }
                    foreach (var label in allCounts.Where(l => LabelCommands.All(c => c.Id != l.Id)).ToArray())
                    {
                        var command = new TxLabelModelCommand()
                        {
                            Id = label.Id,
                            Name = label.Name,
                            Label = label.Name,
                            Order = label.Name.ToLower() == "all" ? 1 : 2
                        };
                        LabelCommands.Add(command);
                        command.Executed += _mainViewModel.ValueCommandExecuted;
                    }
                    foreach (var command in LabelCommands)
                    {
                        var lbl = allCounts.FirstOrDefault(c => c.Id == command.Id);
                        if (lbl != null)
                            command.Name = lbl.Name;
                        // For example, a label "Labs" with count 4 shows "Labs (4)".
                        command.Label = $"{command.Name} ({lbl?.Count ?? -1})";
                    }
                    // This match is case-sensitive "All", unlike the case-insensitive check used
                    // for Order.
                    if (first) CurrentCommand = LabelCommands.FirstOrDefault(c => c.Name == "All");
                    // The error is shown after the list update, so the connection flag and labels
                    // are still refreshed.
                    if (!string.IsNullOrEmpty(errorMessage))
                        Resources.CommonData.ErrorMessage(errorMessage);
                }), labelCounts);
            });
            task.Start();
            await task;
        }
    }

    public class TxLabelModelCommand : LabeledModelCommand
    {
        public int Id { get; set; }
        public int Order { get; set; } = 99;
    }
}
