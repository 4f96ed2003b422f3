using System;
using System.IO;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation;
using Unity;
using Xunit;

namespace Matrix.Tests.Workstation
{
    [Collection("MatrixApplication")]
    public sealed class ModuleCatalogTests : IDisposable
    {
        private readonly string root = Path.Combine(Path.GetTempPath(), "ModuleCatalogTests-" + Guid.NewGuid());
        public ModuleCatalogTests()
        {
            MatrixApplication.RootPath = root;
            var fs = new MatrixFileSystem();
            Directory.CreateDirectory(fs.Applications.Directory);
            MstStatDB.Create(fs.Applications.MstStatDbFile);
            WorkstationDB.Create(fs.Applications.WorkstationDbTemplateFile);
        }

        public void Dispose()
        {
            try { Directory.Delete(root, true); } catch { }
        }

        // Job 2 behind the licence gate: Unity builds all 32 modules, once each, in the factory's order. Under Mono the
        // start stops in the first module, ModularizationModule (its IPC channel is not securable), before DataModule's splash window.
        [Fact]
        public void TheCatalogResolvesTheModulesInOrderAndLoadStopsAtModularizationUnderMono()
        {
            var container = new UnityContainer();
            container.RegisterInstance(new AppExecution(new ModuleCatalogFactory()));
            var catalog = new ModuleCatalogFactory().Create(container);
            var modules = ((System.Collections.Generic.ICollection<Type>)catalog.GetType().GetProperty("Modules", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(catalog)).ToList();
            Assert.Equal(32, modules.Count);
            Assert.Equal(new[] { typeof(ModularizationModule), typeof(DataModule) }, modules.Take(2));
            Assert.Equal(typeof(WorkstationWindowModule), modules.Last());
            Assert.All(modules, m => Assert.Same(container.Resolve(m), container.Resolve(m)));
            Assert.ThrowsAny<System.Runtime.Remoting.RemotingException>(() => catalog.Load());
        }
    }
}
