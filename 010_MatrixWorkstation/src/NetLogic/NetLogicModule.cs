namespace Matrix.Workstation.NetLogic;

using System;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.Workstation.Commands;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

internal sealed class NetLogicModule : IModule, IDisposable
{
    public NetLogicModule(
        CommandModule command,
        ModularizationModule modularization,
        DataModule data,
        HistoryModule history,
        UserModule user)
    {
        Command = command;
        Modularization = modularization;
        Data = data;
        History = history;
        User = user;
    }

    private ModularizationModule Modularization { get; }

    private DataModule Data { get; }

    private HistoryModule History { get; }

    private CommandModule Command { get; }

    private UserModule User { get; }

    // The client is created in order to have a connection to all networks and to receive notification of events.
    private NetLogicClient NetLogicClient { get; set; }

    private NetLogicService NetLogicService { get; set; }

    public NetLogicDB NetLogicFormulaDb { get; private set; }

    /// <summary>
    /// The database file must be prepared and upgraded before the NetLogicDB instance opens it.
    /// </summary>
    void IModule.Initialize()
    {
        InitializeDatabase(Data.MatrixFileSystem);
        NetLogicFormulaDb = new NetLogicDB(Data.MatrixFileSystem.LiveData.FormulasDbFile);

        // The configuration is used to determine if an output device is really a monitored device. This is important
        // because equations may be written on any device, but outputs can only operate monitored devices.
        var configuration = new NetLogicConfiguration(
            Data.SystemConfiguration,
            Data.MatrixDataCache,
            Data.WorkstationData);

        NetLogicClient = new NetLogicClient(Data.MatrixDataCache, configuration);

        // The factory is used to create NetLogic command services.
        var commandServiceFactory = new NetLogicCommandServiceFactory(Command.CommandFileLocator, Command.CommandPermissions);

        // Each time a new item arrives at the client, all the equations are evaluated.
        // If an equation's state has changed since the last arrival, the outputs are triggered.
        var equationCache = new NetLogicEquationCache(NetLogicFormulaDb);
        var evaluator = new NetLogicEvaluator(NetLogicClient, commandServiceFactory, History.CommandLogger, configuration);
        NetLogicService = new NetLogicService(equationCache, NetLogicClient, configuration, History.CommandLogger, evaluator);

        // Prepare for setup pane
        var viewPermission = new NetLogicViewPermission(User.UserLoginService, Data.WorkstationData, Data.SystemConfiguration, Data.KeyPermissions);
        // The pane and its view model are created on first use, so setup resources are not built
        // until the pane is opened.
        Lazy<NetLogicPane> paneFactory = new(() => new NetLogicPane(new NetLogicPaneViewModel(Modularization.DialogService, equationCache, new NetLogicEditorOptionCache(Data.MatrixDataCache, commandServiceFactory, Data.MstStatDb), Data.WorkstationData, viewPermission)));
        Modularization.ContentPaneCatalog.Add("NetLogic", paneFactory);

        // Create the menu item that appears in the menu line in setup
        if (!Data.KeyPermissions.IsUKBrand)
        {
            Modularization.ViewModelLocator.Register(new NetLogicMenuItem(Modularization.ModularView, viewPermission, Data.KeyPermissions, Modularization.DialogService));
        }
    }

    /// <summary>
    /// Copies the template if the file is missing, then applies encryption, compaction and the
    /// schema upgrade in that order on the same file.
    /// </summary>
    private static void InitializeDatabase(IMatrixFileSystem fileSystem)
    {
        fileSystem.LiveData.NetLogic.AddIfMissing(fileSystem.Applications.FormulasDbTemplateFile);

        new DatabaseEncryptionUpgrade(fileSystem.LiveData.FormulasDbFile).Upgrade();
        new DatabaseCompactUpgrade(fileSystem.LiveData.FormulasDbFile).Upgrade();

        using var daoDatabase = new DaoDatabase(fileSystem.LiveData.FormulasDbFile, NetLogicDB.DatabasePassword);
        var daoDefinition = new DaoDatabaseDefinition(daoDatabase);
        new NetLogicDatabaseV332Upgrade(daoDatabase, daoDefinition).Upgrade();
    }

    /// <summary>
    /// The service is disposed first so that it unsubscribes from client events before the client
    /// itself is disposed.
    /// </summary>
    public void Dispose()
    {
        NetLogicService?.Dispose();
        NetLogicClient?.Dispose();
    }
}
