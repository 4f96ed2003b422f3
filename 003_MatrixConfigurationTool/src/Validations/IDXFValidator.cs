namespace Matrix.ConfigurationTool.Validations
{
    /// <summary>
    /// Defines the interface implemented by DXF Validators.
    /// </summary>
    internal interface IDXFValidator
    {
        /// <summary>
        /// Validates the DXF.
        /// </summary>
        /// <returns>Whether the DXF is valid.</returns>
        bool ValidateDXF();
    }
}
