/*
 * Tests for loading, login and saving in the configuration tool, run against a real directory tree
 * built in a unique temporary folder set as MatrixApplication's root. The constructor creates a
 * configuration system with its database and data file, the catalog database and the workstation
 * folder, then opens a DataStore over them. Each test drives DataLoader or SystemSavingService
 * through the shared EventAggregator, then checks the events raised, the files and rows written
 * and the dialog calls recorded. Dialogs come from the nested Double proxy, whose answer function
 * logs every method name into calls. Dispose deletes the whole tree.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Common.Ui.ViewModels;
using Matrix.ConfigurationTool;
using Prism.Events;
using Xunit;

namespace Matrix.Tests.ConfigurationTool
{
    // DataLoader and SystemSavingService work on the systems under MatrixApplication's static root.
    [Collection("MatrixApplication")]
    public sealed class DataInitializationTests : IDisposable
    {
        /// <summary>
        /// The Guid suffix gives each test instance its own tree, so no test sees files left by
        /// another.
        /// </summary>
        private readonly string root = Path.Combine(Path.GetTempPath(), "DataInitializationTests-" + Guid.NewGuid());
        private readonly MatrixFileSystem fileSystem;
        private readonly EventAggregator events = new EventAggregator();
        private readonly DataStore dataStore;
        /// <summary>
        /// Method names are appended in call order, so a test can check both whether a dialog was
        /// opened and which one came last.
        /// </summary>
        private readonly List<string> calls = new List<string>();

        // A configuration system "Site A" with its database, the catalog and the workstation folder.
        public DataInitializationTests()
        {
            MatrixApplication.RootPath = root;
            fileSystem = new MatrixFileSystem();
            fileSystem.ConfigurationSystem.CreateSubDirectories();
            MatrixDb.Create(fileSystem.ConfigurationSystem.MatrixDbFile);
            new MatrixDataFile(fileSystem.ConfigurationSystem.MatrixDataFile).Write(new MatrixData { SystemDescription = "Site A" });
            Directory.CreateDirectory(fileSystem.Applications.Directory);
            MstStatDB.Create(fileSystem.Applications.MstStatDbFile);
            Directory.CreateDirectory(Path.GetDirectoryName(fileSystem.LiveData.WorkstationDbFile));
            dataStore = new DataStore(fileSystem);
        }

        public void Dispose()
        {
            // The store is disposed before the tree is deleted, because a database file still open
            // inside root could make the recursive delete fail.
            dataStore.Dispose();
            Directory.Delete(root, true);
        }

        // The dialogs answer as a user would; each call is recorded by its method name. The copy of
        // a save as reports its progress through WPF's dispatcher, which the tests lack (Mono's has
        // no Invoke(Action)), so it stops after its first file.
        private IDialogService Dialogs(string system = null, int? user = null) => new Double<IDialogService>((name, args) =>
        {
            calls.Add(name);
            if (name == nameof(IDialogService.ShowProgress))
            {
                // The progress callback runs at once with a null reporter; only the two expected
                // failures are swallowed, so any other exception still fails the test.
                try { ((Action<IProgressReporter>)args[0])(null); }
                catch (Exception e) when (e is MissingMethodException || e is NullReferenceException) { }
            }
            // GetSystem answers with the given path and OpenLogin with the given user id, which is
            // null when none was passed; every other call gets null.
            return name == nameof(IDialogService.GetSystem) ? system : name == nameof(IDialogService.OpenLogin) ? user : null;
        }).Object;

        /// <summary>
        /// The UserLoginService gets the same dialogs as the loader, so a login prompt it raises is
        /// recorded in calls too.
        /// </summary>
        private DataLoader Loader(IDialogService dialogs) => new DataLoader(new UserLoginService(dataStore, dialogs, fileSystem), events, dialogs, fileSystem, dataStore,
            new SystemFileLocator(fileSystem), new LocalSystemImporter(fileSystem), new RemoteSystemImporter(fileSystem));

        private void SetUserSecurityLevel(int level)
        {
            // Save must be called before the loader runs, or the level is not on disk for it to
            // read.
            using (var file = new KeyValueFile(fileSystem.LiveData.SystemDataFile))
            {
                file.Set("UserSecurityLevel", level.ToString());
                file.Save();
            }
        }

        [Fact]
        public void TheLiveSystemOpensWithoutALoginWhenTheWorkstationsLoginAllowsIt()
        {
            SetUserSecurityLevel(1024);
            var ready = 0;
            events.GetEvent<DataReadyEvent>().Subscribe(() => ready++);

            // The dialog picks the live system's database file.
            Loader(Dialogs(fileSystem.LiveSystem.MatrixDbFile)).Initialize(null);

            Assert.Equal(1, ready);
            Assert.DoesNotContain(nameof(IDialogService.OpenLogin), calls);
            // The description written to the data file in the constructor has reached the store,
            // so the system was loaded.
            Assert.Equal("Site A", dataStore.SystemDescription);
        }

        // The 1024 flag counts for the live system only; another system asks for a login.
        [Fact]
        public void AnotherSystemOpensOnlyAfterTheUserLogsIn()
        {
            SetUserSecurityLevel(1024);
            var ready = 0;
            events.GetEvent<DataReadyEvent>().Subscribe(() => ready++);

            // A database path under root outside the configuration and live folders, with user 5
            // as the login's answer.
            Loader(Dialogs(Path.Combine(root, "Other", "Matrix.mdb"), 5)).Initialize(null);

            // Loading still completes exactly once, after the login.
            Assert.Equal(1, ready);
            Assert.Contains(nameof(IDialogService.OpenLogin), calls);
        }

        [Fact]
        public void AUserLogsInWithTheRightPasswordOnly()
        {
            var user = new DbUser();
            using (var db = new MatrixDb(fileSystem.ConfigurationSystem.MatrixDbFile))
            {
                db.NewUser(ref user, "Admin", LoginService.PasswordAlgorithm, LoginService.GetPasswordHash("secret"), 0, 0);
                // The name is given as "admin" while the user was stored as "Admin", so the lookup
                // tolerates the difference in case.
                var login = new LoginWindowViewModel(new LoginService(db), false) { UserName = "admin" };

                Assert.False(login.Login("wrong"));
                // A failed attempt leaves no user id behind.
                Assert.Null(login.ResultUserId);
                Assert.True(login.Login("secret"));
                Assert.Equal(user.UserKey, login.ResultUserId);
            }
        }

        [Fact]
        public void ASaveWritesTheXmlAndMarksTheSystemUpdated()
        {
            // The store is loaded before the service starts so that it has data to save.
            dataStore.Load();
            new SystemSavingService(dataStore, fileSystem, Dialogs(), events).Initialize();

            // Publishing true asks for a plain save; the save-as test publishes false.
            events.GetEvent<DataSaveRequestedEvent>().Publish(true);

            Assert.True(File.Exists(fileSystem.ConfigurationSystem.MatrixXmlFile));
            // The save stamps LastUpdate in the live system's data file.
            using (var file = new KeyValueFile(fileSystem.LiveData.SystemDataFile))
                Assert.False(string.IsNullOrEmpty(file.Get("LastUpdate", null)));
        }

        // A save as under a new description records the revisions, copies the system to live
        // under the new name and removes the folder of the old one.
        [Fact]
        public void ASaveAsKeepsTheRevisionsAndCopiesTheSystemUnderItsNewName()
        {
            // The live copy of the system as it stands, in a folder named after the current
            // description.
            var old = Path.Combine(fileSystem.LiveData.Directory, "System-Site A");
            Directory.CreateDirectory(old);
            File.WriteAllText(Path.Combine(old, SystemDirectory.MatrixDbFileName), "old");
            // A drawing among the background objects, so the save as has a file to record a
            // revision for.
            File.WriteAllText(fileSystem.ConfigurationSystem.BackgroundObjects.GetFilePath("1.draw"), "drawing");
            dataStore.Load();
            // Changing the description before publishing is what makes this save as move the
            // system to a new name.
            dataStore.MatrixData.SystemDescription = "Site B";
            new SystemSavingService(dataStore, fileSystem, Dialogs(), events).Initialize();

            events.GetEvent<DataSaveRequestedEvent>().Publish(false);

            Assert.Equal("Site B", dataStore.SystemDescription);
            List<string> revisions;
            // The revisions are read straight from the FileRevision table; only rows with revision
            // 1 are taken.
            using (var db = new DaoDatabase(fileSystem.ConfigurationSystem.MatrixDbFile))
            using (var rows = db.GetRecordset("SELECT [FileName] FROM [FileRevision] WHERE [Revision] = 1"))
                revisions = rows.Select(row => (string)row["FileName"]).ToList();
            Assert.Contains(revisions, name => name.EndsWith("1.draw"));
            Assert.Contains("Matrix.xml", revisions);
            Assert.True(Directory.GetFiles(Path.Combine(fileSystem.LiveData.Directory, "System-Site B"), "*", SearchOption.AllDirectories).Any());
            Assert.False(Directory.Exists(old));
            // The save as ends by showing a message.
            Assert.Equal(nameof(IDialogService.OpenMessage), calls.Last());
        }

        // A test double of an interface: each call is answered by the function given.
        internal sealed class Double<T> : RealProxy
        {
            private readonly Func<string, object[], object> answer;

            public Double(Func<string, object[], object> answer) : base(typeof(T))
            {
                this.answer = answer;
            }

            public T Object => (T)GetTransparentProxy();

            /// <summary>
            /// Every call made through the transparent proxy arrives here; its method name and
            /// arguments go to the answer function, whose result is returned to the caller with no
            /// out arguments.
            /// </summary>
            public override IMessage Invoke(IMessage message)
            {
                var call = (IMethodCallMessage)message;
                return new ReturnMessage(answer(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
            }
        }
    }
}
