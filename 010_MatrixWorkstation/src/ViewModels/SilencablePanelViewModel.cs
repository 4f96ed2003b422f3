using System.Globalization;
using Matrix.Common;
using Matrix.Common.Ui;
using Prism.Mvvm;

namespace Matrix.Workstation.ViewModels
{
    /// <summary>
    /// Represents a main panel in the Panel View.
    /// </summary>
    internal sealed class SilencablePanelViewModel : BindableBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SilencablePanelViewModel"/> class.
        /// </summary>
        /// <param name="node">The node object.</param>
        /// <param name="format">The device label format.</param>
        public SilencablePanelViewModel(INode node, DeviceLabelFormat format)
        {
            Key = node.Key;
            DisplayName = node.ToString(format);
            // When the label shows the node name, Description holds the node's description,
            // falling back to its address if that is empty; for any other label it holds the
            // address.
            Description = format.NodeLabel != NodeDisplay.Name ? node.Address : node.Description.DefaultIfEmpty(node.Address);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SilencablePanelViewModel"/> class.
        /// </summary>
        /// <param name="event">The event object.</param>
        /// <param name="format">The device label format.</param>
        public SilencablePanelViewModel(IEvent @event, DeviceLabelFormat format)
            : this(@event.Node, format)
        {
            // The event constructor marks the row silenced only for an active off-normal event;
            // otherwise DateTime stays null and IsSilenced stays false, the same as the node
            // constructor.
            if (!@event.IsDeleted && @event.IsOffnormal)
            {
                // The time is formatted once when the row is created, so a later culture change
                // does not affect rows that already exist.
                DateTime = @event.Time.ToString(CultureInfo.CurrentCulture);
                IsSilenced = true;
            }
        }

        /// <summary>
        /// Gets the key
        /// </summary>
        public string Key { get; }

        /// <summary>
        /// Gets display name
        /// </summary>
        public string DisplayName { get; }

        /// <summary>
        /// Gets description
        /// </summary>
        public string Description { get; }

        /// <summary>
        /// Gets Date and time
        /// </summary>
        public string DateTime { get; }

        /// <summary>
        /// Gets a value indicating whether Silenced flag
        /// </summary>
        public bool IsSilenced { get; }
    }
}
