/*
 * Immutable pair of an integer restore id and a string of data for a restored icon.
 */
namespace Matrix.ConfigurationTool
{
    internal sealed class IconRestoredEventArgs
    {
        public IconRestoredEventArgs(int    restoreId,
                                     string data)
        {
            RestoreId = restoreId;
            Data      = data;
        }

        public int RestoreId { get; }

        public string Data { get; }
    }
}
