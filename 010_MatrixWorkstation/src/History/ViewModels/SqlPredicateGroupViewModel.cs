/*
 * Names one filter group and holds its predicates for display. Name maps the group id to a
 * translated label: Screen, Point for the device group, Time/Date, and Event for any other id.
 */
namespace Matrix.Workstation.History.ViewModels
{
  using System.Collections.ObjectModel;
  using Matrix.Common;

  internal sealed class SqlPredicateGroupViewModel
  {
    public SqlPredicateGroupViewModel(HistoryFilterGroup id)
    {
      Id = id;
    }

    public HistoryFilterGroup Id { get; }

    public ObservableCollection<SqlPredicateViewModel> Predicates { get; } = new ObservableCollection<SqlPredicateViewModel>();

    public string Name
    {
      get
      {
        switch (Id)
        {
          case HistoryFilterGroup.Screen:
            return "Screen".Translate(1550);
          case HistoryFilterGroup.Device:
            return "Point".Translate(2660);
          case HistoryFilterGroup.TimeDate:
            return "Time/Date".Translate(1854);
          default:
            return "Event".Translate(5072);
        }
      }
    }
  }
}
