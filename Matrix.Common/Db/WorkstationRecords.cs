using System;
using System.Collections.Generic;

namespace Matrix.Common.Db
{
    /// <summary>
    /// A field that an output format prints. Some fields have two names: one as the events name it,
    /// one as the system (history) records do.
    /// </summary>
    public enum OutputFormatFieldType
    {
        Network = 1,
        SysNetwork = Network,
        Node = 2,
        SysNode = Node,
        /// <summary>The point's alias, else its description, else its address.</summary>
        Point = 3,
        SysPoint = Point,
        Address = 4,
        DeviceDescription = Address,
        SysDescription = Address,
        Date = 5,
        EventTime = Date,
        ActualTime = Date,
        DeviceType = 6,
        SysPointType = DeviceType,
        State = 7,
        Status = State,
        SysStatus = State,
        CardNumber = 8,
        IdNumber = CardNumber,
        CardTime = 9,
        IdTime = CardTime,
        CardAccessCode = 10,
        Facility = CardAccessCode,
        /// <summary>The format's own text for the event's status class.</summary>
        StatusClass = 11,
        SysUserDef = StatusClass,
        ActionDescription = 12,
        Action = ActionDescription
    }

    /// <summary>A field that output formats can hold, with the string number of its name.</summary>
    public sealed class OutputFormatFieldName
    {
        public OutputFormatFieldName(int id, string name, int resourceId)
        {
            Id = id;
            Name = name;
            ResourceId = resourceId;
        }

        /// <summary>The field's OutputFormatFieldType.</summary>
        public int Id { get; }

        public string Name { get; }

        public int ResourceId { get; }
    }

    public sealed class OutputFormatField
    {
        public OutputFormatField(string outputFormatName, int fieldType)
        {
            OutputFormatName = outputFormatName;
            FieldType = fieldType;
        }

        public string OutputFormatName { get; }

        /// <summary>The field's OutputFormatFieldType.</summary>
        public int FieldType { get; }
    }

    /// <summary>The text that a format prints for the user-defined field of a status class.</summary>
    public sealed class OutputFormatCustomValue
    {
        public OutputFormatCustomValue(string outputFormatName, int statusClassKey, string value)
        {
            OutputFormatName = outputFormatName;
            StatusClassKey = statusClassKey;
            Value = value;
        }

        public string OutputFormatName { get; }

        public int StatusClassKey { get; }

        public string Value { get; }
    }

    /// <summary>A named list of the fields that an event or record prints as, in order.</summary>
    public interface IOutputFormat
    {
        string Name { get; }

        IEnumerable<OutputFormatField> Fields { get; }

        IEnumerable<OutputFormatCustomValue> CustomValues { get; }

        /// <summary>The text for the status class, or null.</summary>
        OutputFormatCustomValue GetCustomValue(int statusClassKey);
    }

    public sealed class OutputFormat : IOutputFormat
    {
        public string Name { get; set; }

        public IList<OutputFormatField> Fields { get; } = new List<OutputFormatField>();

        /// <summary>The texts by the key of their status class.</summary>
        public IDictionary<int, OutputFormatCustomValue> CustomValues { get; } = new Dictionary<int, OutputFormatCustomValue>();

        IEnumerable<OutputFormatField> IOutputFormat.Fields => Fields;

        IEnumerable<OutputFormatCustomValue> IOutputFormat.CustomValues => CustomValues.Values;

        public OutputFormatCustomValue GetCustomValue(int statusClassKey) => CustomValues.TryGetValue(statusClassKey, out var value) ? value : null;
    }

    /// <summary>
    /// An address that events are e-mailed to, in the hours from StartTime to EndTime unless
    /// AllDay (only the hour of the times counts).
    /// </summary>
    public sealed class Email
    {
        public Email(string name, string emailAddress, bool linkedText, bool sms, bool disabled, bool allDay, DateTime? startTime, DateTime? endTime,
            int? monitoringProfileKey, string outputFormatName, bool screenShot)
        {
            Name = name;
            EmailAddress = emailAddress;
            LinkedText = linkedText;
            Sms = sms;
            Disabled = disabled;
            AllDay = allDay;
            StartTime = startTime;
            EndTime = endTime;
            MonitoringProfileKey = monitoringProfileKey;
            OutputFormatName = outputFormatName;
            ScreenShot = screenShot;
        }

        /// <summary>Names the e-mail uniquely.</summary>
        public string Name { get; }

        public string EmailAddress { get; }

        /// <summary>Sends the text of the device's linked media with the event.</summary>
        public bool LinkedText { get; }

        public bool Sms { get; }

        public bool Disabled { get; }

        public bool AllDay { get; }

        public DateTime? StartTime { get; }

