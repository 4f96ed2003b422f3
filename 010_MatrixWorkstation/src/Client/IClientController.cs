/*
 * Declares the workstation's client operations against networks, nodes and devices. Callers read
 * lists of client connections, events, gateway connections and transactions. They issue commands
 * such as acknowledge, activate, enable, reset, silence and evacuate, and they request and grant
 * DCC control. The interface also carries four reminder frequencies as read-write ints and raises
 * ImportRequested with a FileTransport.
 */
using System;
using System.Collections.Generic;
using Matrix.Common;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Workstation.Client
{
    internal interface IClientController
    {
        event EventHandler<FileTransport> ImportRequested;

        bool HasMassNotificationAudioControl { get; }
        /// <summary>
        /// The reminder frequencies are plain ints, not the reminder enums, so any mapping to those
        /// enums happens outside this interface.
        /// </summary>
        int TroubleReminderFrequency { get; set; }
        int SupervisoryReminderFrequency { get; set; }
        int FireReminderFrequency { get; set; }
        int CoAlarmReminderFrequency { get; set; }

        IEnumerable<AppAddr> GetClientConnections();
        IEnumerable<EvntPlStructEvent> GetEvents();
        IEnumerable<ClientStructConn> GetGatewayConnections();
        IEnumerable<ClientStructTrans> GetTransactions();

        void Acknowledge(int network, string node, string device, int statusId, EvntPlEnumState ackState, string action, int ackMode);
        void Activate(int network, string node, string device);
        void Deactivate(int network, string node, string device);
        /// <summary>
        /// ClearEvent names a single event by network, node, device, card number, facility code and
        /// status, while ClearEvents takes only an action and isLocal.
        /// </summary>
        void ClearEvent(int net, string node, string device, int cardNumber, string cardFacCode, int status, string action, bool isLocal);
        void ClearEvents(string action, bool isLocal);
        void Enable(int network, string node, string device);
        void EnablePointIfNotActive(int network, string node, string device, int state);
        void Evacuate(int network, string node);
        /// <summary>
        /// When isDenied is omitted it defaults to false, so the call can leave it out.
        /// </summary>
        void GrantDccControl(int network, IEnumerable<string> nodes, bool isDenied = false);
        void RequestDccControl(int network);
        void RequestNodeControl(int network, string node);
        void Reset(int network, string node, int status);
        void SendDccHeartbeat(int network);
        void SendEvent(string device, int pointType, int status, EvntPlEnumState state, string description, string eventDescription, string action);
        /// <summary>
        /// Unlike the other commands, SendMessage takes a prepared MatrixTcpProtocolWriter and a
        /// userData int instead of building the message from arguments.
        /// </summary>
        void SendMessage(int networkId, MatrixTcpProtocolWriter protWriter, int userData);
        void Silence(int network, string node);
        void SendDatabaseUpdate();
        void CreateLocalTroubleEvent(IDevice device, DateTime time, string description, bool isOffnormal);
    }
}
