using System;
using Infragistics.Collections;

namespace Matrix.ConfigurationTool
{
    internal static class ObservableCollectionExtendedExtensions
    {
        /// <summary>
        /// Holds back the collection's change notices until the result is disposed, which gives
        /// one notice for all the changes.
        /// </summary>
        public static IDisposable Batch<T>(this ObservableCollectionExtended<T> collection)
        {
            collection.BeginUpdate();
            return new Update(collection.EndUpdate);
        }

        private sealed class Update : IDisposable
        {
            private readonly Action end;

            public Update(Action end)
            {
                this.end = end;
            }

            public void Dispose() => end();
        }
    }
}
