// Stand-in (tests only) for PresentationFramework's DataGridLength: the members that code run by
// the tests names (a grid column's width).
namespace System.Windows.Controls
{
    public enum DataGridLengthUnitType
    {
        Auto,
        Pixel,
        SizeToCells,
        SizeToHeader,
        Star
    }

    public struct DataGridLength
    {
        public DataGridLength(double value, DataGridLengthUnitType type)
        {
            Value = value;
            UnitType = type;
        }

        public static DataGridLength Auto => new DataGridLength(1, DataGridLengthUnitType.Auto);

        public static implicit operator DataGridLength(double value) => new DataGridLength(value, DataGridLengthUnitType.Pixel);

        public static bool operator ==(DataGridLength a, DataGridLength b) => a.UnitType == b.UnitType && a.Value == b.Value;

        public static bool operator !=(DataGridLength a, DataGridLength b) => !(a == b);

        public double Value { get; }

        public DataGridLengthUnitType UnitType { get; }
    }
}
