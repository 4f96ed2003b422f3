namespace Matrix.ConfigurationTool
{
    using Matrix.Common;

    /// <summary>
    /// Understands the device/icon-type mapping and constructs <see cref="IconCreationParameters"/> from data types and
    /// screen icon controls while being able to set data types to <see cref="IconDecorator"/> (icon control).
    /// </summary>
    internal interface IIconDataContextProxy
    {
        /// <summary>
        /// Gets the icon and device creation parameters from the data context.
        /// </summary>
        /// <param name="dataContext">Data context of the icon editor.</param>
        /// <returns>Parameters that run the editor's screen facilities.</returns>
        IconCreationParameters GetCreationParameters(object dataContext);

        /// <summary>
        /// Sets the icon decorator properties from the specified data context.
        /// </summary>
        /// <param name="iconDecorator">Icon decorator to decorate.</param>
        /// <param name="dataContext">The data context that contains the properties.</param>
        void SetProperties(IconDecorator iconDecorator, object dataContext);
    }
}
