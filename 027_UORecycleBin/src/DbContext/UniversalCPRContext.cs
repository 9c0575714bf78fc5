/*
 * Opens the UniversalCPR context on the selected database's connection string. It can also defer
 * disposal, or a caller's action, to a background task that waits until the connection no longer
 * reports Open.
 */
using System;
using System.Data;
using System.Threading.Tasks;
using Veldenia.Models;
using UO_Recycle_Bin.Resources;

namespace UO_Recycle_Bin.DbContext;

public class UniversalCPRContext : UniversalCPR
{
    private bool Disposing { get; set; }

    /// <summary>
    /// Passes null to the base constructor when no database description is selected.
    /// </summary>
    public UniversalCPRContext()
        : base(CommonData.SelectedDbDescription?.ConnectionString)
    {
    }

    public void DisposeAfterOperation()
    {
        Disposing = true;
        var task = new Task(() =>
        {
            try
            {
                // While the connection stays Open, a new task is started by calling this method
                // again, so polling repeats until another state is seen. Exceptions are swallowed.
                if (Database.Connection.State == ConnectionState.Open)
                    DisposeAfterOperation();
                else
                    Dispose();
            }
            catch
            {
                // ignored
            }


        });
        task.Start();
    }

    public Task ExecuteAfterOperation(Action action)
    {
        Disposing = true;
        var task = new Task(() =>
        {
            // Spins without delay on the task's thread. The returned task completes only after the
            // action has run.
            do
            {
            } while (Database.Connection.State == ConnectionState.Open);

            action.Invoke();
        });
        task.Start();
        return task;
    }
}
