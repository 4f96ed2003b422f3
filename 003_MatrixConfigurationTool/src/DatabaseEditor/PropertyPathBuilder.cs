/*
 * Builds binding paths for the editor columns by appending to one StringBuilder, so each call
 * changes the same builder it returns.
 */
using System.Text;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// Builds a property path in binding syntax: Begin("A").Index(2).Property("B") gives "A[2].B".
    /// </summary>
    internal sealed class PropertyPathBuilder
    {
        private readonly StringBuilder path;

        private PropertyPathBuilder(string property)
        {
            path = new StringBuilder(property);
        }

        /// <summary>
        /// This is the only way in, because the constructor is private.
        /// </summary>
        public static PropertyPathBuilder Begin(string property) => new PropertyPathBuilder(property);

        public PropertyPathBuilder Index(int index)
        {
            // No dot goes before the bracket: Begin("A").Index(2) gives "A[2]".
            path.Append('[').Append(index).Append(']');
            return this;
        }

        public PropertyPathBuilder Property(string property)
        {
            path.Append('.').Append(property);
            return this;
        }

        public override string ToString() => path.ToString();
    }
}
