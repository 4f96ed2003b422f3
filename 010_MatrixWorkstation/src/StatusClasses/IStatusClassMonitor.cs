using System;
using System.Collections;
using System.Collections.Generic;
using static Matrix.Workstation.StatusClasses.StatusClassMonitor;

namespace Matrix.Workstation.StatusClasses
{
    /// <summary>
    /// Update raises the StatusClass that changed.
    /// </summary>
    internal interface IStatusClassMonitor : IEnumerable<StatusClass>, IEnumerable, IDisposable
    {
        event EventHandler<StatusClass> Update;
    }
}
