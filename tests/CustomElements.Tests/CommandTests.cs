/*
 * Checks the commands in CustomElements.Commands. Execute raises Executed with the command as
 * sender and the parameter as DoWorkEventArgs.Argument, and IsEnabled changes CanExecute but does
 * not stop Execute. A transmitting command passes its TransmittedData, not its own parameter, to
 * NextCommand.
 */
using System.Collections.Generic;
using System.ComponentModel;
using CustomElements.Commands;
using Xunit;

namespace CustomElements.Tests
{
    public class CommandTests
    {
        [Fact]
        public void Execute_RaisesExecutedWithTheParameterAsArgument()
        {
            var command = new NamedModelCommand { Name = "Save" };
            object sender = null;
            DoWorkEventArgs args = null;
            command.Executed += (s, e) => { sender = s; args = e; };

            command.Execute("itself");

            Assert.Same(command, sender);
            Assert.Equal("itself", args.Argument);
        }

        [Fact]
        public void DisabledCommand_IsRefusedToControlsButRunsFromCode()
        {
            // CanExecuteChanged comes from the IsEnabled change callback, which Mono's WindowsBase
            // doesn't call, so it isn't checked here.
            var command = new ModelCommand();
            var runs = 0;
            command.Executed += (s, e) => runs++;

            command.IsEnabled = false;
            // Execute runs even while the command is disabled; only CanExecute reports false.
            command.Execute(null);

            Assert.Equal(1, runs);
            Assert.False(command.CanExecute(null));

            command.IsEnabled = true;
            Assert.True(command.CanExecute(null));
        }

        [Fact]
        public void TransmittingCommand_PassesItsDataToTheNextCommand()
        {
            var received = new List<object>();
            var next = new ModelCommand();
            next.Executed += (s, e) => received.Add(e.Argument);
            var command = new TransmittingModelCommand { NextCommand = next, TransmittedData = 42 };

            // The next command receives 42 exactly once, and the string given to Execute is not
            // passed on.
            command.Execute("own parameter");

            Assert.Equal(new object[] { 42 }, received);
        }
    }
}
