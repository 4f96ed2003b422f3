// Stand-in: the kernel's NFN properties component, which browses the objects of the NFN panels
// (tree, property pages, commands, walk tests) over a client's connection. No panel is reached:
// each request is recorded in the client's Sent (named "Nfn." and the call), and the replies are
// what a test hands in through Reply, raised by the next Service.
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.RegularExpressions;
using Matrix.Common.Interop.LdcClientKernel;
using Matrix.Common.Interop.LdcSharedKernel;

namespace Matrix.Common
{
    public sealed class NfnProperties
    {
        private static readonly ConcurrentDictionary<IntPtr, NfnProperties> running = new ConcurrentDictionary<IntPtr, NfnProperties>();

        private readonly ConcurrentQueue<NfnDataReceivedEventArgs> replies = new ConcurrentQueue<NfnDataReceivedEventArgs>();
        private readonly IntPtr clientHandle;
        private readonly Client client;

        public NfnProperties(IntPtr clientHandle)
        {
            this.clientHandle = clientHandle;
            client = Client.FromHandle(clientHandle);
        }

        /// <summary>
        /// Raised by Service for each reply: an answer to the oldest request, or (IsAsync) a tree update.
        /// </summary>
        public event EventHandler<NfnDataReceivedEventArgs> DataReceived;

        public bool IsRunning { get; private set; }

        /// <summary>
        /// The running instance on the client with this handle, or null.
        /// </summary>
        public static NfnProperties Of(IntPtr clientHandle)
        {
            return running.TryGetValue(clientHandle, out var nfn) ? nfn : null;
        }

        /// <summary>
        /// Queues a reply of the panels for the next Service.
        /// </summary>
        public void Reply(object data, bool isAsync = false)
        {
            replies.Enqueue(new NfnDataReceivedEventArgs(data, isAsync));
        }

        public void Start()
        {
            IsRunning = true;
            running[clientHandle] = this;
        }

        public void Stop()
        {
            IsRunning = false;
            running.TryRemove(clientHandle, out _);
        }

        /// <summary>
        /// Raises the replies handed in since the last call, on the calling thread.
        /// </summary>
        public void Service()
        {
            while (replies.TryDequeue(out var reply))
                DataReceived?.Invoke(this, reply);
        }

        /// <summary>
        /// The NFN data-structure number of a loop point: loop × 1000 + the detector, or + 500 + the
        /// module (L2D15 gives 2015, L2M3 gives 2503); 0 for any other address.
        /// </summary>
        public static int GetNfnDsNum(string deviceAddress)
        {
            var match = Regex.Match(deviceAddress ?? "", @"^L(\d+)([DM])(\d+)$");
            if (!match.Success)
                return 0;
            return int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture) * 1000
                + (match.Groups[2].Value == "M" ? 500 : 0)
                + int.Parse(match.Groups[3].Value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The Matrix node type of an NFN node type; the stand-in knows one numbering for both.
        /// </summary>
        public static int GetMatrixNodeType(int nfnNodeType) => nfnNodeType;

        /// <summary>
        /// The point address of an NFN data-structure number, the reverse of GetNfnDsNum (2015 gives
        /// L2D15, 2503 gives L2M3); empty when it names no loop point. The stand-in's addresses do
        /// not depend on the node type.
        /// </summary>
        public static string GetMatrixPointAddress(int dsNum, int matrixNodeType)
        {
            var loop = dsNum / 1000;
            var point = dsNum % 1000;
            if (loop <= 0 || point % 500 == 0)
                return string.Empty;
            return point > 500 ? $"L{loop}M{point - 500}" : $"L{loop}D{point}";
        }

        public void AddDevice(int network, string node, string device) => Send(nameof(AddDevice), network, node, device);

        public void SetPermissions(long permissions, int massNotificationMode) => Send(nameof(SetPermissions), permissions, massNotificationMode);

        public void SendEvent(EvntPlStructEvent panelEvent, bool isActive) => Send(nameof(SendEvent), panelEvent, isActive);

        public void SendConnectionFault(ClientEventDataConnFault fault) => Send(nameof(SendConnectionFault), fault);

        public void SendTransaction(ClientEventDataTrans transaction) => Send(nameof(SendTransaction), transaction);

        public void GetRoot() => Send(nameof(GetRoot));

        public void GetSubTreeItems(string subTreeId) => Send(nameof(GetSubTreeItems), subTreeId);

        public void GetProperties(string propertyPageId) => Send(nameof(GetProperties), propertyPageId);

        public void GetCommands(string commandSetId) => Send(nameof(GetCommands), commandSetId);

        public void ExecuteCommand(string deviceId, string commandId) => Send(nameof(ExecuteCommand), deviceId, commandId);

        public void GetWalkTestMode(string treeItemId) => Send(nameof(GetWalkTestMode), treeItemId);

        public void StartLoopWalkTest(string treeItemId, bool advanced, byte[] loops) => Send(nameof(StartLoopWalkTest), treeItemId, advanced, loops);

        public void StartZoneWalkTest(string treeItemId, bool advanced, int zone) => Send(nameof(StartZoneWalkTest), treeItemId, advanced, zone);

        public void StartDetectorWalkTest(string treeItemId, bool advanced, string detector) => Send(nameof(StartDetectorWalkTest), treeItemId, advanced, detector);

        public void StartPanelWalkTest(string treeItemId, bool advanced) => Send(nameof(StartPanelWalkTest), treeItemId, advanced);

        public void StopWalkTest(string treeItemId) => Send(nameof(StopWalkTest), treeItemId);

        public void StartNextTestWalkTest(string treeItemId) => Send(nameof(StartNextTestWalkTest), treeItemId);

        public void SaveProperty(string propertyId, string newValue) => Send(nameof(SaveProperty), propertyId, newValue);

        public void GetDeviceLocation(int network, string node, int dsNum) => Send(nameof(GetDeviceLocation), network, node, dsNum);

        private void Send(string call, params object[] arguments) => client?.Record("Nfn." + call, arguments);
    }

    public sealed class NfnDataReceivedEventArgs : EventArgs
    {
        public NfnDataReceivedEventArgs(object data, bool isAsync)
        {
            Data = data;
            IsAsync = isAsync;
        }

        /// <summary>
        /// The reply: tree items, a property page, commands, a result, or an NfnError.
        /// </summary>
        public object Data { get; }

        /// <summary>
        /// A tree update that the panels sent unasked, not an answer.
        /// </summary>
        public bool IsAsync { get; }
    }
}
