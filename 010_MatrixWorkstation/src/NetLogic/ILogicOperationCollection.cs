using System.Collections.Generic;

namespace Matrix.Workstation.NetLogic
{
    /// <summary>
    ///     Defines the contract for a chain of logic operations read left to right.
    /// </summary>
    internal interface ILogicOperationCollection : ILogicComputable, IEnumerable<ILogicOperation>
    {
    }
}
