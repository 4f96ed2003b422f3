/*
 * Routes the command's Execute to a parameterless abstract Execute and drops the parameter.
 */
namespace Matrix.Workstation.ViewModels
{
    internal abstract class MenuItemViewModel : MenuItemBaseViewModel
    {
        protected MenuItemViewModel(string name) : base(name) { }

        public override void Execute(object parameter)
        {
            Execute();
        }

        protected abstract void Execute();
    }
}
