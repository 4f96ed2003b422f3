// Stand-in: the commands that the native kernel's NFN property service offers for a tree item of
// the panel network. With no panel, they are what a test hands in.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Common
{
    /// <summary>One command of a tree item's command set.</summary>
    public sealed class NfnCommand
    {
        public string Id { get; set; }

        public string DeviceId { get; set; }

        public string Text { get; set; }

        /// <summary>The question asked before the command is sent; empty sends it at once.</summary>
        public string ConfirmationText { get; set; }
    }

    /// <summary>The commands of one command set.</summary>
    public sealed class NfnCommandCollection : IEnumerable<NfnCommand>
    {
        private readonly List<NfnCommand> commands;

        public NfnCommandCollection(IEnumerable<NfnCommand> commands)
        {
            this.commands = commands.ToList();
        }

        public IEnumerator<NfnCommand> GetEnumerator() => commands.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
