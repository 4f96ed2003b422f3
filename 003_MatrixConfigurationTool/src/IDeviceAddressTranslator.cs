namespace Matrix.ConfigurationTool
{
    using System;

    /// <summary>
    /// Converts a "Card,Loop,Device" address to a string address.
    /// </summary>
    internal interface IDeviceAddressTranslator
    {
        /// <summary>
        /// Translates a domain point into a printable string representation.
        /// </summary>
        /// <param name="point">Point in a standard Matrix format [A.L.DDD].</param>
        /// <returns>String representation in the correct user format.</returns>
        string Translate(string point);
    }
}
