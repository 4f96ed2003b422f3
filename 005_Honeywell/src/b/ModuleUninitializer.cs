/*
 * Collects EventHandler callbacks on a stack and invokes them when the application domain unloads
 * or the process exits. The static constructor creates the single instance, and its constructor
 * subscribes to both events. AddHandler and the unload callback share one static lock, so
 * additions cannot interleave with the callbacks running. Because a Stack enumerates from the top,
 * the handlers run newest first.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security;
using System.Threading;
using b;

namespace b
{
	/// <summary>
	/// Handlers are stored as plain items of the inherited Stack.
	/// </summary>
	internal class ModuleUninitializer : Stack
	{
		private static object @lock;

		/// <summary>
		/// Set once by the static constructor and shared by every caller.
		/// </summary>
		internal static ModuleUninitializer _ModuleUninitializer;

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			// Becomes true only if Monitor.Enter really took the lock, so the finally block
			// releases only a lock that is held.
			bool flag = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref flag);
				// Prepares the handler ahead of time so it can be called later during unload.
				RuntimeHelpers.PrepareDelegate(handler);
				Push(handler);
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(@lock);
				}
			}
		}

		[SecurityCritical]
		static ModuleUninitializer()
		{
			@lock = new object();
			_ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			// The same method is subscribed to both DomainUnload and ProcessExit.
			EventHandler value = SingletonDomainUnload;
			AppDomain.CurrentDomain.DomainUnload += value;
			AppDomain.CurrentDomain.ProcessExit += value;
		}

		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(object source, EventArgs arguments)
		{
			bool flag = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(@lock, ref flag);
				// Walks the stack top-first, so a handler added last runs first.
				IEnumerator enumerator = GetEnumerator();
				try
				{
					// If a handler throws, the remaining ones are skipped, but the finally blocks
					// still release the lock.
					while (enumerator.MoveNext())
					{
						((EventHandler)enumerator.Current)(source, arguments);
					}
				}
				finally
				{
					IDisposable disposable = enumerator as IDisposable;
					if (disposable != null)
					{
						disposable.Dispose();
					}
				}
			}
			finally
			{
				if (flag)
				{
					Monitor.Exit(@lock);
				}
			}
		}
	}
}
