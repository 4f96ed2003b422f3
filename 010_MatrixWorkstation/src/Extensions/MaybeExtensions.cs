using System;

/// <summary>
/// In the global namespace, as its callers in several namespaces use it without a using.
/// </summary>
internal static class MaybeExtensions
{
    /// <summary>
    /// Runs the action on the object when it is not null.
    /// </summary>
    public static void Maybe<T>(this T source, Action<T> action) where T : class
    {
        if (source != null)
        {
            action(source);
        }
    }
}
