/*
 * Root of a logic expression, yielding its content's result, or false when no content is set.
 */
namespace Matrix.Workstation.NetLogic
{
    internal sealed class LogicEquation : ILogicEquation
    {
        public ILogicComputable Content { get; set; }

        /// <summary>Evaluates logic equation content.</summary>
        public bool Evaluate()
        {
            return Content?.Evaluate() ?? false;
        }
    }
}
