/*
 * Enumerates status classes, raises Update with the changed StatusClass and is disposable. The
 * static using brings in StatusClass, which is nested in StatusClassMonitor.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Matrix.Workstation.StatusClasses
{
    using static Matrix.Workstation.StatusClasses.StatusClassMonitor;

    internal interface IStatusClassMonitor : IEnumerable<StatusClass>, IEnumerable, IDisposable
    {
        event EventHandler<StatusClass> Update;
    }
}
