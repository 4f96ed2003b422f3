/*
 * Exposes a single Run operation that takes an IMatrixDB instance.
 */
using Matrix.Common;

namespace Matrix.Common
{
    public interface IFileArchiver
    {
        void Run(IMatrixDB matrixDb);
    }
}
