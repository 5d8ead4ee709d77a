using System;
using System.Collections.Generic;
using Common.Commands;
using Xunit;

namespace VideoConverter.Tests.QuavaLia
{
    public class DelegateCommandTests
    {
        private int _saved;

        private void SaveProject()
        {
            _saved++;
        }

        private static List<string> ExecuteAndRecordStarts(DelegateCommand command)
        {
            var started = new List<string>();
            EventHandler<CommandExecutionStartedEventArgs> handler = (sender, e) =>
            {
                if (sender == command) started.Add(e.CommandName);
            };
            DelegateCommand.CommandExecutionStarted += handler;
            try
            {
                command.Execute(null);
            }
            finally
            {
                DelegateCommand.CommandExecutionStarted -= handler;
            }
            return started;
        }

        [Fact]
        public void Execute_AnnouncesTheCommandByNameAndRunsIt()
        {
            var started = ExecuteAndRecordStarts(new DelegateCommand(SaveProject));

            Assert.Equal(new[] { "SaveProject" }, started);
            Assert.Equal(1, _saved);
        }

        [Fact]
        public void CanExecute_FollowsTheFunctionAndBlocksExecution()
        {
            var allowed = false;
            var command = new DelegateCommand(SaveProject, () => allowed);

            Assert.False(command.CanExecute(null));
            Assert.Empty(ExecuteAndRecordStarts(command));
            Assert.Equal(0, _saved);

            allowed = true;

            Assert.True(command.CanExecute(null));
            Assert.Equal(new[] { "SaveProject" }, ExecuteAndRecordStarts(command));
            Assert.Equal(1, _saved);
        }
    }
}
