/*
 * One ORDER BY entry, a field name and a direction, read when queries are rendered and by the page
 * loader.
 */
namespace Matrix.Workstation.History
{
  internal sealed class SqlSortOrder
  {
    #region Properties
    public string Field { get; }

    public bool IsAscending { get; }
    #endregion

    #region Constructors, Cloning, Destructor, Finalizer
    public SqlSortOrder(string field, bool isAscending)
    {
      Field = field;
      IsAscending = isAscending;
    }
    #endregion
  }
}
