/*
 * Holds the string tokens for relative date ranges in history queries: today, yesterday, this
 * month, last month and last days.
 */
namespace Matrix.Workstation.History
{
    internal static class DynamicSqlKeyword
    {
        internal const string Today = "TODAY";
        internal const string Yesterday = "YESTERDAY";
        internal const string ThisMonth = "MONTH";
        internal const string LastMonth = "LASTMONTH";
        internal const string LastDays = "LAST";
    }
}
