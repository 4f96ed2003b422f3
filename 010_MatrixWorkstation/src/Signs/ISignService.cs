/*
 * Overrides messages on signs and releases them. It exposes the sign servers and an override
 * switch, and it raises events when a server, a sign or the ability to send messages changes.
 */
using System;
using System.Collections.Generic;

namespace Matrix.Workstation.Signs
{
    internal interface ISignService
    {
        event EventHandler CanSendMessagesChanged;
        event EventHandler<SignServerUpdateEventArgs> SignServerUpdate;
        event EventHandler<SignUpdateEventArgs> SignUpdate;

        bool CanSendMessages { get; }
        bool IsOverrideEnabled { get; set; }

        IEnumerable<ISignServer> Servers { get; }

        /// <summary>
        /// A sign is addressed by its server's int id and the sign's name.
        /// </summary>
        void Override(int server, string sign, string message);
        void Release(int server, string sign);
    }
}
