/*
 * Checks that ModuleCatalog constructs and initializes modules in registration order and disposes
 * them in reverse, using two modules that write to a shared log. A second test checks that
 * DataModule.Initialize lays out LiveData under the static root and exposes its system file
 * locator, data store and hardware key. The static Log list records every constructor, Initialize
 * and Dispose call in the order it happens.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Matrix.Common;
using Matrix.ConfigurationTool;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // DataModule creates LiveData under MatrixApplication's static root.
    [Collection("MatrixApplication")]
    public sealed class ModuleCatalogTests : IDisposable
    {
        /// <summary>
        /// Static because the catalog constructs First and Second itself, so the modules cannot be
        /// handed a per-test list.
        /// </summary>
        private static readonly List<string> Log = new List<string>();

        private readonly string root = Path.Combine(Path.GetTempPath(), "ModuleCatalogTests-" + Guid.NewGuid());

        public ModuleCatalogTests()
        {
            Directory.CreateDirectory(root);
            MatrixApplication.RootPath = root;
        }

        public void Dispose()
        {
            Directory.Delete(root, true);
        }

        // Second takes First, which the catalog hands over as the one instance it already initialized.
        [Fact]
        public void ModulesInitializeInOrderAndDisposeInReverse()
        {
            // AddModule returns the catalog, letting registrations chain; First is registered
            // before Second.
            var catalog = new ModuleCatalog().AddModule<First>().AddModule<Second>();

            catalog.Load();
            catalog.Unload();

            // Construction and initialization alternate module by module, and disposal runs in the
            // reverse order.
            Assert.Equal(new[] { "new First", "init First", "new Second", "init Second", "dispose Second", "dispose First" }, Log);
        }

        [Fact]
        public void TheDataModuleCreatesLiveDataUnderTheRoot()
        {
            var module = new DataModule();

            module.Initialize();

            Assert.True(Directory.Exists(Path.Combine(root, "LiveData")));
            var configuration = module.SystemFileLocator.GetLocalConfigurationSystem();
            // Assert.Same shows that the locator returns the file system's own configuration
            // system object.
            Assert.Same(module.MatrixFileSystem.ConfigurationSystem, configuration);
            Assert.Equal(Path.Combine(root, "LiveData", "ConfigurationSystem"), configuration.Directory);
            Assert.NotNull(module.DataStore);
            Assert.NotNull(module.HardwareKey);
            module.Dispose();
        }

        public class First : IModule
        {
            public First()
            {
                Log.Add("new First");
            }

            public void Initialize() => Log.Add("init First");

            public void Dispose() => Log.Add("dispose First");
        }

        public class Second : IModule
        {
            /// <summary>
            /// The First parameter is not used in the body; it only makes the catalog supply First
            /// when constructing Second.
            /// </summary>
            public Second(First first)
            {
                Log.Add("new Second");
            }

            public void Initialize() => Log.Add("init Second");

            public void Dispose() => Log.Add("dispose Second");
        }
    }
}
