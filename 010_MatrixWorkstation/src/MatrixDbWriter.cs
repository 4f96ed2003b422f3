/*
 * Batches node, device and user changes and writes them to the matrix database on a dedicated STA
 * thread. Write calls add to MatrixDbWriteQueue under a lock on the queue. Roughly once a second
 * the thread takes a snapshot and applies nodes, then devices, then users through the AddOrUpdate
 * extensions. When new nodes were inserted, it refreshes networks in the module's cache and raises
 * NewNodeUpdateEvent on the WPF dispatcher. Dispose clears IsRunning and blocks until the loop
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Matrix.Common;

namespace Matrix.Workstation
{
	internal static class MatrixDbWriterExtensions
	{
		/// <summary>
		/// Nodes with a network address of 0 or less are skipped. A missing node joins newNodes
		/// only when NewNode succeeds. An existing row is rewritten when the type differs (type 0
		/// is ignored) or the description differs. Exceptions are logged, so one failing item does
		/// not stop the batch.
		/// </summary>
		public static void AddOrUpdate(this IMatrixDB source, INode node, List<INode> newNodes)
		{
			try
			{
				if (node.Network.Address > 0)
				{
					DbNode dbNode = default(DbNode);
					if (source.GetNode(ref dbNode, node.Network.Address, node.Address) == false)
					{
						if (source.NewNode(ref dbNode, node.Network.Address, node.Address, node.Description, node.NodeType.Id))
						{
							newNodes.Add(node);
						}
					}
					else if ((dbNode.NodeType != node.NodeType.Id && node.NodeType.Id != 0) || dbNode.Description != node.Description)
					{
						if (node.NodeType.Id != 0)
							dbNode.NodeType = node.NodeType.Id;
						dbNode.Description = node.Description;
						source.WriteNode(ref dbNode);
					}
				}
			}
			catch (Exception ex)
			{
				LoggerProvider.Current.Log(ex);
			}
		}

		/// <summary>
		/// Null fields become empty strings on insert, and on update an empty description keeps the
		/// stored one.
		/// </summary>
		public static void AddOrUpdate(this IMatrixDB source, IDevice device)
		{
			try
			{
				DbDevice dbDevice = default(DbDevice);
				if (source.GetDevice(ref dbDevice, device.Node.Network.Address, device.Node.Address, device.Address) == false)
				{
					source.NewDevice(ref dbDevice, device.Node.Network.Address, device.Node.Address ?? string.Empty, device.Address ?? string.Empty,
						device.Description ?? string.Empty, device.DeviceType.Id, device.AutoNavigation, device.PointAlias ?? string.Empty);
				}
				else if ((device.DeviceType.Id != 0 && dbDevice.DeviceType != device.DeviceType.Id) || dbDevice.Description != device.Description)
				{
					if (device.DeviceType.Id != 0)
						dbDevice.DeviceType = device.DeviceType.Id;
					dbDevice.Description = !string.IsNullOrEmpty(device.Description) ? device.Description : dbDevice.Description;
					source.WriteDevice(ref dbDevice);
				}
			}
			catch (Exception ex)
			{
				LoggerProvider.Current.Log(ex);
			}
		}

		/// <summary>
		/// Users are only updated, never created, and only the password algorithm and hash are
		/// copied.
		/// </summary>
		public static void AddOrUpdate(this IMatrixDB source, User user)
		{
			try
			{
				DbUser dbUser = default(DbUser);
				if (source.GetUser(ref dbUser, user.Id))
				{
					dbUser.PasswordAlgorithm = user.PasswordAlgorithm;
					dbUser.PasswordHash = user.PasswordHash;
					source.WriteUser(ref dbUser);
				}
			}
			catch (Exception ex)
			{
				LoggerProvider.Current.Log(ex);
			}
		}
	}

	internal sealed class MatrixDbWriteQueue
	{
		/// <summary>
		/// Keyed dictionaries collapse repeated writes of the same key before the next pop, so only
		/// the latest object is written.
		/// </summary>
		private Dictionary<string, INode> NodeQueue { get; } = new Dictionary<string, INode>();
		private Dictionary<string, IDevice> DeviceQueue { get; } = new Dictionary<string, IDevice>();
		private Dictionary<int, User> UserQueue { get; } = new Dictionary<int, User>();

		public void Add(User user) => UserQueue.AddOrReplace(user.Id, user);

		public void Add(IDevice device) => DeviceQueue.AddOrReplace(device.Key, device);

		public void Add(INode node) => NodeQueue.AddOrReplace(node.Key, node);

		public IEnumerable<object> Pop()
		{
			// ToList is required before Clear, because the Concat chain is deferred over the live
			// dictionaries and would otherwise yield nothing.
			var queue = Enumerable.Empty<object>().Concat(NodeQueue.Values).Concat(DeviceQueue.Values).Concat(UserQueue.Values).ToList();
			Clear();
			return queue;
		}

		private void Clear()
		{
			NodeQueue.Clear();
			DeviceQueue.Clear();
			UserQueue.Clear();
		}
	}

	internal sealed class MatrixDbWriter : IDisposable
	{
		private MatrixDbWriteQueue Queue { get; } = new MatrixDbWriteQueue();
		/// <summary>
		/// The writer thread sets this when its loop exits, and Dispose waits on it.
		/// </summary>
		private ManualResetEvent NotRunning { get; } = new ManualResetEvent(false);

		public MatrixDbWriter(IMatrixDB db, DataModule dataModule)
		{
			Db = db;
			Data = dataModule;
			var thread = new Thread(Run)
			{
				Priority = ThreadPriority.AboveNormal
			};
			thread.SetApartmentState(ApartmentState.STA);
			// IsRunning is set before Start so the loop's first check passes.
			IsRunning = true;
			thread.Start();
		}

		public DataModule Data { get; set; }
		private IMatrixDB Db { get; }

		private bool IsRunning { get; set; }

		public event EventHandler NewNodeUpdateEvent;

		public void Dispose()
		{
			// Dispose can wait through a whole pass, including the one-second sleep. Items popped
			// but not yet applied are dropped once TakeWhile sees IsRunning false.
			IsRunning = false;
			NotRunning.WaitOne();
			NotRunning.Dispose();
		}

		public void Write(IDevice device)
		{
			lock (Queue)
			{
				Queue.Add(device);
			}
		}

		public void Write(INode node)
		{
			lock (Queue)
			{
				Queue.Add(node);
			}
		}

		public void Write(User user)
		{
			lock (Queue)
			{
				Queue.Add(user);
			}
		}

		private void Run()
		{
			var newNodes = new List<INode>();
			// The loop also ends when the application reports it is no longer running, which sets
			// NotRunning without any Dispose call.
			while (IsRunning && ((App) App.Current).IsRunning)
			{
				newNodes.Clear();
				IList<object> queue;
				lock (Queue)
				{
					queue = Queue.Pop().ToList();
				}

				// Within one snapshot, a node queued with its devices is applied before them.
				queue.TakeWhile(n => IsRunning).TryCast<INode>().ForEach(n => Db.AddOrUpdate(n, newNodes));

				queue.TakeWhile(d => IsRunning).TryCast<IDevice>().ForEach(d => Db.AddOrUpdate(d));

				queue.TakeWhile(u => IsRunning).TryCast<User>().ForEach(u => Db.AddOrUpdate(u));

				if (newNodes.Count > 0)
				{
					UpdateNetworksAndTestMonitoringProfile(newNodes);
				}

				Thread.Sleep(1000);
			}

			NotRunning.Set();
			Db.Dispose();
		}

		/// <summary>
		/// Nothing happens when Data is null, and errors are logged. The event is posted to the UI
		/// thread with BeginInvoke and null arguments.
		/// </summary>
		public void UpdateNetworksAndTestMonitoringProfile(List<INode> newNodes)
		{
			try
			{
				if (Data != null)
				{
					Data.MatrixDataCache.UpdateNetworksAndTestMonitoringProfile(Db, newNodes);
					global::System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() => NewNodeUpdateEvent?.Invoke(this, null)));
				}
			}
			catch (Exception ex)
			{
				LoggerProvider.Current.Log("Exception in UpdateNetworksAndTestMonitoringProfile() : " + ex.ToString(), true);
			}
		}
	}
}
