/*
 * Immutable result of one import from a named source. By default it reports success, with a null
 * error and null adviser event list unless the caller passes them.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.DataImport
{
    internal sealed class DataImportResult
    {
        public DataImportResult(
            string source,
            bool isSuccess = true,
            List<string> adviserEventDesc=null,
            string error = null)
        {
            Source = source;
            IsSuccess = isSuccess;
            Error = error;
            AdviserEventsDesc = adviserEventDesc;
        }

        public string Source { get; }
        public bool IsSuccess { get; }
        public string Error { get; }
        public List<string> AdviserEventsDesc { get; }
    }
}
