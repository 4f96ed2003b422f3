/*
 * A WPF command that also has a display name and an awaitable ExecuteAsync taking an object
 * parameter.
 */
using System.Windows.Input;
using Matrix.Common;
using System.Threading.Tasks;

namespace Matrix.Workstation.ViewModels
{
    internal interface INamedCommand : ICommand
    {
        string Name { get; }
        Task ExecuteAsync(object parameter);
    }
}
