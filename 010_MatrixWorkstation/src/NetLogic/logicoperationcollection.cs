/*
 * Holds an ordered chain of operations and evaluates it left to right, with And-runs grouped and
 * the runs joined by Or. Operations are appended through Add and enumerated in insertion order.
 */
using System.Collections;
using System.Collections.Generic;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class LogicOperationCollection : ILogicOperationCollection
    {
        private List<ILogicOperation> Operations { get; } = new List<ILogicOperation>();

        public bool Evaluate()
        {
            // True when there are no operations, otherwise start with the first left condition
            var result = Operations.Count == 0 || Operations[0].LeftCondition.Evaluate();

            // Only the first operation's LeftCondition is read; each operation's RightCondition
            // supplies the next operand, so the chain reads A op B op C.
            foreach (var operation in Operations)
            {
                if (operation.Operator == LogicOperator.And)
                {
                    // `&=` does not short-circuit, so the right condition is evaluated even when
                    // result is already false.
                    result &= operation.RightCondition.Evaluate();
                }
                else
                {
                    // An Or closes the current And-run: if that run is true the whole chain is
                    // true, otherwise evaluation restarts from the right operand. For A And B Or C
                    // with A true and B false, result becomes false and then takes C's value.
                    if (result)
                    {
                        return true;
                    }

                    result = operation.RightCondition.Evaluate();
                }
            }

            return result;
        }

        public void Add(ILogicOperation operation)
        {
            Operations.Add(operation);
        }

        public IEnumerator<ILogicOperation> GetEnumerator()
        {
            return Operations.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
