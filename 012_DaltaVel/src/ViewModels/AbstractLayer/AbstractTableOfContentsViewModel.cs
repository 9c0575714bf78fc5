/*
 * Base for table-of-contents view models whose add and edit commands pass the command argument on
 * to the overridable OnAdd and OnEdit hooks. It also detaches the add command's enabled state from
 * any binding.
 */
using System.ComponentModel;
using System.Windows;

using Client.Base.ViewModels.AbstractLayer;
using Client.Base.ViewModels;
using System.Windows.Threading;
using Client.Base.Models;
using Veldenia.Models;
using DaltaVel.Resources;
using System.Data.Entity.Core.Objects;
using CustomElements.Commands;
using System.Windows.Data;
using System.Windows.Controls;
using System.Data.Entity.Validation;
using DaltaVel.ViewModels;
using BroadcastServiceLib;

namespace DaltaVel.ViewModels.AbstractLayer
{
    public abstract class AbstractTableOfContentsViewModel : TableOfContentsViewModel
    {
        protected AbstractTableOfContentsViewModel(Window ownerWindow, ITableOfContentViewModelManager tableOfContentViewModelViewManager) : base(ownerWindow, tableOfContentViewModelViewManager)
        {
            // From here on, the add command's IsEnabled no longer follows any binding set on it.
            BindingOperations.ClearBinding(AddCommand, ModelCommand.IsEnabledProperty);
        }

        protected override void AddCommandHandler(object sender, DoWorkEventArgs e)
        {
            this.OnAdd(e.Argument);
        }
        protected override void EditCommand_Execute(object sender, DoWorkEventArgs e)
        {
            OnEdit(e.Argument);
        }
    }
}
