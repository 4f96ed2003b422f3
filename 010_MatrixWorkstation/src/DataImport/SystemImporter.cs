/*
 * Runs a given importer with the shared status reporter, but only if the system mutex can be taken
 * without waiting; otherwise it returns false at once. The mutex is released in finally, so an
 * exception from the importer still frees it before propagating.
 */
using Matrix.Common;

namespace Matrix.Workstation.DataImport
{
    internal sealed class SystemImporter
    {
        public SystemImporter(MatrixSystemMutex matrixSystemMutex, IImportStatusReporter importStatusReporter)
        {
            MatrixSystemMutex = matrixSystemMutex;
            ImportStatusReporter = importStatusReporter;
        }

        private MatrixSystemMutex MatrixSystemMutex { get; }

        private IImportStatusReporter ImportStatusReporter { get; }

        public bool Import(ISystemImporter fileImporter)
        {
            bool result;
            if (MatrixSystemMutex.Try())
            {
                try
                {
                    result = fileImporter.Import(ImportStatusReporter);
                }
                finally
                {
                    MatrixSystemMutex.Release();
                }
            }
            else
            {
                return false;
            }
            return result;
        }
    }
}
