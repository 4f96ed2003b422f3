/*
 * Supplies fixed sample values for output format fields, so a text output format can be previewed
 * without a real event; only the user-defined trouble text comes from the caller.
 */
using Matrix.Common;
using System;
using System.Globalization;

namespace Matrix.Workstation
{
    internal sealed class SampleFieldValueReader : ITextOutputFieldValueReader
    {
        public SampleFieldValueReader(string userDefinedTroubleText)
        {
            UserDefinedTroubleText = userDefinedTroubleText;
        }

        private string UserDefinedTroubleText { get; }

        public string GetValue(Matrix.Common.Db.OutputFormatFieldType field, bool abbreviated)
        {
            // The abbreviated flag is ignored and each field gets the same sample either way;
            // fields not listed, such as Facility, IdNumber and IdTime, return an empty string.
            switch (field)
            {
                case Matrix.Common.Db.OutputFormatFieldType.ActualTime:
                    return DateTime.Now.ToString(CultureInfo.CurrentCulture);
                case Matrix.Common.Db.OutputFormatFieldType.Action:
                    // %1 is filled with the translated user name and %2 with a fixed IP address
                    // string.
                    return "ACKed by %1 on %2".Translate(6785, "Admin".Translate(2960), "127.0.1.1");
                case Matrix.Common.Db.OutputFormatFieldType.SysDescription:
                    return "Fault Condition".Translate(2274);
                case Matrix.Common.Db.OutputFormatFieldType.SysNetwork:
                    return "Network".Translate(2456);
                case Matrix.Common.Db.OutputFormatFieldType.SysNode:
                    // The node sample is a fixed string that is not translated.
                    return "100.100.100.100 NFN";
                case Matrix.Common.Db.OutputFormatFieldType.SysStatus:
                    return "Fault Condition".Translate(2274);
                case Matrix.Common.Db.OutputFormatFieldType.SysUserDef:
                    return UserDefinedTroubleText;
                case Matrix.Common.Db.OutputFormatFieldType.SysPointType:
                    return "Gateway".Translate(2206);
                case Matrix.Common.Db.OutputFormatFieldType.SysPoint:
                    return "Point".Translate(2206);
                default:
                    return string.Empty;
            }
        }
    }
}
