/*
 * Mirrors the notification service's fire-protection-suppressed flag into IsActive. It refreshes
 * the flag on each change event and once at construction, so the indicator starts in the right
 * state.
 */
namespace Matrix.Workstation.ViewModels
{
    internal sealed class FireSuppressedIndicatorViewModel : IndicatorViewModel
    {
        public FireSuppressedIndicatorViewModel(NfnMassNotificationService nfnMassNotificationService)
        {
            NfnMassNotificationService = nfnMassNotificationService;

            NfnMassNotificationService.IsFireProtectionSuppressedChange += (sender, e) => UpdateIsActive();
            UpdateIsActive();
        }

        private NfnMassNotificationService NfnMassNotificationService { get; }

        private void UpdateIsActive() => IsActive = NfnMassNotificationService.IsFireProtectionSuppressed;
    }
}
