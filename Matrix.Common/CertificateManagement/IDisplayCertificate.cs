/*
 * Carries the four fields that the Certificate Manager shows for an installed certificate;
 * CertManager fills DisplayCertificate from the parsed certificate, with both dates already
 * converted to local time.
 */
using System;
using System.Globalization;

namespace Matrix.Common.CertificateManagement
{
    /// <summary>
    /// An installed certificate as the Certificate Manager lists it.
    /// </summary>
    public interface IDisplayCertificate
    {
        string Subject { get; }

        string Issuer { get; }

        DateTime ValidFrom { get; }

        DateTime ValidTo { get; }
    }

    internal sealed class DisplayCertificate : IDisplayCertificate
    {
        public DisplayCertificate(string subject, string issuer, DateTime validFrom, DateTime validTo)
        {
            Subject = subject;
            Issuer = issuer;
            ValidFrom = validFrom;
            ValidTo = validTo;
        }

        public string Subject { get; }

        public string Issuer { get; }

        public DateTime ValidFrom { get; }

        public DateTime ValidTo { get; }

        /// <summary>
        /// The list shows the certificate by this text.
        /// </summary>
        public override string ToString()
        {
            // The text has three lines, each with a translated label; {5:d} and {6:d} print both
            // dates in the current culture's short date form.
            return string.Format(CultureInfo.CurrentCulture, "{0}: {1}\n{2}: {3}\n{4}: {5:d} - {6:d}",
                "Issued to".Translate(), Subject, "Issued by".Translate(), Issuer, "Valid".Translate(), ValidFrom, ValidTo);
        }
    }
}