        public DateTime? EndTime { get; }

        public int? MonitoringProfileKey { get; }

        public string OutputFormatName { get; }

        public bool ScreenShot { get; }
    }

    /// <summary>A pager that events are sent to through the TAP modem, in the hours as an Email.</summary>
    public sealed class TapPager
    {
        public TapPager(string name, string phoneNumber, string pin, bool disabled, bool allDay, DateTime? startTime, DateTime? endTime, int? monitoringProfileKey, string outputFormatName)
        {
            Name = name;
            PhoneNumber = phoneNumber;
            Pin = pin;
            Disabled = disabled;
            AllDay = allDay;
            StartTime = startTime;
            EndTime = endTime;
            MonitoringProfileKey = monitoringProfileKey;
            OutputFormatName = outputFormatName;
        }

        /// <summary>Names the pager uniquely.</summary>
        public string Name { get; }

        public string PhoneNumber { get; }

        public string Pin { get; }

        public bool Disabled { get; }

        public bool AllDay { get; }

        public DateTime? StartTime { get; }

        public DateTime? EndTime { get; }

        public int? MonitoringProfileKey { get; }

        public string OutputFormatName { get; }
    }

    /// <summary>How the TAP modem dials the pagers.</summary>
    public sealed class TapPagerModem
    {
        public TapPagerModem(int dialingDelay, int retryDelay, int retryCount, int timeOut)
        {
            DialingDelay = dialingDelay;
            RetryDelay = retryDelay;
            RetryCount = retryCount;
            TimeOut = timeOut;
        }

        public int DialingDelay { get; }

        public int RetryDelay { get; }

        public int RetryCount { get; }

        public int TimeOut { get; }
    }

    /// <summary>The SMTP server that the e-mails are sent through.</summary>
    public sealed class EmailServerConfig
    {
        public EmailServerConfig(string smtpServer, string subjectLine, string returnAddress, int port, string username, string password, bool isSsl)
        {
            SmtpServer = smtpServer;
            SubjectLine = subjectLine;
            ReturnAddress = returnAddress;
            Port = port;
            Username = username;
            Password = password;
            IsSsl = isSsl;
        }

        public string SmtpServer { get; }

        public string SubjectLine { get; }

        public string ReturnAddress { get; }

        public int Port { get; }

        public string Username { get; }

        public string Password { get; }

        public bool IsSsl { get; }
    }

    /// <summary>The printer that events are printed on as they come.</summary>
    public sealed class Printer
    {
        public Printer(bool disabled, int? monitoringProfileKey, string outputFormatName)
        {
            Disabled = disabled;
            MonitoringProfileKey = monitoringProfileKey;
            OutputFormatName = outputFormatName;
        }

        public bool Disabled { get; }

        public int? MonitoringProfileKey { get; }

        public string OutputFormatName { get; }
    }

    /// <summary>
    /// A smoke-control device of a panel that locks the control out of this workstation, or with
    /// IsLocalControl the one that gives it control.
    /// </summary>
    public sealed class SmokeControlLockOutDevice
    {
        public SmokeControlLockOutDevice(int id, int network, string node, string device, bool isLocalControl, string workstationLabel)
        {
            Id = id;
            Network = network;
            Node = node;
            Device = device;
            IsLocalControl = isLocalControl;
            WorkstationLabel = workstationLabel;
        }

        /// <summary>0 for a device that is not stored yet.</summary>
        public int Id { get; }

        public int Network { get; }

        public string Node { get; }

        public string Device { get; }

        public bool IsLocalControl { get; }

        /// <summary>Names the workstation that holds control while the device is active.</summary>
        public string WorkstationLabel { get; }
    }

    /// <summary>The key switch module that enables smoke control; Network 0 when there is none.</summary>
    public sealed class SmokeControlKeyConfiguration
    {
        public SmokeControlKeyConfiguration()
        {
        }

        public SmokeControlKeyConfiguration(int id, int network, string node, string module)
        {
            Id = id;
            Network = network;
            Node = node;
            Module = module;
        }

        public int Id { get; }

        public int Network { get; }

        public string Node { get; }

        public string Module { get; }
    }

    /// <summary>Who is reached during test monitoring, and for how many hours from StartTime.</summary>
    public sealed class TestMonitoringContactDetails
    {
        public int Id { get; set; }

        public int UserID { get; set; }

        public string UserName { get; set; }

        public string ContactNo { get; set; }

        public string EmailID { get; set; }

        public string Description { get; set; }

        public int TimeOut { get; set; }

        public DateTime StartTime { get; set; }

        /// <summary>StartTime and TimeOut hours, as read.</summary>
        public DateTime EndTime { get; set; }
    }
}
