/*
 * Immutable description of one device command: its display name, the request type it sends, and a
 * confirmation flag.
 */
namespace Matrix.Workstation.IxdaRen
{
    internal sealed class IxdaRenCommand
    {
        public IxdaRenCommand(string name, IxdaRenRequestType commandType, bool hasConfirmation)
        {
            Name = name;
            CommandType = commandType;
            HasConfirmation = hasConfirmation;
        }

        public string Name { get; }

        public IxdaRenRequestType CommandType { get; }

        public bool HasConfirmation { get; }
    }
}
