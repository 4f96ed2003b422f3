// Stand-in for WindowsPrinter, the suite's raw-text printer over the Windows print spooler (a
// device): nothing reaches a printer; each document, from BeginPrint to EndPrint, is recorded with
// the printer's name and the text printed, and Printed hands them to a test.
using System;
using System.Collections.Generic;

namespace Matrix.Common
{
    /// <summary>
    /// A document sent to a printer: its printer, its name and the texts printed, in order.
    /// </summary>
    public sealed class PrintedDocument
    {
        internal PrintedDocument(string printerName, string name)
        {
            PrinterName = printerName;
            Name = name;
        }

        public string PrinterName { get; }

        public string Name { get; }

        public List<string> Texts { get; } = new List<string>();
    }

    public sealed class WindowsPrinter : IDisposable
    {
        private static readonly List<PrintedDocument> printed = new List<PrintedDocument>();

        private PrintedDocument document;

        public WindowsPrinter(string printerName)
        {
            PrinterName = printerName;
        }

        public string PrinterName { get; }

        /// <summary>
        /// Every document that any printer ended, oldest first.
        /// </summary>
        public static IReadOnlyList<PrintedDocument> Printed
        {
            get
            {
                lock (printed)
                    return printed.ToArray();
            }
        }

        public void BeginPrint(string documentName)
        {
            document = new PrintedDocument(PrinterName, documentName);
        }

        public void Print(string text)
        {
            document?.Texts.Add(text);
        }

        /// <summary>
        /// Ends the document begun; nothing is recorded for a document without one.
        /// </summary>
        public void EndPrint()
        {
            if (document == null)
                return;
            lock (printed)
                printed.Add(document);
            document = null;
        }

        public void Dispose()
        {
            EndPrint();
        }
    }
}
