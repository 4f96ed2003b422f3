/*
 * Returns the text for one output format field, abbreviated if asked.
 */
using Matrix.Common.Db;

namespace Matrix.Workstation
{
    internal interface ITextOutputFieldValueReader
    {
        string GetValue(OutputFormatFieldType field, bool abbreviate);
    }
}
