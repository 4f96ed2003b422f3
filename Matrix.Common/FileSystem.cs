using System.IO;
using System.Linq;

namespace Matrix.Common
{
    /// <summary>
    /// Path helpers that need no file system instance.
    /// </summary>
    public static class FileSystem
    {
        /// <summary>
        /// Joins the parts in order; a rooted part starts the path again, as Path.Combine does.
        /// </summary>
        public static string CombinePaths(this string path, params string[] paths)
        {
            return paths.Aggregate(path, Path.Combine);
        }
    }
}
