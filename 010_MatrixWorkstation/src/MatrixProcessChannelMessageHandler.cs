/*
 * Maps command names to actions, compared case-insensitively, and runs the action named by the
 * first received argument; later arguments are ignored.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Collections.Generic;
    using System.Runtime.Remoting;
    using Matrix.Common;

    public sealed class MatrixProcessChannelMessageHandler : IMatrixProcessChannelMessageHandler
    {
        private Dictionary<string, Action> ActionMap { get; } = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);

        public void Add(string commandName, Action action)
        {
            // Adding a name that already exists replaces the earlier action.
            this.ActionMap.AddOrReplace(commandName, action);
        }

        public void Receive(string[] args)
        {
            // An empty array gives null and an unregistered name finds no action, so both cases do
            // nothing.
            var commandName = args.GetValueAtIndexOrDefault(0);

            if (commandName != null)
            {
                this.ActionMap.GetValueOrDefault(commandName)?.Invoke();
            }
        }
    }
}
