/*
 * Given a data context, returns icon creation parameters and creates an icon binding with a
 * decorator.
 */
namespace Matrix.Workstation.Views
{
    internal interface IIconBindingFactory
    {
        IconCreationParameters GetCreationParameters(object dataContext);
        IIconBinding Create(object dataContext, IconDecorator decorator);
    }
}
