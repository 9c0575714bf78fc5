/*
 * Declares the shared members a view model exposes: login and password strings, a selected SMO
 * Server, an untyped template key, and a read-only finish command.
 */
using Microsoft.SqlServer.Management.Smo;
using CustomElements.Commands;

namespace BackupManagerApp.ViewModels
{
    public interface IDataMultiplexer
    {
        string Login { get; set; }
        string Password { get; set; }
        Server SelectedServer { get; set; }
        object FlippingTemplateKey { get; set; }
        ModelCommand FinishCommand { get; }

    }

}
