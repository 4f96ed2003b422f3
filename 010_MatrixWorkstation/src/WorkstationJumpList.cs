/*
 * Adds a taskbar jump list entry that starts the entry executable again with the RESET_LAYOUT
 * argument. It returns a handle whose disposal empties the list again.
 */
namespace Matrix.Workstation
{
    using System;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Shell;

    using Matrix.Common;

    internal static class WorkstationJumpList
    {
        /// <summary>
        /// Public so the code that handles command-line arguments can compare against the same
        /// value.
        /// </summary>
        public const string ResetLayout = "RESET_LAYOUT";

        public static IDisposable Create()
        {
            var jumpList = new JumpList();
            jumpList.JumpItems.Add(
                new JumpTask
                {
                    Title = TranslatorExtensions.Translate("Reset Workstation Layout", 10929),
                    Arguments = WorkstationJumpList.ResetLayout,
                    IconResourcePath = Assembly.GetEntryAssembly().CodeBase,
                    ApplicationPath = Assembly.GetEntryAssembly().CodeBase
                });

            JumpList.SetJumpList(Application.Current, jumpList);
            // Apply writes the list to the shell and must run again after any change, which is why
            // the disposer calls it after Clear.
            jumpList.Apply();

            return Disposable.Create(() =>
            {
                jumpList.JumpItems.Clear();
                jumpList.Apply();
            });
        }
    }
}
