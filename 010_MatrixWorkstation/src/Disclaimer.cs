/*
 * Shows the non-UL disclaimer once at application start and stops startup if the user declines it.
 * The dialog appears only for a valid key that lacks UL control and is not international. The
 * brand only selects the wording of the text.
 */
namespace Matrix.Workstation
{
    using Common;
    using Common.Interop.LdcSharedKernel;
    using Common.Ui;
    using Common.Ui.Views;
    using System;
    using System.Windows;
    using MessageBox = Common.Ui.Views.MessageBox;

    internal static class Disclaimer
    {
        private const string DisclaimerTemplate = "This {0} software application is for convenience use only; it is not {1} certified and is not designed or intended to be fail-safe or as a replacement for the fire panels provided with customer fire system.  Honeywell and its suppliers and fire systems dealers specifically disclaim any express or implied warranty of merchantability or fitness for a safety warning device or other physical alert device purpose.  Customer is responsible for relying on the annunciating device that was installed with the fire system for any and all alerts or signals.  To the maximum extent permitted by applicable law, customer assumes the sole risk and liability of use of this software application.";

        /// <summary>
        /// Static, so the check runs at most once per process. It is set after any call that
        /// returns, even when no dialog was needed.
        /// </summary>
        private static bool HasExecuted { get; set; }

        public static void Accept(KeyEnumBrand brand, KeyPermissions keyPermissions, IDisposable splashScreenService)
        {
            if (!HasExecuted)
            {
                if (keyPermissions.IsValid && !keyPermissions.CanUlControl && !keyPermissions.IsInternational)
                {
                    var otkButtonTranslations = MessageBox.ButtonTextTranslations.Ok("Acknowledge".Translate());

                    // Cancel is the default result, so closing the dialog without acknowledging
                    // counts as declining.
                    if (MessageBox.Show(GetNonUlDisclaimer(brand), "Workstation", MessageBoxButton.OKCancel, MessageBoxResult.Cancel, otkButtonTranslations) == MessageBoxResult.Cancel)
                    {
                        // The splash screen is disposed before the throw, so startup does not
                        // leave it on screen. HasExecuted stays false in this case.
                        splashScreenService.Dispose();
                        throw new AppStartException();
                    }
                }
            }

            HasExecuted = true;
        }

        private static string GetNonUlDisclaimer(this KeyEnumBrand brand)
        {
            if (brand.IsOnyx())
            {
                // Brands for which IsOnyx is true get the UL or ULC wording. The string is filled
                // in before Translate, so the translation lookup sees the completed text.
                return string.Format(DisclaimerTemplate, "ONYXWorks Non-UL", "UL or ULC").Translate();
            }

            // Fp and IfpNet have their own product labels. Every other brand gets a plain non-UL
            // label with UL wording.
            switch (brand)
            {
                case KeyEnumBrand.Fp:
                    return string.Format(DisclaimerTemplate, "FocalPoint non-UL", "UL").Translate();
                case KeyEnumBrand.IfpNet:
                    return string.Format(DisclaimerTemplate, "IFP-NET-3 non-UL", "UL").Translate();
                default:
                    return string.Format(DisclaimerTemplate, "non-UL", "UL").Translate();
            }
        }
    }
}
