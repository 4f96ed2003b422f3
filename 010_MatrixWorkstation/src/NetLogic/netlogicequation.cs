/*
 * Immutable in-memory form of a named equation, holding its logic tree, conditions and outputs.
 * Evaluate runs the logic and records the outcome in IsActive, while Test runs it without changing
 * any state.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.NetLogic
{
    internal sealed class NetLogicEquation
    {
        /// <summary>
        /// Process-wide counter shared by all instances. Ids therefore start at 1 and are unique
        /// only within one run.
        /// </summary>
        private static int _id;

        public NetLogicEquation(
            string name,
            string comments,
            bool isEnabled,
            ILogicEquation logic,
            IEnumerable<NetLogicCondition> conditions,
            IEnumerable<Common.Db.NetLogicOutput> outputs)
        {
            Id = ++_id;
            Name = name;
            Comments = comments;
            IsEnabled = isEnabled;
            Outputs = outputs;
            Logic = logic;
            // Conditions are copied into a new list, and a null argument becomes an empty list.
            Conditions = new List<NetLogicCondition>(conditions ?? new NetLogicCondition[] { });
        }

        public int Id { get; }

        public string Name { get; }

        public string Comments { get; }

        public bool IsEnabled { get; }

        public ILogicEquation Logic { get; }

        public IEnumerable<Common.Db.NetLogicOutput> Outputs { get; }

        public IEnumerable<NetLogicCondition> Conditions { get; }

        /// <summary>
        /// Null until Evaluate first runs, then true or false from the last evaluation.
        /// </summary>
        public bool? IsActive { get; private set; }

        /// <summary>Evaluates the equation and updates the active state.</summary>
        /// <returns>The result of the evaluation.</returns>
        public bool Evaluate()
        {
            // Stores Test's result in IsActive and then compares it to true. Test never returns
            // null, so the stored value and the returned value always match.
            return (IsActive = Test()) == true;
        }

        /// <summary>Evaluates the equation without updating the active state.</summary>
        /// <returns>The result of the evaluation.</returns>
        public bool Test()
        {
            var result = Logic?.Content?.Evaluate();
            return result ?? false;
        }
    }
}
