/*
 * Something that evaluates to a single true or false result.
 */
namespace Matrix.Workstation.NetLogic
{
    internal interface ILogicComputable
    {
        bool Evaluate();
    }
}
