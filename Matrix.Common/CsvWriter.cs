using System;
using System.IO;
using System.Text;

namespace Matrix.Common
{
    /// <summary>
    /// Writes a comma-separated file row by row: AddValue adds a field to the row, NewLine ends it.
    /// A field that holds a comma, a quote or a line break is quoted, its quotes doubled.
    /// </summary>
    public sealed class CsvWriter : IDisposable
    {
        private readonly StreamWriter writer;
        private bool isRowStarted;

        public CsvWriter(string path)
        {
            writer = new StreamWriter(path, false, Encoding.UTF8);
        }

        public CsvWriter AddValue(string value)
        {
            if (isRowStarted)
                writer.Write(',');
            value = value ?? string.Empty;
            writer.Write(value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? value : "\"" + value.Replace("\"", "\"\"") + "\"");
            isRowStarted = true;
            return this;
        }

        public CsvWriter NewLine()
        {
            writer.WriteLine();
            isRowStarted = false;
            return this;
        }

        public void Dispose()
        {
            writer.Dispose();
        }
    }
}
