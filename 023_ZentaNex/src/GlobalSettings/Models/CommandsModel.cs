/*
 * Builds the settings service commands: a Users entry only when user management is enabled, then a
 * Default module entry, each labeled with an Operations value.
 */
using Client.Base.Models.AbstractLayer;
using CustomElements.Commands;
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using ZentaNex.Resources;

namespace ZentaNex.GlobalSettings.Models;

public class CommandsModel : AbstractServiceModel
{
    public ModelCommand RefreshCommand { get; } = new();
    public CommandsModel()
    {
        RefreshCommand.Executed += (object sender, DoWorkEventArgs e) => Refresh();
        if (CommonData.IsEnabledUserManagement)
            Commands.Add(new LabeledModelCommand { Name = "Users", Label = Operations.Users });
        Commands.Add(new LabeledModelCommand { Name = "Default module", Label = Operations.DefaultModule });
        RefreshCommand.Execute(null);
    }

    public override async Task Refresh()
    {
        // Refresh starts and awaits an empty task, so the refresh run at construction does no
        // work.
        Task task = new(() => { });
        task.Start();
        await task;
    }
    
    public enum Operations
    {
        Users
        ,DefaultModule
    }
}
