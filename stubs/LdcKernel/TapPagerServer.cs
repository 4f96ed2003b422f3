// Stand-in: the TAP pager modem server of the native kernel (a device). No modem is dialled: each
// attempt of a page is recorded in Pages and answered by Answer (delivered unless a test says
// otherwise); a failed page is tried again RetryCount times, RetryDelay seconds apart, and Service
// raises PageResult once per page with its last answer.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Matrix.Common.Interop.LdcTap;

namespace Matrix.Common
{
    public sealed class TapPagerServer
    {
        private readonly List<TapPage> pending = new List<TapPage>();
        private readonly ConcurrentQueue<TapPage> pages = new ConcurrentQueue<TapPage>();
        private int retryCount;
        private int retryDelay;

        /// <summary>
        /// The workstation's one modem.
        /// </summary>
        public static TapPagerServer Instance { get; } = new TapPagerServer();

        public event EventHandler<TapPagerServerResultEventArgs> PageResult;

        public bool IsShutdown { get; private set; }

        /// <summary>
        /// Every dial attempt so far, oldest first.
        /// </summary>
        public IEnumerable<TapPage> Pages => pages;

        /// <summary>
        /// What the pager network answers to an attempt; null: the page is delivered.
        /// </summary>
        public Func<TapPage, TapDriverResult> Answer { get; set; }

        /// <summary>
        /// Delays and timeout are in seconds; a negative value, or fewer than one page per call, is refused.
        /// </summary>
        public TapDriverResult Configure(int dialingDelay, int retryCount, int retryDelay, int timeOut, int maxPerCall)
        {
            if (dialingDelay < 0 || retryCount < 0 || retryDelay < 0 || timeOut < 0 || maxPerCall < 1)
                return TapDriverResult.INVALID_PARAMETER;

            this.retryCount = retryCount;
            this.retryDelay = retryDelay;
            return TapDriverResult.NO_ERROR;
        }

        public void Send(string messageId, string phoneNumber, string pin, string message)
        {
            if (!IsShutdown)
                pending.Add(new TapPage(messageId, phoneNumber, pin, message));
        }

        /// <summary>
        /// Dials the pages that are due and reports those that are done.
        /// </summary>
        public void Service()
        {
            foreach (var page in pending.Where(p => p.Due <= DateTime.Now).ToList())
            {
                pages.Enqueue(page);
                var result = Answer?.Invoke(page) ?? TapDriverResult.NO_ERROR;

                if (result != TapDriverResult.NO_ERROR && page.Retries++ < retryCount)
                {
                    page.Due = DateTime.Now.AddSeconds(retryDelay);
                    continue;
                }

                pending.Remove(page);
                PageResult?.Invoke(this, new TapPagerServerResultEventArgs(page.MessageId, result));
            }
        }

        /// <summary>
        /// Drops the pages not yet sent; the server takes no more.
        /// </summary>
        public void Shutdown()
        {
            IsShutdown = true;
            pending.Clear();
        }
    }

    public sealed class TapPage
    {
        public TapPage(string messageId, string phoneNumber, string pin, string message)
        {
            MessageId = messageId;
            PhoneNumber = phoneNumber;
            Pin = pin;
            Message = message;
        }

        public string MessageId { get; }

        public string PhoneNumber { get; }

        public string Pin { get; }

        public string Message { get; }

        internal int Retries { get; set; }

        internal DateTime Due { get; set; }
    }

    public sealed class TapPagerServerResultEventArgs : EventArgs
    {
        public TapPagerServerResultEventArgs(string messageId, TapDriverResult result)
        {
            MessageId = messageId;
            Result = result;
        }

        public string MessageId { get; }

        public TapDriverResult Result { get; }
    }
}
