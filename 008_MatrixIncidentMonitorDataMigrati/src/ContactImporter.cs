/*
 * Builds a label and phone text pair from a legacy building contact. The label is the contact's
 * Label, or its Name when Label is blank or "NA". The text joins the Name (only when it was not
 * used as the label), the phone number and a translated alternate-number note. For example, in
 * English, Label "Security", Name "Desk", phone "555" and alternate "556" give ("Security", "Desk
 * 555 (Alt. 556)").
 */
using System.Collections.Generic;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.IncidentMonitorDataMigration
{
    internal static class ContactImporter
    {
        public static KeyValuePair<string, string> Import(IncidentMonitorBuilding.Contact fvContact)
        {
            string label = HasValue(fvContact.Label) ? fvContact.Label : fvContact.Name;
            string phoneNumberFormat = string.Empty;
            if (HasValue(fvContact.Label) && HasValue(fvContact.Name))
            {
                phoneNumberFormat = fvContact.Name;
            }

            if (HasValue(fvContact.PhoneNumber))
            {
                phoneNumberFormat += $" {fvContact.PhoneNumber} ";
            }

            if (HasValue(fvContact.AlternatePhoneNumber))
            {
                phoneNumberFormat += $"({"Alt.".Translate(10885)} {fvContact.AlternatePhoneNumber})";
            }

            // Removes the spaces padded around the phone number when there is no name before it or
            // no note after it.
            phoneNumberFormat = phoneNumberFormat.Trim();

            return new KeyValuePair<string, string>(label, phoneNumberFormat);
        }

        private static bool HasValue(string contactProperty)
        {
            return contactProperty != "NA"
                && !string.IsNullOrWhiteSpace(contactProperty);
        }
    }
}
