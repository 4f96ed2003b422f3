namespace Matrix.Common.Db
{
    /// <summary>A saved query of the history pane: its name and its SQL text. Equal by id.</summary>
    public sealed class HistoryQuery
    {
        /// <summary>A query not yet saved (Id 0).</summary>
        public HistoryQuery(string name, string query)
            : this(0, name, query)
        {
        }

        public HistoryQuery(int id, string name, string query)
        {
            Id = id;
            Name = name;
            Query = query;
        }

        public int Id { get; }

        public string Name { get; }

        public string Query { get; }

        public override bool Equals(object obj) => obj is HistoryQuery other && other.Id == Id;

        public override int GetHashCode() => Id;

        public static bool operator ==(HistoryQuery left, HistoryQuery right) => left?.Equals(right) ?? right is null;

        public static bool operator !=(HistoryQuery left, HistoryQuery right) => !(left == right);
    }

    /// <summary>The setting of a column of the history grid; the id is the field's name.</summary>
    public sealed class HistoryColumn
    {
        public HistoryColumn(string id, string name, int nameResourceId, int width, bool isVisible, int order)
        {
            Id = id;
            Name = name;
            NameResourceId = nameResourceId;
            Width = width;
            IsVisible = isVisible;
            Order = order;
        }

        public string Id { get; }

        public string Name { get; }

        public int NameResourceId { get; }

        /// <summary>The width in pixels; -2 sizes the column to its content.</summary>
        public int Width { get; }

        public bool IsVisible { get; }

        public int Order { get; }
    }

    /// <summary>A named value that the history database keeps.</summary>
    public sealed class HistoryParameter
    {
        public HistoryParameter(string key, string value)
        {
            Key = key;
            Value = value;
        }

        public string Key { get; }

        public string Value { get; }

        public static class Keys
        {
            /// <summary>The filter the history pane showed last, as SQL.</summary>
            public const string LastFilter = "LastFilter";
        }
    }
}
