namespace Matrix.ConfigurationTool
{
    /// <summary>
    /// A pairing of a legacy item and it's converted item.
    /// </summary>
    /// <typeparam name="T">The legacy item type</typeparam>
    internal class ImportConversion<T>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ImportConversion{T}"/> class.
        /// </summary>
        /// <param name="legacy">The legacy.</param>
        /// <param name="new">The new.</param>
        public ImportConversion(T legacy, T @new)
        {
            // Both values are kept as given; nulls are not checked.
            Legacy = legacy;
            New = @new;
        }

        /// <summary>
        /// Gets the legacy item.
        /// </summary>
        public T Legacy { get; }

        /// <summary>
        /// Gets the converted item.
        /// </summary>
        public T New { get; }
    }
}
