using System.Windows;

namespace Matrix.Common
{
    public static class MessageBoxExtensions
    {
        /// <summary>
        /// The answer of the buttons that an answer true, false or null stands for: true is Yes (OK
        /// where there is no Yes), false is No (Cancel where there is no No), null is Cancel.
        /// </summary>
        public static MessageBoxResult ToMessageBoxResult(this bool? value, MessageBoxButton button)
        {
            var hasYes = button == MessageBoxButton.YesNo || button == MessageBoxButton.YesNoCancel;
            switch (value)
            {
                case true:
                    return hasYes ? MessageBoxResult.Yes : MessageBoxResult.OK;
                case false:
                    return hasYes ? MessageBoxResult.No : MessageBoxResult.Cancel;
                default:
                    return MessageBoxResult.Cancel;
            }
        }

        /// <summary>
        /// Yes and OK give true, No gives false, Cancel and None give null.
        /// </summary>
        public static bool? ToBool(this MessageBoxResult result)
        {
            switch (result)
            {
                case MessageBoxResult.Yes:
                case MessageBoxResult.OK:
                    return true;
                case MessageBoxResult.No:
                    return false;
                default:
                    return null;
            }
        }
    }
}
