/*
 * Builds a block of text from an output format: the header, then one line per configured field,
 * then the footer. Each value comes from an ITextOutputFieldValueReader, and subclasses override
 * the virtual header, footer, line start, line end and abbreviation flag to change the layout. By
 * default every line gets a translated label and ends with the environment's newline.
 */
using System.Linq;
using System.Text;
using Matrix.Common;

namespace Matrix.Workstation
{
    internal class TextOutputFormatter
    {
        /// <summary>
        /// By default there is no header, footer or line prefix, lines end with a newline, and
        /// lines are labelled rather than abbreviated.
        /// </summary>
        protected virtual string Header => string.Empty;
        protected virtual string Footer => string.Empty;
        protected virtual string StartLine => string.Empty;
        protected virtual string EndLine => System.Environment.NewLine;
        protected virtual bool IsAbbreviated => false;

        public string Generate(ITextOutputFieldValueReader fieldValueReader, Matrix.Common.Db.IOutputFormat outputFormat)
        {
            StringBuilder text = new StringBuilder(Header);

            // Each field's FieldType is cast to the enum, and fields keep the order they have in
            // the output format.
            foreach (Matrix.Common.Db.OutputFormatFieldType field in outputFormat.Fields.Select(f => f.FieldType).Cast<Matrix.Common.Db.OutputFormatFieldType>())
            {
                string value = fieldValueReader.GetValue(field, IsAbbreviated);

                if (!IsAbbreviated)
                {
                    value = AddFieldLabel(field, value);
                }

                // Every field produces a line, even when its value is empty, in which case the
                // line is just StartLine followed by EndLine.
                text.Append(StartLine).Append(value).Append(EndLine);
            }

            return text.Append(Footer).ToString();
        }

        /// <summary>
        /// Each template puts the value in place of %1; any field type not listed gives an empty
        /// string, so in labelled output that field's line holds no text.
        /// </summary>
        private static string AddFieldLabel(Matrix.Common.Db.OutputFormatFieldType field, string value)
        {
            switch (field)
            {
                case Matrix.Common.Db.OutputFormatFieldType.Action:
                    return "Action: %1".Translate(9940, value);
                case Matrix.Common.Db.OutputFormatFieldType.ActualTime:
                    return "Actual Time: %1".Translate(8325, value);
                case Matrix.Common.Db.OutputFormatFieldType.Facility:
                    return "Facility Code: %1".Translate(8329, value);
                case Matrix.Common.Db.OutputFormatFieldType.IdNumber:
                    return "Card Number: %1".Translate(8328, value);
                case Matrix.Common.Db.OutputFormatFieldType.IdTime:
                    return "Card Time: %1".Translate(8330, value);
                case Matrix.Common.Db.OutputFormatFieldType.SysNetwork:
                    return "Network: %1".Translate(5760, value);
                case Matrix.Common.Db.OutputFormatFieldType.SysNode:
                    return "Node: %1".Translate(8322, value);
                case Matrix.Common.Db.OutputFormatFieldType.SysDescription:
                    return "Description: %1".Translate(8324, value);
                case Matrix.Common.Db.OutputFormatFieldType.SysPointType:
                    return "Point Type: %1".Translate(8326, value);
                case Matrix.Common.Db.OutputFormatFieldType.SysStatus:
                    return "Status: %1".Translate(8327, value);
                case Matrix.Common.Db.OutputFormatFieldType.SysUserDef:
                    return "User Defined: %1".Translate(8337, value);
                case Matrix.Common.Db.OutputFormatFieldType.SysPoint:
                    return "Point: %1".Translate(8323, value);
                default:
                    return string.Empty;
            }
        }
    }
}
