/*
 * Wraps one computable expression as a group whose result can be inverted.
 */
namespace Matrix.Workstation.NetLogic
{
    internal sealed class LogicComputableGroup : ILogicComputableGroup
    {
        public bool IsInverted { get; set; }

        public ILogicComputable Content { get; set; }

        public bool Evaluate()
        {
            // Equivalent to Content XOR IsInverted: content true with IsInverted true gives false.
            return !(Content.Evaluate() == IsInverted);
        }
    }
}
