/*
 * Exports history rows that match a query to a CSV file while a progress dialog is shown. Generate
 * opens the history database, using the history password when the file is encrypted, and turns the
 * query into a WHERE clause. It then passes the table, clause, path and a column-title mapper to
 * QueryCsvGenerator. The token source is kept in a property so that Cancel, called separately, can
 * stop the export.
 */
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.History
{
  internal sealed class HistoryCsvGenerator
  {
    #region Properties
    private DialogService DialogService { get; }

    private HistoryDataAccessor Database { get; }

    /// <summary>
    /// Set by Generate, cleared when generation returns; Cancel does nothing while it is null.
    /// </summary>
    private CancellationTokenSource CancellationTokenSource { get; set; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public HistoryCsvGenerator(HistoryDataAccessor database, DialogService dialogService)
    {
      Database = database;
      DialogService = dialogService;
    }
    #endregion

    #region Public Methods
    public void Generate(string filePath, SqlQueryCommand sql)
    {
      CancellationTokenSource = new CancellationTokenSource();
      DialogService.ShowProgress(progressMonitor =>
      {
        var generator = new QueryCsvGenerator();
        string password = null;
        if (WorkstationDB.isDatabaseEncrypted(Database.DatabasePath))
        {
          password = WorkstationDB.HistoryPwd;
        }
        using ( var database = new AdoDatabase(Database.DatabasePath, password))
        {
          database.Open();
          var whereClause = sql.FromDynamic().GetWhereClause();
          var configuration = new QueryCsvGeneratorConfiguration(database, HistoryDB.HistoryTable.TableName, whereClause,
            filePath, GetColumnName);

          generator.Generate(configuration, progressMonitor, CancellationTokenSource.Token);

          // Cleared before disposing so that a later Cancel finds null rather than a disposed
          // source.
          var source = CancellationTokenSource;
          CancellationTokenSource = null;
          source.Dispose();

          database.Close();
        }
        }, "Saving...".Translate(9591));
    }

    /// <summary>
    /// Unknown column ids are returned unchanged as the header text.
    /// </summary>
    private string GetColumnName(string id)
    {
      var column = Database.GetColumn(id);
      return column != null ? column.Name.Translate(column.NameResourceId) : id;
    }

    public void Cancel()
    {
      CancellationTokenSource?.Cancel();
    }
    #endregion
  }
}
