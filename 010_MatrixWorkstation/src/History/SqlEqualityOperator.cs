/*
 * Lists the comparison operators used to build history query conditions.
 */
namespace Matrix.Workstation.History
{
    
    public enum SqlEqualityOperator
    {
        Equal,
        Contains,
        Less,
        LessOrEqual,
        Greater,
        GreaterOrEqual
    }
}
