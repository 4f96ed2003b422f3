// Stand-in for the kernel's global mouse hook (a device): it hooks no input, so MouseDown, a click
// anywhere on the screen, is never raised here.
using System;
using System.Windows.Forms;

namespace Matrix.Common
{
    public sealed class WindowsInputCapture : IDisposable
    {
        public event MouseEventHandler MouseDown;

        public void Dispose()
        {
        }
    }
}
