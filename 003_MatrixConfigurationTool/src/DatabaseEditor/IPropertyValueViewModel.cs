using System;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// Defines the interface for an object representing the value of a property on a database item.
    /// </summary>
    internal interface IPropertyValueViewModel : IDirtyTracker
    {
        /// <summary>
        /// An event that is fired when SetValue() is called.
        /// </summary>
        event EventHandler<object> Changed;

        /// <summary>
        /// The value of the property.
        /// </summary>
        object Value { get; }

        /// <summary>
        /// Sets the value of the property.
        /// </summary>
        /// <param name="value">The value of the property.</param>
        /// <returns>Whether the value changed.</returns>
        bool SetValue(object value);

        /// <summary>
        /// Clears the value of the property.
        /// </summary>
        /// <returns>Whether the value changed.</returns>
        bool ClearValue();
    }
}
