/*
 * Builds the outgoing EmailMessage for one event and one email recipient entry. Create finds the
 * entry's named output format in the Configuration and renders the event's fields through
 * TextOutputFormatter. When the entry asks for linked text, it also attaches the path of a
 * matching device document from the live file system.
 */
using System;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.Email
{
    internal sealed class EmailMessageFactory
    {
        public EmailMessageFactory(IMatrixFileSystem fileSystem, Configuration configuration)
        {
            FileSystem = fileSystem;
            Configuration = configuration;
        }

        private Configuration Configuration { get; }
        private IMatrixFileSystem FileSystem { get; }

        public EmailMessage Create(Matrix.Common.Db.Email email, IEvent e)
        {
            var textOutputFormatter = new TextOutputFormatter();

            var outputFormat = Configuration.GetOutputFormat(email.OutputFormatName);

            // If the output format name is not found, the result is null instead of a message, so
            // callers must handle null.
            if (outputFormat == null)
                return null;

            var deviceLink = email.LinkedText ? GetDeviceTextLink(e) : null;

            return new EmailMessage(e, email.EmailAddress, textOutputFormatter.Generate(new EventFieldReader(e, outputFormat), outputFormat), deviceLink, email.Sms, email.ScreenShot);
        }

        private String GetDeviceTextLink(IEvent e)
        {
            // Picks the first document-type link on the event's device whose status class matches
            // the event's. When the event has no device, the result is null.
            var deviceLink = e.Device?.FileLinks.FirstOrDefault(i => i.LinkType == Common.DbIconLinkTypeEnum.Document && i.StatusClassId == e.StatusClass?.Id);

            if (!String.IsNullOrWhiteSpace(deviceLink?.FileName))
            {
                var file = FileSystem.LiveSystem.Documents.GetFile(deviceLink.FileName);

                // If the linked file is not on disk, the result is null and the message carries no
                // link.
                if (FileSystem.FileExists(file))
                    return file;
            }
            return null;
        }
    }
}
