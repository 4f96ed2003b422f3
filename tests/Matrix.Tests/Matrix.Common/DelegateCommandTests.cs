using System.Windows.Input;
using Matrix.Common;
using Xunit;

namespace Matrix.Tests.Common
{
    public sealed class DelegateCommandTests
    {
        [Fact]
        public void ValueTypeCommandTakesNullAndTextParameters()
        {
            var received = -1;
            ICommand command = new DelegateCommand<int>(value => received = value, value => value < 100);

            command.Execute(null);
            Assert.Equal(0, received);
            command.Execute("42");
            Assert.Equal(42, received);
            Assert.False(command.CanExecute(100));
        }

        [Fact]
        public void CommandFollowsItsPredicateWhenRaised()
        {
            var enabled = false;
            var command = new DelegateCommand(() => { }, () => enabled);
            var raised = 0;
            command.CanExecuteChanged += (sender, e) => raised++;

            enabled = true;
            command.RaiseCanExecuteChanged();

            Assert.Equal(1, raised);
            Assert.True(command.CanExecute(null));
        }
    }
}
