/*
 * Carries no data; its arrival alone signals that the key's validity changed.
 */
namespace Matrix.Workstation
{
    internal sealed class KeyPermissionsChangedEvent
    {
    }
}
