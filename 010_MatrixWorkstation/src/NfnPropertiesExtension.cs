/*
 * Runs an action only while NfnProperties is running. A lock-free first check skips locking; a
 * second check under a lock on the instance catches a stop made while waiting.
 */
using System;
using Matrix.Common;

internal static class NfnPropertiesExtension
{
    public static void ExecuteRunning(this NfnProperties source, Action<NfnProperties> action)
    {
        if (!source.IsRunning)
        {
            return;
        }
        lock (source)
        {
            if (!source.IsRunning)
            {
                return;
            }
            action(source);
        }
    }
}
