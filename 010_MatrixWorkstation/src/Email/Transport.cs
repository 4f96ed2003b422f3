/*
 * Sends event emails over SMTP through a queue. Send renders a floor-plan image when one is needed
 * and enqueues the message. Configure rebuilds the client and starts a 500 ms poller, and each
 * poll tick sends at most one message asynchronously. IsSending holds back further sends until the
 * completion handler clears it. Screenshot emails embed an image file, and its linked resource and
 * event number are queued together so the handler can release and delete the file afterwards.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Threading;
using System.Windows;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation.Email
{
    internal sealed class Transport : ITransport, IDisposable
    {
        /// <summary>
        /// Guards the client, the send task and dequeuing; Configure re-enters it when it calls
        /// StopServer, since the monitor is reentrant.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Parallel FIFO queues: a screenshot email pushes its image resource and its event
        /// sequence number together, and each send completion pops the oldest pair.
        /// </summary>
        private Queue<LinkedResource> EmailProcessed { get; set; } = new Queue<LinkedResource>();
        private Queue<int> EmailProcessedEvent { get; set; } = new Queue<int>();

        public Transport(ILogger logger, EmailMessageQueue emailMessages, IMatrixDataCache matrixDataCache, IMatrixFileSystem fileSystem, WorkstationData workstationData)
        {
            Logger = logger;
            EmailMessages = emailMessages;
            MatrixDataCache = matrixDataCache;
            FileSystem = fileSystem;
            WorkstationData = workstationData;
        }

        private WorkstationData WorkstationData { get; }

        private IMatrixFileSystem FileSystem { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        private SmtpClient SmtpClient { get; set; }

        private ILogger Logger { get; }

        private IDisposable SendTask { get; set; }

        private EmailMessageQueue EmailMessages { get; }

        /// <summary>
        /// Set from dequeuing a message until SendCompleted fires or sending throws; while it is
        /// set, poll ticks send nothing.
        /// </summary>
        private bool IsSending { get; set; }

        public bool IsEnabled => SmtpClient != null;

        public void Dispose()
        {
            StopServer();
        }

        /// <summary>
        /// Renders the floor-plan picture before queuing, so it exists by the time the poller
        /// builds the message. Any exception is logged and drops the message.
        /// </summary>
        public void Send(EmailMessage message)
        {
            try
            {
                // Only screenshot messages for devices with at least one icon get an image, using
                // the first icon's first screen. If that icon has no screens, screen is null and
                // CreateImage throws.
                if (message.IsScreenShot && message.Event.Device.Icons.Count() > 0)
                {
                    var screen = message.Event.Device.Icons.First().Screens.FirstOrDefault()?.Screen;

                    CreateImage(message.Event, screen);
                }

                EmailMessages.Enqueue(message);
            }
            catch (System.Exception e)
            {
                Logger.Log(GetErrorMessage(e));
            }
        }

        /// <summary>
        /// Builds a floor-plan report for the screen and passes it to the printer. Each icon on the
        /// screen whose device has an off-normal event included by monitoring profile 1 is drawn,
        /// positioned from its placement on this screen.
        /// </summary>
        private void CreateImage(IEvent e, IScreen screen)
        {
            var report = new AutomaticFloorplanReport
            {
                Title = screen.Name,
                DateTime = e.ReceivedTime,
                BackgroundImagePath = string.IsNullOrEmpty(screen.BackgroundImage) ? null : FileSystem.LiveSystem.Backgrounds.GetFile(screen.BackgroundImage),
                DrawingObjectPath = FileSystem.LiveSystem.BackgroundObjects.GetFile(string.Format("Screen{0}.draw", screen.Id.ToString(CultureInfo.InvariantCulture))),
                Event = e,
                UseTonerSaver = false
            };


            var profile = MatrixDataCache.GetMonitoringProfile(1);


            foreach (var icon in screen.Icons.Where(i => (i.Device?.EventCount ?? 0) > 0))
            {
                foreach (var deviceEvent in icon.Device.Events.Where(deviceEvent => deviceEvent.IsOffnormal && !e.IsTestMonitored))
                {
                    // A null profile includes everything. The break stops at the first matching
                    // event, so each icon is added once, coloured by that event's status class, or
                    // 0 when it has none.
                    if (profile?.IsIncluded(deviceEvent.StatusId, deviceEvent.Network.Address, deviceEvent.Node.Address) ?? true)
                    {
                        // Add the icon to the floorplan
                        var screenIcon = icon.Screens.First(s => s.Screen.Id == screen.Id);
                        report.Icons.Add(new AutomaticFloorplanReport.Icon
                        {
                            Title = icon.Device.ToString(WorkstationData.DeviceLabelFormat),
                            Rectangle = new Rect(screenIcon.X, screenIcon.Y, screenIcon.Width, screenIcon.Height),
                            Color = deviceEvent.StatusClass?.Color ?? 0,
                            IconImagePath = FileSystem.GetIconFileOrDefault(icon, deviceEvent),
                        });

                        break;
                    }
                }
            }

            var printer = new AutomaticFloorplanPrinter();
            printer.CreateImage(report, 1);

        }


        /// <summary>
        /// Replaces the SMTP setup under the lock. A client is created only if email is enabled and
        /// the server parses as an IP address or resolves by host name. A creation error is logged
        /// and leaves the transport disabled, and the poller starts only when a client exists.
        /// </summary>
        public void Configure(Configuration configuration)
        {
            lock (_lock)
            {
                // Passing !IsEnabled keeps pending messages when email stays enabled through a
                // reconfiguration, and drops them when email is turned off.
                StopServer(!configuration.IsEnabled);

                if (configuration.IsEnabled)
                {
                    if (configuration.SmtpServer.ToIPAddress() != null ||
                        IPHelper.GetIPByHost(configuration.SmtpServer) != null)
                    {
                        try
                        {
                            SmtpClient = new SmtpClient(configuration.SmtpServer, configuration.Port);

                            if (!string.IsNullOrWhiteSpace(configuration.Username))
                            {
                                SmtpClient.Credentials = new NetworkCredential(configuration.Username,
                                    configuration.Password);
                            }

                            SmtpClient.EnableSsl = configuration.IsSsl;
                        }
                        catch (Exception e)
                        {
                            Logger.Log(GetErrorMessage(e));
                            SmtpClient = null;
                        }

                        if (SmtpClient != null)
                        {
                            SmtpClient.SendCompleted += OnSmtpClientSendCompleted;
                        }
                    }
                }

                SendTask?.Dispose();

                if (configuration.IsEnabled && SmtpClient != null)
                {   // when smtp is closed we must not spawn send task !
                    SendTask = TaskHelpers.Poll(token => { SendEmail(configuration, token); }, 500);
                }
            }
        }

        /// <summary>
        /// Stops the send email server thread if started
        /// </summary>
        private void StopServer(bool clearQueue = false)
        {
            // The handler is detached before the pending send is cancelled, so the cancellation
            // does not run the completion logic. IsSending is reset so the next client can send
            // straight away.
            lock (_lock)
            {
                SendTask?.Dispose();
                IsSending = false;

                if (SmtpClient != null)
                {
                    SmtpClient.SendCompleted -= OnSmtpClientSendCompleted;
                    SmtpClient.SendAsyncCancel();
                    SmtpClient.Dispose();
                    SmtpClient = null;
                }

                if (clearQueue)
                {
                    EmailMessages.Clear();
                }
            }
        }

        /// <summary>
        /// Send email to SMTP server
        /// </summary>
        private void SendEmail(Configuration configuration, CancellationToken token)
        {
            try
            {
                // The same checks are repeated inside the lock. The outer check skips ticks
                // cheaply while a send is in flight, and the inner one catches a client that
                // Configure or StopServer replaced in between.
                if (SmtpClient != null && !IsSending && !token.IsCancellationRequested)
                {
                    lock (_lock)
                    {
                        if (SmtpClient != null && !IsSending && !token.IsCancellationRequested && EmailMessages.TryDequeue(out EmailMessage message))
                        {
                            IsSending = true;
                            MailMessage email = new MailMessage();
                            email.From = new MailAddress(configuration.ReturnAddress);
                            email.To.Add(message.EmailAddress);
                            email.Subject = configuration.SubjectLine;


                            // Same condition as in Send, which rendered the image; matching
                            // messages become HTML with that image embedded.
                            if (message.IsScreenShot && message.Event.Device.Icons.Count() > 0)
                            {
                                email.IsBodyHtml = true;
                                email.AlternateViews.Add(MailBody(message.Body, message.Event.SequenceNumber.ToString()));

                                // The resource is queued so completion can dispose it and free the
                                // file, and the sequence number is queued to rebuild the file's
                                // path for deletion.
                                EmailProcessed.Enqueue(email.AlternateViews[0].LinkedResources[0]);
                                EmailProcessedEvent.Enqueue((int)message.Event.SequenceNumber);
                            }
                            else
                            {
                                email.Body = message.Body;
                            }

                            if (!message.IsSmsFormat && !string.IsNullOrEmpty(message.Attachment))
                            {
                                email.Attachments.Add(new Attachment(message.Attachment));
                            }

                            // The returned task is not awaited; its outcome is seen by
                            // OnSmtpClientSendCompleted, which clears IsSending.
                            SmtpClient.SendMailAsync(email);
                        }
                    }
                }
            }
            catch (System.Exception e)
            {
                // A synchronous failure clears IsSending so the next tick can move on; the
                // dequeued message is not retried.
                IsSending = false;
                Logger.Log(GetErrorMessage(e));
            }
        }

        /// <summary>
        /// Each CRLF in the body becomes a paragraph break. The image file, named by the event key
        /// in a fixed folder, is linked under content id eventImage, which the img tag references;
        /// for key 42 the file is 42.jpg.
        /// </summary>
        private AlternateView MailBody(string message, string eventKey)
        {
            var screenShotPath = "C:/Facilities Monitoring/" + eventKey + ".jpg";
            LinkedResource img = new LinkedResource(screenShotPath, "image/jpeg");
            img.ContentId = "eventImage";

            AlternateView body = AlternateView.CreateAlternateViewFromString($"  \r\n            <table>  \r\n                <tr>  \r\n                    <td> <p>{message.Replace("\r\n", "</p><p>")} </p><br> \r\n                    </td>  \r\n                </tr>  \r\n                <tr>  \r\n                    <td>  \r\n                      <img src=cid:eventImage  id='img' alt='' width='100px' height='100px'/>   \r\n                    </td>  \r\n                </tr></table>  \r\n            ", null, "text/html");
            body.LinkedResources.Add(img);
            return body;
        }

        /// <summary>
        /// Maps an exception to a translated message. The StartTLS-required status means an
        /// authentication or SSL problem, an SMTP error wrapping a WebException means a connection
        /// failure, argument or format errors mean bad configuration, and anything else gets the
        /// generic text.
        /// </summary>
        public static string GetErrorMessage(System.Exception e)
        {
            if (e is SmtpException smtpException)
            {
                if (smtpException.StatusCode == SmtpStatusCode.MustIssueStartTlsFirst)
                {
                    return "Authentication failed or server requires SSL connection".Translate();
                }

                if (smtpException.InnerException is WebException)
                {
                    return "Unable to connect to SMTP server.".Translate();
                }
            }

            {
                if (e is ArgumentException || e is FormatException)
                    return "Invalid email configuration. Verify subject line and email addresses".Translate();
            }

            return "Email failed".Translate();
        }

        private void OnSmtpClientSendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            IsSending = false;

            // Pops the oldest screenshot pair, disposes its linked resource to release the image,
            // then deletes the image file if it exists.
            if (EmailProcessed.Count > 0 && EmailProcessedEvent.Count > 0)
            {
                int eventkey = EmailProcessedEvent.Dequeue();
                EmailProcessed.Dequeue().Dispose(); // to return img and release it

                string path = "C:/Facilities Monitoring/" + eventkey + ".jpg";
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }

            if (e.Error != null)
            {
                Logger.Log(GetErrorMessage(e.Error));
            }
        }
    }

    /// <summary>
    /// Represents an email message to send
    /// </summary>
    internal sealed class EmailMessage
    {
        /// <summary>
        /// One outgoing email; the Event supplies the device icons and sequence number that decide
        /// whether a screenshot is embedded and name its file.
        /// </summary>
        public EmailMessage(IEvent e, string emailAddress, string body, string attachment = null, bool isSmsFormat = false, bool isScreenSchot = false)
        {
            EmailAddress = emailAddress;
            Body = body;
            Attachment = attachment;
            IsSmsFormat = isSmsFormat;
            IsScreenShot = isScreenSchot;
            Event = e;
        }

        public IEvent Event { get; set; }

        public string EmailAddress { get; }

        public string Body { get; }

        public string Attachment { get; }

        public bool IsSmsFormat { get; }

        public bool IsScreenShot { get; }
    }

    /// <summary>
    /// Email message queue for pushing email messages to be sent out by the transport
    /// </summary>
    internal sealed class EmailMessageQueue : System.Collections.Concurrent.ConcurrentQueue<EmailMessage>
    {
        public void Clear()
        {
            // Removes items until TryDequeue reports empty, so items enqueued while the loop runs
            // may be removed as well.
            while (TryDequeue(out _)) { }
        }
    }
}
