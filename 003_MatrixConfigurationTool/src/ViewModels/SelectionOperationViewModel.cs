/*
 * Two immutable selection items with the same shape, a numeric key plus a name and description:
 * one for an operation and one for an executable element.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class SelectionOperationViewModel
    {
        public SelectionOperationViewModel(int operationKey, string name, string description)
        {
            this.OperationKey = operationKey;
            this.Description = description;
            this.Name = name;
        }

        public int OperationKey { get; }

        public string Name { get; }

        public string Description { get; }

    }

    internal sealed class SelectionExecutableElementViewModel
    {
        public SelectionExecutableElementViewModel(int executableElementKey, string name, string description)
        {
            this.ExecutableElementKey = executableElementKey;
            this.Description = description;
            this.Name = name;
        }

        public int ExecutableElementKey { get; }

        public string Name { get; }

        public string Description { get; }

    }
}
