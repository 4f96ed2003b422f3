using System;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common.Db;

namespace Matrix.ConfigurationTool.DatabaseEditor
{
    /// <summary>
    /// One choice of a selection: a record's key and its name. Choices sort by name.
    /// </summary>
    internal sealed class SelectorViewModel : IComparable
    {
        public SelectorViewModel(int id, string name)
        {
            Id = id;
            Name = name;
        }

        public int Id { get; }

        public string Name { get; }

        public int CompareTo(object obj) => string.Compare(Name, (obj as SelectorViewModel)?.Name, StringComparison.CurrentCulture);

        public override string ToString() => Name;
    }

    internal static class SelectorViewModelExtensions
    {
        /// <summary>
        /// The choices that the rows of a query give, by the key field and the name field, in name
        /// order.
        /// </summary>
        public static IReadOnlyCollection<SelectorViewModel> GetSelectors(this IDatabase database, string sql, string idField, string nameField)
        {
            using (var records = database.GetRecordset(sql))
            {
                return records
                    .Select(record => new SelectorViewModel((int)record[idField], record[nameField]?.ToString()))
                    .OrderBy(selector => selector.Name)
                    .ToList();
            }
        }
    }
}
