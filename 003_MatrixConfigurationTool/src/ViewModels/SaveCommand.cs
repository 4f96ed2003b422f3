using Matrix.Common;
using Prism.Events;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    ///  This class specific a menu command causes data to be saved.
    /// </summary>
    ///
    internal sealed class SaveCommand : MenuCommand
    {
        #region Constructors
        /// <summary>
        ///  Creates a new exemplar.
        /// </summary>
        /// <param name="eventAggregator">The IEventAggregator to use.</param>
        /// <param name="fileLocator">The file locator to use.</param>
        public SaveCommand(IEventAggregator eventAggregator, SystemFileLocator fileLocator)
        {
            EventAggregator = eventAggregator;
            FileLocator = fileLocator;
        }
        #endregion

        #region Properties
        /// <summary>
        ///  Gets the IEventAggregator to use.
        /// </summary>
        private IEventAggregator EventAggregator { get; }

        /// <summary>
        ///  Gets the file locator to use.
        /// </summary>
        private SystemFileLocator FileLocator { get; }
        #endregion

        #region MenuCommand Implementation
        /// <summary>
        ///  Performs the command's action.
        /// </summary>
        protected override void Execute()
        {
            // The live-system flag travels with the save request, so subscribers can treat saves
            // to a live system differently.
            EventAggregator.GetEvent<DataSaveRequestedEvent>().Publish(FileLocator.IsLiveSystem);

            // For live systems:
            if (FileLocator.IsLiveSystem)
            {
                //
                // Hide the command for a while after saving, then show it again.
                //
                IsVisible = false;

                TaskHelpers.Delay(() =>
                {
                    // The button comes back after the fixed delay, not when the save completes.
                    IsVisible = true;
                }, 10000);
            }
        }
        #endregion
    }
}
