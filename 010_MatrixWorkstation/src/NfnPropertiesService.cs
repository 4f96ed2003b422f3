/*
 * Turns calls on an NfnProperties instance into observables. The constructor starts that instance
 * from the client handle and registers the devices it takes from the data cache. It then starts
 * three helpers on the instance: an event forwarder, a permission updater, and a response
 * processor that receives the shared request queue and raises TreeUpdatedAsync. Each public
 * request method returns a cold observable built by GetRequester, which on subscription issues the
 * call and then queues the observer for the processor. Dispose stops the helpers before stopping
 * the instance.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui;
using Matrix.Workstation.Client;
using Matrix.Workstation.Users;
using Matrix.Workstation.ViewModels;

namespace Matrix.Workstation
{
    internal sealed class NfnPropertiesService : IDisposable
    {
        /// <summary>
        /// Holds the observers of issued requests, typed as object because their result types
        /// differ; the response processor reads the same queue.
        /// </summary>
        private ConcurrentQueue<object> RequestQueue { get; } = new ConcurrentQueue<object>();

        public NfnPropertiesService(
            ClientTransport client,
            IMatrixDataCache matrixDataCache,
            IEventAggregator eventAggregator,
            IUserLoginService userLoginService)
        {
            Client = client;
            MatrixDataCache = matrixDataCache;
            EventAggregator = eventAggregator;
            UserLoginService = userLoginService;

            // The instance is started before any helper receives it.
            Nfn = StartNfn(Client.GetHandle(), MatrixDataCache);

            EventForwarder = NfnPropertiesClientEventForwarder.Run(EventAggregator, Client, Nfn);
            PermissionUpdater = NfnPermissionUpdater.Run(EventAggregator, UserLoginService, MatrixDataCache, Nfn);

            ResponseProcessor = NfnPropertiesResponseProcessor.Run(
                Nfn,
                RequestQueue,
                treeItems =>
                {
                    // Tree updates are dropped when nothing is subscribed.
                    TreeUpdatedAsync?.Invoke(this, treeItems);
                });
        }

        public event EventHandler<IReadOnlyCollection<NfnTreeItem>> TreeUpdatedAsync;

        private ClientTransport Client { get; }

        private IEventAggregator EventAggregator { get; }

        private IMatrixDataCache MatrixDataCache { get; }

        private IUserLoginService UserLoginService { get; }

        private NfnProperties Nfn { get; }

        private IDisposable EventForwarder { get; }

        private IDisposable PermissionUpdater { get; }

        private IDisposable ResponseProcessor { get; }

        public void Dispose()
        {
            EventForwarder.Dispose();
            PermissionUpdater.Dispose();
            ResponseProcessor.Dispose();

            // Stopping goes through ExecuteRunning, the same path the requests use.
            Nfn.ExecuteRunning(nfn =>
            {
                nfn.Stop();
            });
        }

        /// <summary>
        /// Nothing is sent until subscription, and every subscription sends a new request and
        /// queues its own observer.
        /// </summary>
        public IObservable<IReadOnlyCollection<NfnTreeItem>> GetRoot()
        {
            return GetRequester<IReadOnlyCollection<NfnTreeItem>>(nfn =>
            {
                nfn.GetRoot();
            });
        }

        public IObservable<IReadOnlyCollection<NfnTreeItem>> GetSubTreeItems(string subTreeId)
        {
            return GetRequester<IReadOnlyCollection<NfnTreeItem>>(nfn =>
            {
                nfn.GetSubTreeItems(subTreeId);
            });
        }

        public IObservable<NfnPropertyPage> GetProperties(string propertyPageId)
        {
            return GetRequester<NfnPropertyPage>(nfn =>
            {
                nfn.GetProperties(propertyPageId);
            });
        }

        public IObservable<NfnCommandCollection> GetCommands(string commandSetId)
        {
            return GetRequester<NfnCommandCollection>(nfn =>
            {
                nfn.GetCommands(commandSetId);
            });
        }

        public IObservable<NfnCommandResult> ExecuteCommand(string deviceId, string commandId)
        {
            return GetRequester<NfnCommandResult>(nfn =>
            {
                nfn.ExecuteCommand(deviceId, commandId);
            });
        }

        public IObservable<NfnNodeWalkTestState> GetWalkTestMode(string treeItemId)
        {
            return GetRequester<NfnNodeWalkTestState>(nfn =>
            {
                nfn.GetWalkTestMode(treeItemId);
            });
        }

        public IObservable<NfnWalkTestCommandResult> StartLoopWalkTest(string treeItemId, bool advanced, IEnumerable<int> loops)
        {
            // The loops are sorted and narrowed to bytes when this method is called, not on
            // subscription; for example loops 3, 1, 2 become the bytes 1, 2, 3.
            var loopBytes = loops.OrderBy(loop => loop).Select(loop => (byte)loop).ToArray();

            return GetRequester<NfnWalkTestCommandResult>(nfn =>
            {
                nfn.StartLoopWalkTest(treeItemId, advanced, loopBytes);
            });
        }

        public IObservable<NfnWalkTestCommandResult> StartZoneWalkTest(string treeItemId, int zone)
        {
            return GetRequester<NfnWalkTestCommandResult>(nfn =>
            {
                // The zone walk test always passes false as its second argument.
                nfn.StartZoneWalkTest(treeItemId, false, zone);
            });
        }

        public IObservable<NfnWalkTestCommandResult> StartDetectorWalkTest(string treeItemId, bool advanced, int loop, int detector)
        {
            return GetRequester<NfnWalkTestCommandResult>(nfn =>
            {
                // The detector is addressed by a string built from both numbers, so loop 2 and
                // detector 15 give "L2D15".
                nfn.StartDetectorWalkTest(treeItemId, advanced, $"L{loop}D{detector}");
            });
        }

        public IObservable<NfnWalkTestCommandResult> StartPanelWalkTest(string treeItemId, bool advanced)
        {
            return GetRequester<NfnWalkTestCommandResult>(nfn =>
            {
                nfn.StartPanelWalkTest(treeItemId, advanced);
            });
        }

        public IObservable<NfnWalkTestCommandResult> StopWalkTest(string treeItemId)
        {
            return GetRequester<NfnWalkTestCommandResult>(nfn =>
            {
                nfn.StopWalkTest(treeItemId);
            });
        }

        public IObservable<NfnWalkTestCommandResult> StartNextTestWalkTest(string treeItemId)
        {
            return GetRequester<NfnWalkTestCommandResult>(nfn =>
            {
                nfn.StartNextTestWalkTest(treeItemId);
            });
        }

        public IObservable<NfnPropertyUpdateResult> SaveProperty(string propertyId, string newValue)
        {
            return GetRequester<NfnPropertyUpdateResult>(nfn =>
            {
                nfn.SaveProperty(propertyId, newValue);
            });
        }

        public IObservable<DeviceLocation> GetDeviceLocation(IDevice device, bool isExactMatchRequired)
        {
            var deviceLocationRequest = GetRequester<NfnTreeItemLocation>(nfn =>
            {
                // The node address loses any leading or trailing 'N' characters and is left-padded
                // with zeros to three characters, so "N5" becomes "005"; longer values stay whole.
                nfn.GetDeviceLocation(
                device.Node.Network.Address,
                device.Node.Address.Trim('N').PadLeft(3, '0'),
                NfnProperties.GetNfnDsNum(device.Address));
            });

            // The request is not subscribed here; DeviceLocator.Find receives it along with this
            // service and the device.
            return DeviceLocator.Find(this, device, isExactMatchRequired, deviceLocationRequest);
        }

        /// <summary>
        /// Starts a new instance for the client handle, then registers every device on nodes of the
        /// classic NFN node types within networks whose type id is 17. Here the node address is
        /// passed as stored, unlike the trimmed and padded form that GetDeviceLocation sends.
        /// </summary>
        private static NfnProperties StartNfn(nint clientHandle, IMatrixDataCache matrixDataCache)
        {
            var nfn = new NfnProperties(clientHandle);

            nfn.Start();

            matrixDataCache.Networks
                .Where(n => n.NetworkType.Id == 17)
                .SelectMany(network => network.Nodes)
                .Where(node => node.NodeType.Id.In(NodeType.NfnClassicNodeTypes))
                .SelectMany(node => node.Devices)
                .ForEach(device =>
                {
                    nfn.AddDevice(
                        device.Node.Network.Address,
                        device.Node.Address,
                        device.Address);
                });

            return nfn;
        }

        /// <summary>
        /// Wraps one call on the instance in Observable.Create. The returned disposable is always
        /// empty, so unsubscribing neither cancels the request nor removes the queued observer.
        /// When Nfn is null the subscription emits nothing and never completes.
        /// </summary>
        private IObservable<T> GetRequester<T>(Action<NfnProperties> request)
        {
            return Observable.Create<T>(observer =>
            {
                var nfn = Nfn;

                if (nfn == null)
                {
                    return Disposable.Empty;
                }

                nfn.ExecuteRunning(n =>
                {
                    request(n);

                    // The observer is queued right after its request is issued, inside the same
                    // ExecuteRunning callback.
                    RequestQueue.Enqueue(observer);
                });

                return Disposable.Empty;
            });
        }
    }
}
