/*
 * Writes the rows of one database table, filtered by an optional WHERE clause, to a CSV file. The
 * configuration carries an already opened database, the table, the filter, the output path and a
 * function that turns field names into header titles. Generate first counts the matching rows so
 * progress can be reported against a total. It then streams the recordset row by row, converts
 * each value to text, and stops early when the token is cancelled.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading;
using Matrix.Common;
using Matrix.Common.Db;

namespace Matrix.Workstation.History
{
  internal sealed class QueryCsvGeneratorConfiguration
  {
    #region Properties
    public AdoDatabase Database { get; }

    public string DatabaseTable { get; }

    public string QueryWhereClause { get; }

    public string OutputFilePath { get; }

    public Func<string, string> GetColumnName { get; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public QueryCsvGeneratorConfiguration(AdoDatabase database, string databaseTable, string queryWhereClause,
      string outputFilePath, Func<string, string> getColumnName)
    {
      Database = database;
      DatabaseTable = databaseTable;
      QueryWhereClause = queryWhereClause;
      OutputFilePath = outputFilePath;
      GetColumnName = getColumnName;
    }
    #endregion
  }

  internal sealed class QueryCsvGenerator
  {
    #region Public Methods
    public void Generate(QueryCsvGeneratorConfiguration configuration, IProgressReporter progressMonitor,
      CancellationToken token)
    {
      try
      {
        using (var csvWriter = new CsvWriter(configuration.OutputFilePath))
        {
          // A blank clause adds nothing; "(A = 1)" becomes " WHERE (A = 1)" after the table name
          // in both queries.
          var whereClause = string.IsNullOrWhiteSpace(configuration.QueryWhereClause)
            ? string.Empty : string.Format(" WHERE {0}", configuration.QueryWhereClause);
          int totalSteps = configuration.Database.GetRecordCount(
              string.Format("SELECT COUNT(1) FROM [{0}] {1}", configuration.DatabaseTable, whereClause));

          using (var recordset = configuration.Database.GetRecordset(
              string.Format("SELECT * FROM [{0}] {1}", configuration.DatabaseTable, whereClause)))
          {
            // The header is written only when at least one row matches, so an empty result leaves
            // an empty file.
            if (!recordset.IsEof)
            {
              for (int i = 0; i < recordset.FieldCount; i++)
              {
                csvWriter.AddValue(configuration.GetColumnName(recordset.GetFieldName(i)));
              }
              csvWriter.NewLine();
            }
            // Cancellation is checked before each row, so a cancelled export keeps the rows
            // already written; totalSteps is the count from above.
            recordset.TakeWhile(record => !token.IsCancellationRequested)
              .ForEachWithProgress(record =>
              {
                for (int i = 0; i < record.FieldCount; i++)
                {
                  csvWriter.AddValue(GetTextValue(record[i]));
                }
                csvWriter.NewLine();
              }, totalSteps, progressMonitor.SetProgress);
          }
        }
      }
      catch (Exception exception)
      {
        // Any failure, including creating the output file, is logged and not rethrown, so the
        // caller sees no exception and the file may be partial.
        LoggerProvider.Current.Log(exception);
      }
    }
    #endregion

    #region Private Static Methods
    /// <summary>
    /// Dates and integers use the current culture, booleans become translated words, null becomes
    /// an empty field, and all other values use ToString.
    /// </summary>
    private static string GetTextValue(object value)
    {
      if (value is DateTime dateTime)
      {
        return dateTime.ToString(CultureInfo.CurrentCulture);
      }
      if (value is int intValue)
      {
        return intValue.ToString(CultureInfo.CurrentCulture);
      }
      if (value is Boolean boolValue)
      {
        return boolValue ? "True".Translate(5354) : "False".Translate(5355);
      }
      return value?.ToString() ?? string.Empty;
    }
    #endregion
  }
}
