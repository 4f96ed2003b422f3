/*
 * Edits the list of inputs and their priorities, then writes them back to the database. Load opens
 * the database, fills the input types and fills the list, which keeps its items sorted by
 * priority. Add, delete and the two priority moves change only the in-memory list. Save then
 * deletes the stored inputs that are gone from the list and saves every remaining one. Load must
 * run before the other commands, because it sets Database and subscribes the handler that
 * refreshes the commands' enabled state; Unload removes that subscription.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
  internal sealed class DvcInputsViewModel: BindableBase
  {
    public DvcInputsViewModel(IDataStore dataStore, IDialogService dialogService)
    {
      DataStore = dataStore;
      DialogService = dialogService;
      DvcInputPrompt = new DvcInputPrompt();
      LoadCommand = new DelegateCommand(Load);
      UnloadCommand = new DelegateCommand(Unload);
      AddCommand = new DelegateCommand(Add);
      DeleteCommand = new DelegateCommand(Delete, CanDelete);
      SaveCommand = new DelegateCancelCommand(Save);
      RaisePriorityCommand = new DelegateCommand(RaisePriority, CanRaisePriority);
      LowerPriorityCommand = new DelegateCommand(LowerPriority, CanLowerPriority);
    }

    /// <summary>
    /// Orders the items by ascending Priority value, so after Sort the lowest number is at display
    /// index 0.
    /// </summary>
    private sealed class PriorityComparer : DelegateComparer<DvcInputViewModel, int>
      {
        public PriorityComparer()
          : base(x => x.Priority.Value, (x, y) => x.CompareTo(y))
        {
        }
      }

    private IDataStore DataStore { get; }
    private IDialogService DialogService { get; }
    /// <summary>
    /// Null until Load runs; every command that reaches the database relies on Load having run
    /// first.
    /// </summary>
    private DvcInputDatabase Database { get; set; }


    public ObservableCollection<DvcInputTypeViewModel> InputTypes { get; } = new ObservableCollection<DvcInputTypeViewModel>();

    public SelectorListViewModel<DvcInputViewModel> DvcInputs { get; } = new SelectorListViewModel<DvcInputViewModel>(new PriorityComparer());

    private DvcInputPrompt DvcInputPrompt { get; }

    public System.Windows.Input.ICommand AddCommand { get; }

    public DelegateCommand RaisePriorityCommand { get; }

    public DelegateCommand LowerPriorityCommand { get; }

    public System.Windows.Input.ICommand LoadCommand { get; }

    public System.Windows.Input.ICommand UnloadCommand { get; }

    public ICancelCommand SaveCommand { get; }

    public DelegateCommand DeleteCommand { get; }

    private void Load()
    {
      Database = new DvcInputDatabase(DataStore.MatrixDb);
      // Any mode other than None switches to the mass-notification set of input types.
      var isMassNotification = DataStore.MatrixData.MassNotificationMode != MassNotificationMode.None;

      InputTypes.Add(new DvcInputTypeViewModel(DbDvcInputInputTypeEnum.General, "General".Translate()));
      if (!isMassNotification)
      {
        InputTypes.Add(new DvcInputTypeViewModel(DbDvcInputInputTypeEnum.Emergency, "Emergency".Translate()));
      }
      else
      {
        InputTypes.Add(new DvcInputTypeViewModel(DbDvcInputInputTypeEnum.Emergency, "Fire".Translate()));
        InputTypes.Add(new DvcInputTypeViewModel(DbDvcInputInputTypeEnum.MassNotification, "Mass Notification".Translate()));
        InputTypes.Add(new DvcInputTypeViewModel(DbDvcInputInputTypeEnum.MassNotificationActiveTone, "MN Active Tone".Translate()));
      }

      DvcInputs.CurrentChanged += OnCurrentChanged;
      // Outside mass-notification mode, only inputs 1035 and 1037 and sequence inputs are shown;
      // in that mode every stored input is shown.
      DvcInputs.Initialize(Database.GetDvcInputs().Select(dvcInput => new DvcInputViewModel(Database, InputTypes, dvcInput)).Where(dvcInput => isMassNotification || dvcInput.Input.Value.In(new[] { 1035, 1037 }) || dvcInput.IsSequence));
    }

    private void Unload()
    {
      DvcInputs.CurrentChanged -= OnCurrentChanged;

    }

    private void Add()
    {
      // Picks the first number from MinSequenceInput upward that no listed input uses, and falls
      // back to MinSequenceInput if none is free; in that case Validate reports a duplicate unless
      // the user changes it.
      var inputs = DvcInputs.Select(i => i.Input.Value).ToHashSet();
      var dvcInput = new DvcInputViewModel(Database, InputTypes, Enumerable.Range(DbDvcInput.MinSequenceInput, DbDvcInput.MaxSequenceInput + 1).FirstOrNull(i => !inputs.Contains(i)) ?? DbDvcInput.MinSequenceInput);

      // The item joins the list only if the prompt is confirmed and Validate accepts it.
      if (DvcInputPrompt.Edit(dvcInput, () => Validate(dvcInput)))
      {
        DvcInputs.Add(dvcInput);
        DvcInputs.Current = dvcInput;
      }
    }
    
    private void Delete()
    {
      if (DialogService.YesNo("Are you sure you want to delete %1?".Translate(DvcInputs.Current.Name.Value)))
      {
        DvcInputs.Remove(DvcInputs.Current);
      }
    }

    /// <summary>
    /// Swaps Priority values with the item one display row above, then re-sorts. For example,
    /// current 5 and above 3 become 3 and 5, so the current item moves up one row. CanRaisePriority
    /// keeps this from running on the first row.
    /// </summary>
    private void RaisePriority()
    {
      var priority = DvcInputs.Current.Priority.Value;
      var prev = DvcInputs.GetValueAtDisplayIndex(DvcInputs.DisplayIndexOf(DvcInputs.Current) - 1);
      DvcInputs.Current.Priority.Value = prev.Priority.Value;
      prev.Priority.Value = priority;
      DvcInputs.Sort();
    }

    /// <summary>
    /// Mirrors RaisePriority with the row below; CanLowerPriority blocks the last row.
    /// </summary>
    private void LowerPriority()
    {
      var priority = DvcInputs.Current.Priority.Value;
      var next = DvcInputs.GetValueAtDisplayIndex(DvcInputs.DisplayIndexOf(DvcInputs.Current) + 1);
      DvcInputs.Current.Priority.Value = next.Priority.Value;
      next.Priority.Value = priority;
      DvcInputs.Sort();
    }

    private bool Validate(DvcInputViewModel dvcInput)
    {
      if (dvcInput.ValidationError != null)
      {
        DialogService.OpenMessage(dvcInput.ValidationError);
        return false;
      }
      var inputs = DvcInputs.Select(i => i.Input.Value).ToHashSet();
      if (inputs.Contains(dvcInput.Input.Value))
      {
        DialogService.OpenMessage("This change will result in a duplicate entry.".Translate());
        return false;
      }
      return true;
    }
    
    private bool Save(bool a)
    {
      var dvcInputs = DvcInputs.Select(s => s.Input.Value).ToHashSet();
      // ToList takes the list of removed inputs before any Delete runs. Inputs that
      // Database.CanDelete rejects stay stored.
      Database.GetDvcInputs().Where(dvcInput => !dvcInputs.Contains(dvcInput.Input)).Select(sign => sign.Input).ToList().Where(i => Database.CanDelete(i)).ForEach(Database.Delete);

      DvcInputs.ForEach(sign => sign.Save());
      return true;
    }

    private bool CanDelete()
    {
      return DvcInputs.Current != null && Database.CanDelete(DvcInputs.Current.Input.Value);
    }

    private bool CanLowerPriority()
    {
      return DvcInputs.Current != null && DvcInputs.DisplayIndexOf(DvcInputs.Current) < DvcInputs.Count - 1;
    }

    private bool CanRaisePriority()
    {
      return DvcInputs.Current != null && DvcInputs.DisplayIndexOf(DvcInputs.Current) > 0;
    }

    /// <summary>
    /// The three checks depend on the current item and its row, so they are re-evaluated on each
    /// selection change.
    /// </summary>
    private void OnCurrentChanged(object sender = null, EventArgs e = null)
    {
      DeleteCommand.RaiseCanExecuteChanged();
      LowerPriorityCommand.RaiseCanExecuteChanged();
      RaisePriorityCommand.RaiseCanExecuteChanged();
    }
  }

}
