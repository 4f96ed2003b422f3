using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Reflection;
using Matrix.Common;
using Matrix.Workstation;
using Xunit;

namespace Matrix.Tests.Workstation
{
    // The Workstation's start: the licence gate, and what AppExecution holds for the modules behind it. In the collection of
    // the other tests that make an AppExecution, since the newest one is Current.
    [Collection("MatrixApplication")]
    public sealed class StartTests
    {
        [Fact]
        public void Start_StopsAtTheLicenceGate()
        {
            var e = Assert.Throws<AppStartException>(() => new AppExecution(new ModuleCatalogFactory()).Start());
            Assert.Equal(MLStrings.LicenseRequired, e.Message);
        }

        private class Item : IDisposable
        {
            public List<Item> Log;
            public void Dispose() => Log.Add(this);
        }

        private sealed class LaterItem : Item { }

        [Fact]
        public void Execution_CachesOnePerTypeAndHoldsEventsUntilLoaded()
        {
            var execution = new AppExecution(new ModuleCatalogFactory());
            var log = new List<Item>();
            var first = new Item { Log = log };
            var later = new LaterItem { Log = log };
            execution.Persistence.Add(new Item { Log = log });
            execution.Persistence.Add(first);
            execution.Persistence.Add(later);
            Assert.Same(first, execution.Persistence.GetOrAdd<Item>(() => throw new InvalidOperationException()));
            execution.Persistence.Dispose(); // as AppExecution.Dispose ends (its Stop reaches the Dispatcher, absent under Mono)
            Assert.Equal(new Item[] { later, first }, log);

            var aggregator = new EventAggregator();
            var seen = new List<string>();
            aggregator.Publish("before");
            aggregator.GetEvent<string>().Subscribe(seen.Add);
            aggregator.Publish("waiting");
            Assert.Empty(seen);
            // Behind the licence gate Start can't publish IsLoaded; this is the value its end publishes.
            ((ISubject<bool>)typeof(AppExecution).GetField("_isLoaded", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(execution)).OnNext(true);
            aggregator.Publish("after");
            Assert.Equal(new[] { "before", "waiting", "after" }, seen);
        }
    }
}
