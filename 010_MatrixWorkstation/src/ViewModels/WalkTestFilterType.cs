/*
 * Comparison kinds for walk test filters. Only the inclusive bounds, LessOrEqual and
 * GreaterOrEqual, are offered.
 */
namespace Matrix.Workstation.ViewModels
{
    
    public enum WalkTestFilterType
    {
        Equal,
        NotEqual,
        Contains,
        LessOrEqual,
        GreaterOrEqual
    }
}
