/*
 * Calls the License Manager's helpers directly. One test checks that the workstation ID's QR code
 * comes back as PNG bytes. The other checks that a three-byte file fails both validation and
 * activation, each with a message, and that afterwards no workstation licence or features are
 * shown.
 */
using System;
using System.IO;
using System.Linq;
using Matrix.Common.SoftwareLicensing;
using Matrix.LicenseManager.View;
using Xunit;

namespace Matrix.Tests.LicenseManager
{
    // The License Manager's view model holds a WPF file dialog, so it can't be created under Mono:
    // these tests follow its commands through what they call.
    public sealed class LicensingTests : IDisposable
    {
        private readonly string folder = Path.Combine(Path.GetTempPath(), "LicensingTests-" + Guid.NewGuid());

        public LicensingTests()
        {
            Directory.CreateDirectory(folder);
        }

        public void Dispose()
        {
            Directory.Delete(folder, true);
        }

        [Fact]
        public void WorkstationIdIsShownAsQrCode()
        {
            // Writes the image to the given path and returns its bytes, which the next line reads.
            var png = QrCodeImage.CreatePng(FlexNetLicensing.UID, Path.Combine(folder, "WorkstationID.png"));

            // These are the first four bytes of the PNG file signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        }

        [Fact]
        public void LicenceFileIsRefusedWithAMessage()
        {
            var licence = Path.Combine(folder, "licence.bin");
            File.WriteAllBytes(licence, new byte[] { 1, 2, 3 });
            // Both messages start empty, so the NotEmpty checks prove that each call filled its
            // own message.
            var validMessage = string.Empty;
            var activateMessage = string.Empty;

            Assert.False(FlexNetLicensing.IsValidLicenseFile(licence, ref validMessage));
            Assert.False(FlexNetLicensing.ActivateLicense(licence, ref activateMessage));

            Assert.NotEmpty(validMessage);
            Assert.NotEmpty(activateMessage);
            // Refreshes the static licence details before reading them.
            WorkstationLicenseInfo.RefreshLicenseDetails();
            Assert.Empty(WorkstationLicenseInfo.DisplayFeatures);
            Assert.False(WorkstationLicenseInfo.IsWorkstationLicenseExist);
        }
    }
}
