using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reactive.Subjects;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Interop.LdcTap;
using Matrix.Workstation;
using Xunit;

namespace Matrix.Tests.Workstation
{
    // E-mail and pager forwarding as EmailModule and TextPagingModule wire them (the modules' views don't load under Mono): e-mails go to an
    // SMTP listener opened here on 127.0.0.1, pages to the TAP modem stand-in. One address (a@site) and two pagers (P1; P2
    // disabled) print the format "Short": node, then description.
    [Collection("MatrixApplication")]
    public sealed class ForwardingTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ForwardingTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fs;
        private readonly MstStatDB mstStat;
        private readonly MatrixDataCache cache;
        private readonly WorkstationData data;
        private readonly TcpListener smtp = new TcpListener(IPAddress.Loopback, 0);
        private readonly Logger logger = new Logger();

        public ForwardingTests()
        {
            fs = Installation.Create(root);
            var db = new WorkstationDB(fs.LiveData.WorkstationDbFile);
            data = new WorkstationData(new WsConfigFile(fs.LiveData.WsConfigFile), db, null);
            mstStat = new MstStatDB(fs.Applications.MstStatDbFile);
            cache = new MatrixDataCache(mstStat, new MatrixData());
            smtp.Start();

            db.Write(new OutputFormat { Name = "Short", Fields = { new OutputFormatField("Short", 2), new OutputFormatField("Short", 4) } });
            db.Write(new Email("A", "a@site", false, false, false, true, null, null, null, "Short", false));
            data.SaveEmailServer("127.0.0.1", "ws@site", "Alarm", ((IPEndPoint)smtp.LocalEndpoint).Port, null, null, false);
            data.SavePagers(new[] { new TapPager("P1", "5551", "77", false, true, null, null, null, "Short"), new TapPager("P2", "5552", "88", true, true, null, null, null, "Short") });
            data.SaveTapModem(0, 90, 2, 0);
            data.EnableEmailsPagers = true;
        }

        public void Dispose()
        {
            smtp.Stop();
            mstStat.Dispose();
            Directory.Delete(root, true);
        }

        private static Event Alarm(bool offnormal = true) =>
            new Event(new Device(new Node(new Network(1), "N1"), "L1D5"), 1) { IsOffnormal = offnormal, DeviceDescription = "Lobby" };

        // The e-mail path: the transport and forwarding, publishing one alarm; returns what the SMTP listener received
        // (null: no connection within three seconds).
        private string Email()
        {
            var configuration = new Matrix.Workstation.Email.Configuration(data, cache);
            var transport = new Matrix.Workstation.Email.Transport(logger, new Matrix.Workstation.Email.EmailMessageQueue(), cache, fs, data);
            transport.Configure(configuration);
            var aggregator = new Aggregator();
            var received = smtp.AcceptTcpClientAsync().ContinueWith(t => Serve(t.Result));
            try
            {
                using (Matrix.Workstation.Email.EventMonitor.ForwardEvents(aggregator, transport, configuration,
                    new Matrix.Workstation.Email.EmailMessageFactory(fs, configuration)))
                    aggregator.Publish(new EventUpdateEvent(Alarm()));
                return received.Wait(3000) ? received.Result : null;
            }
            finally
            {
                // Under Mono SmtpClient.SendAsyncCancel throws when nothing is sending; the poll has stopped by then.
                try { transport.Dispose(); } catch (InvalidOperationException) { }
            }
        }

        // A minimal SMTP server for one connection: accepts everything and returns the DATA text.
        private static string Serve(TcpClient client)
        {
            using (client)
            {
                var reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                var text = new StringBuilder();
                writer.WriteLine("220 test");
                for (var line = reader.ReadLine(); line != null && line != "QUIT"; line = reader.ReadLine())
                {
                    if (line != "DATA")
                    {
                        writer.WriteLine("250 ok");
                        continue;
                    }
                    writer.WriteLine("354 go");
                    for (var body = reader.ReadLine(); body != "."; body = reader.ReadLine())
                        text.AppendLine(body);
                    writer.WriteLine("250 ok");
                }
                writer.WriteLine("221 bye");
                return text.ToString();
            }
        }

        // An alarm is e-mailed to the enabled address, from the return address, with the subject line and the format's
        // fields, each with its label.
        [Fact]
        public void AnAlarmIsEmailedThroughTheSmtpServer()
        {
            var mail = Email();

            Assert.NotNull(mail);
            Assert.Contains("a@site", mail);
            Assert.Contains("ws@site", mail);
            Assert.Contains("Subject: Alarm", mail);
            Assert.Contains("Node: N1", mail);
            Assert.Contains("Description: Lobby", mail);
            Assert.Empty(logger.Logged);
        }

        // With e-mails and pagers switched off the transport has no SMTP client: nothing reaches the server.
        [Fact]
        public void ADisabledConfigurationSendsNoEmail()
        {
            data.EnableEmailsPagers = false;

            Assert.Null(Email());
        }

        // Only the off-normal event is paged, to the enabled pager only, in the pager's abbreviated format; the
        // modem's every answer is busy, so it dials 1 + RetryCount (2) times and the failure is logged once under the
        // page's id.
        [Fact]
        public void AnAlarmIsPagedAndAFailedPageRetriedAsConfigured()
        {
            var server = new TapPagerServer { Answer = p => TapDriverResult.BUSY };
            var configuration = new Matrix.Workstation.TextPaging.Configuration(data, cache);
            var events = new Subject<EventUpdateEvent>();
            using (var transport = new Matrix.Workstation.TextPaging.Transport(logger, server))
            {
                transport.Configure(configuration);
                using (Matrix.Workstation.TextPaging.EventMonitor.ForwardEvents(events, transport, configuration))
                {
                    events.OnNext(new EventUpdateEvent(Alarm(false)));
                    events.OnNext(new EventUpdateEvent(Alarm()));
                    Assert.True(SpinWait.SpinUntil(() => logger.Logged.Any(), 6000));
                }
            }

            Assert.Equal(Enumerable.Repeat("5551 77 N1 | Lobby | ", 3), server.Pages.Select(p => $"{p.PhoneNumber} {p.Pin} {p.Message}"));
            Assert.Equal(new[] { server.Pages.First().MessageId + ": " + TapDriverResult.BUSY.ToDisplayString() }, logger.Logged);
        }

        private sealed class Logger : Matrix.Workstation.Email.ILogger, Matrix.Workstation.TextPaging.ILogger
        {
            public ConcurrentQueue<string> Logged { get; } = new ConcurrentQueue<string>();

            public void Log(string message) => Logged.Enqueue(message);
        }

    }
}
