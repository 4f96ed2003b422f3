/*
 * Backs a pane that configures test monitoring: which nodes of which networks are under test,
 * contact details, and a timeout in hours. Load builds two parallel network trees. The
 * active-profile tree marks what the user monitoring profile covers. The test tree then shows only
 * those nodes and ticks the ones in the cached test profile. Update compares the pane's ticks with
 * a tree rebuilt from the cache, then saves or clears the configuration, logs, regenerates trouble
 * events and publishes TestMonitoringProfileUpdateEvent. The timeout service's event clears the
 * configuration once no active test-monitored events remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Matrix.Common;
using Prism.Mvvm;
using Matrix.Common.Db;
using Matrix.Workstation.Client;
using Matrix.Workstation.History;
using Matrix.Workstation.Users;

namespace Matrix.Workstation.ViewModels
{
  internal sealed class TestMonitoringConfigurationPaneViewModel : BindableBase
  {
    private TestMonitoringProfileViewModel _testMonitoringProfile;
    private TestMonitoringProfileViewModel _activeMonitoringProfile;
    private TestMonitoringContactDetails _contactDetails;
    private int _testMonitoringTimeout;
    private bool _testMonitoringTimeoutStatus;
    private bool _hasChanges;
    private bool _IsEnableUpdateButton;
    private string _userName;
    private string _contactNo;
    private string _emailID;
    private string _description;

    /// <summary>
    /// Static, so it is shared by every instance. Load sets it false while it refills the contact
    /// fields so that ChangeButtonVisibility does not count that as a user edit.
    /// </summary>
    public static bool IsLoaded;

    private IDisposable TestMonitoringEventReporter { get; set; }

    /// <summary>
    /// Reused by Load: it first holds the active monitoring profile, then only the cached test
    /// monitoring profile.
    /// </summary>
    public ObservableCollection<TestMonitoringProfileViewModel> Profiles { get; } =
      new ObservableCollection<TestMonitoringProfileViewModel>();

    public ObservableCollection<TestMonitoredNetworkViewModel> TestMonitoringNetworks { get; set; } =
      new ObservableCollection<TestMonitoredNetworkViewModel>();

    public ObservableCollection<TestMonitoredNetworkViewModel> ActiveMonitoringNetworks { get; set; } =
      new ObservableCollection<TestMonitoredNetworkViewModel>();

    /// <summary>
    /// Data is assigned before GetContactDetails, which reads Data.WorkstationData. HasChanges and
    /// IsEnableUpdateButton are reset after the contact setters run, because those setters can flag
    /// changes when IsLoaded is still true.
    /// </summary>
    public TestMonitoringConfigurationPaneViewModel(UserMonitoringProfileService userMonitoringProfileService, ViewPermission viewPermission, DataModule data, IEventAggregator eventAggregator, IDialogService dialogService, TestMonitoringTimeoutService testMonitoringSessionTimeoutService, UserModule user, SystemLogger systemLogger, ClientModule clientModule)
    {
      UserMonitoringProfileService = userMonitoringProfileService;
      ViewPermission = viewPermission;
      DialogService = dialogService;

      LoadCommand = new DelegateCommand(Load);
      CloseCommand = new DelegateCommand(Close);
      GetSelectedNodeCommand = new DelegateCommand<TestMonitoredNodeViewModel>(GetSelectedNode);
      GetSelectedNetworkCommand = new DelegateCommand<TestMonitoredNetworkViewModel>(GetSelectedNetwork);
      UpdateCommand = new DelegateCommand(Update);
      Data = data;
   
        GetContactDetails();
        if (ContactDetails.TimeOut > 0)
      {
        // The TimeSpan arguments are days, hours, minutes and seconds, so TimeOut counts hours.
        // For example, TimeOut 3 and StartTime 10:00 give a deadline of 13:00.
        var testMonitoringTimeout = new TimeSpan(0, ContactDetails.TimeOut, 0, 0);
        Data.WorkstationData.TestMonitoringTimeout = ContactDetails.StartTime.Add(testMonitoringTimeout);
      }

      HasChanges = false;
      TestMonitoringTimeoutStatus = true;
      EventAggregator = eventAggregator;
      TestMonitoringSessionTimeoutService = testMonitoringSessionTimeoutService;
      TestMonitoringSessionTimeoutService.TestMonitoringSessionTimeOutEvent += TestMonitoringSessionTimeoutService_TestMonitoringTimeout;
      SystemLogger = systemLogger;
      UserModule = user;
      Client = clientModule;
      IsEnableUpdateButton = false;
    }



    private ClientModule Client { get; }
    /// <summary>
    /// Clears only when the cache has events and none is both test-monitored and active; otherwise
    /// it just sets the status flag to false.
    /// </summary>
    private void TestMonitoringSessionTimeoutService_TestMonitoringTimeout()
    {
      if (Data.MatrixDataCache.Events != null)
      {
        if (Data.MatrixDataCache.Events.Where(x => x.IsTestMonitored && x.IsActive).Count() == 0)
        {
          // Taken before the configuration is cleared, so it reflects the saved selection that the
          // reloaded tree is compared against.
          var testMonitoringNodes = GetUpdatedNodes();
            var data = new MatrixDataUpdate(Data);
          data.ClearExistingTestMonitoringConfiguration();
          EventAggregator.Publish(new TestMonitoringProfileUpdateEvent(false));
          Load();
          // Parsed as (!saved.IsMonitored) == node.IsMonitored, so this keeps nodes whose tick
          // differs from the saved state.
          var nodesToBeRemovedFromCache = TestMonitoringNetworks.SelectMany(n => n.Nodes).Where(node => !testMonitoringNodes.FirstOrDefault(n => n.Name == node.Name && n.NodeId == node.NodeId).IsMonitored== node.IsMonitored).ToList();
                TestMonitoringTroubleEventsGenerator.GenerateTroubleEvents(Client.ClientLocalEventCache, nodesToBeRemovedFromCache, Data.MatrixDataCache);
            }
        else
        {
          TestMonitoringTimeoutStatus = false;
        }
      }
      else
      {
        TestMonitoringTimeoutStatus = false;
      }
    }

    public IDialogService DialogService { get; set; }

    public bool IsEnableUpdateButton
    {
      get => _IsEnableUpdateButton;
      set
      {
        SetProperty(ref _IsEnableUpdateButton, value);
        OnPropertyChanged(new PropertyChangedEventArgs("_IsEnableUpdateButton"));
      }
    }
    public TestMonitoringTimeoutService TestMonitoringSessionTimeoutService { get; set; }
    public int TestMonitoringTimeout { get => _testMonitoringTimeout; set => Change(ref _testMonitoringTimeout, value); }
    public bool HasChanges { get => _hasChanges; set => SetProperty(ref _hasChanges, value); }
    public bool TestMonitoringTimeoutStatus { get => _testMonitoringTimeoutStatus; set => SetProperty(ref _testMonitoringTimeoutStatus, value); }
    /// <summary>
    /// Setter helper for TestMonitoringTimeout; any real change enables Update and marks the pane
    /// dirty.
    /// </summary>
    bool Change<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
    {
      var result = SetProperty(ref storage, value, propertyName);
      if (result)
      {
        IsEnableUpdateButton = true;
        HasChanges = true;
      }
      return result;
    }

    /// <summary>
    /// Like Change, but it flags only non-null values, and only after Load has finished, so
    /// programmatic refills stay silent.
    /// </summary>
    bool ChangeButtonVisibility<T>(ref T storage, T value, [CallerMemberName] string propertyName = "")
    {
      var result = SetProperty(ref storage, value, propertyName);
      if (result && value != null)
      {
        if (IsLoaded)
        {
          IsEnableUpdateButton = true;
          HasChanges = true;
        }
      }
      return result;
    }

    public string UserName
    {
      get => _userName;
      set
      {
        ChangeButtonVisibility(ref _userName, value);
        // Writes through to the shared ContactDetails object, so Update and ValidateContactDetails
        // see the text without a separate copy step.
        ContactDetails.UserName = value;
        OnPropertyChanged(new PropertyChangedEventArgs("_userName"));
      }
    }

    public string ContactNo
    {
      get => _contactNo;
      set
      {
        ChangeButtonVisibility(ref _contactNo, value);
        ContactDetails.ContactNo = value;
        OnPropertyChanged(new PropertyChangedEventArgs("_contactNo"));
      }
    }

    public string EmailID
    {
      get => _emailID;
      set
      {
        ChangeButtonVisibility(ref _emailID, value);
        ContactDetails.EmailID = value;
        OnPropertyChanged(new PropertyChangedEventArgs("_emailID"));
      }
    }

    public string Description
    {
      get => _description;
      set
      {
        ChangeButtonVisibility(ref _description, value);
        ContactDetails.Description = value;
        OnPropertyChanged(new PropertyChangedEventArgs("_description"));
      }
    }

    private IEventAggregator EventAggregator
    { get; set; }
    UserMonitoringProfileService UserMonitoringProfileService { get; }
    public DataModule Data { get; set; }
    SystemLogger SystemLogger { get; }
    UserModule UserModule { get; }
    public ViewPermission ViewPermission { get; }

    public TestMonitoringProfileViewModel TestMonitoringProfile
    {
      get => _testMonitoringProfile;

      set
      {
        // The node filtering below runs only when SetProperty reports a new non-null value;
        // assigning null, as Close does, skips it.
        if (SetProperty(ref _testMonitoringProfile, value)
          && _testMonitoringProfile != null)
        {
          foreach (var network in TestMonitoringNetworks)
          {
            // Ticks come from the test profile, and visibility comes from the active tree.
            // ActiveMonitoringNetworks must already be filled and ticked, as Load does before
            // this.
            network.Nodes.ForEach(node => node.IsMonitored = _testMonitoringProfile.IsIncluded(network.Id, node.Name));
            network.Nodes.ForEach(node => node.IsVisible = CheckNodeExists(network.Id, node.Name));
            // Tri-state network tick: false when no node is ticked, true when all are, null when
            // some are. For example, 2 of 3 ticked gives null.
            bool? isSelected = false;
            if (network.Nodes.Any(n => n.IsMonitored))
            {
              isSelected = network.Nodes.All(n => n.IsMonitored) ? true : (bool?)null;
            }
            network.IsMonitored = isSelected;
          }

          // Iterates a copy because networks are removed from the bound collection inside the
          // loop.
          foreach (var network in TestMonitoringNetworks.ToList())
          {
            var nodes = TestMonitoringNetworks.Where(x => x.Id == network.Id).FirstOrDefault().Nodes;
            var Nodes = nodes.Where(n => n.IsVisible == false).ToList();
            // Hidden nodes are removed one by one unless every node is hidden. In that case,
            // including an empty network (0 equals 0), the whole network is dropped.
            if (nodes.Count != Nodes.Count)
            {
              foreach (var node in Nodes)
              {
                nodes.Remove(node);
              }
            }
            else
            {
              TestMonitoringNetworks.Remove(network);
            }
          }

        }
      }
    }

    public TestMonitoringContactDetails ContactDetails
    {
      get => _contactDetails;

      set
      {
        SetProperty(ref _contactDetails, value);
        OnPropertyChanged(new PropertyChangedEventArgs("_contactDetails"));
      }
    }

    /// <summary>
    /// Fills ActiveMonitoringNetworks with the same tri-state ticks, but hides nothing.
    /// </summary>
    public TestMonitoringProfileViewModel ActiveMonitoringProfile
    {
      get => _activeMonitoringProfile;

      set
      {
        if (SetProperty(ref _activeMonitoringProfile, value)
          && _activeMonitoringProfile != null)
        {
          foreach (var network in ActiveMonitoringNetworks)
          {
            network.Nodes.ForEach(node => node.IsMonitored = _activeMonitoringProfile.IsIncluded(network.Id, node.Name));
            bool? isSelected = false;
            if (network.Nodes.Any(n => n.IsMonitored))
            {
              isSelected = network.Nodes.All(n => n.IsMonitored) ? true : (bool?)null;
            }
            network.IsMonitored = isSelected;
          }
        }
      }
    }

    public ICommand LoadCommand { get; }
    public ICommand CloseCommand { get; }
    public ICommand GetSelectedNodeCommand { get; }
    public ICommand GetSelectedNetworkCommand { get; }
    public ICommand UpdateCommand { get; }
    public IMstStatDB MstStatDb { get; set; }

    void GetContactDetails()
    {
      ContactDetails = Data.WorkstationData.TestMonitoringConfigContactDetails;
      UserName = ContactDetails.UserName;
      ContactNo = ContactDetails.ContactNo;
      EmailID = ContactDetails.EmailID;
      Description = ContactDetails.Description;
    }

    /// <summary>
    /// True only when the named node is ticked in the matching active network. The lookup expects
    /// netWorkId to exist in ActiveMonitoringNetworks.
    /// </summary>
    public bool CheckNodeExists(int netWorkId, string nodeName)
    {
      bool isExist = false;
      if (
        ActiveMonitoringNetworks.Where(y => y.Id == netWorkId).Select(x => x.Nodes.Where(y => y.Name == nodeName && y.IsMonitored == true)).FirstOrDefault().Count() > 0
        )
      {
        isExist = true;
      }
      return isExist;
    }

    /// <summary>
    /// Rebuilds the test tree from the cached test profile, outside the bound collections, using
    /// the same tick, visibility and pruning rules as the TestMonitoringProfile setter. It returns
    /// the surviving nodes as one flat list for comparison with the pane.
    /// </summary>
    List<TestMonitoredNodeViewModelCheck> GetUpdatedNodes()
    {
      var testMonitoredNetworkViewModels = new List<TestMonitoredNetworkViewModelCheck>();
      var profile = new TestMonitoringProfileViewModel(Data.MatrixDataCache.TestMonitoringProfile);

      UserMonitoringProfileService.GetMonitoredNetworks().Select(n => new TestMonitoredNetworkViewModelCheck(n, DialogService, Data.MatrixDataCache))
        .ForEach(testMonitoredNetworkViewModels.Add);

      foreach (var network in testMonitoredNetworkViewModels)
      {
        network.Nodes.ForEach(node => node.IsMonitored = profile.IsIncluded(network.Id, node.Name));
        network.Nodes.ForEach(node => node.IsVisible = CheckNodeExists(network.Id, node.Name));
        bool? isSelected = false;
        if (network.Nodes.Any(n => n.IsMonitored))
        {
          isSelected = network.Nodes.All(n => n.IsMonitored) ? true : (bool?)null;
        }
        network.IsMonitored = isSelected;

      }
      foreach (var network in testMonitoredNetworkViewModels.ToList())
      {
        var nodes = testMonitoredNetworkViewModels.Where(x => x.Id == network.Id).FirstOrDefault().Nodes;
        var Nodes = nodes.Where(n => n.IsVisible == false).ToList();
        if (nodes.Count != Nodes.Count)
        {
          foreach (var node in Nodes)
          {
            nodes.Remove(node);
          }
        }
        else
        {
          testMonitoredNetworkViewModels.Remove(network);
        }
      }

      return testMonitoredNetworkViewModels.SelectMany(n => n.Nodes).ToList();
    }
    private void Update()
    {
      var testMonitoringNodes = GetUpdatedNodes();
      // Same comparison as the timeout handler: pane nodes whose tick differs from the saved
      // selection.
      var nodesToBeRemovedFromCache = TestMonitoringNetworks.SelectMany(n => n.Nodes).Where(node => !testMonitoringNodes.FirstOrDefault(n => n.Name == node.Name && n.NodeId == node.NodeId).IsMonitored == node.IsMonitored).ToList();

      var data = new MatrixDataUpdate(Data);
      var hasChanges = false;
      bool isValid = true;
      // Three outcomes. Some nodes ticked: validate and save. Nothing ticked and nothing differs:
      // prompt for a node. Nothing ticked but some differ: hasChanges stays false and the
      // configuration is cleared below.
      if (TestMonitoringNetworks.Any(x => x.Nodes.Any(y => y.IsMonitored == true)))
      {
        hasChanges = true;
        if (ValidateContactDetails())
        {
          ContactDetails.StartTime = DateTime.Now;
          // A zero timeout is stored as 1 hour. The deadline below is set only when the entered
          // value is positive.
          ContactDetails.TimeOut = TestMonitoringTimeout == 0 ? 1 : TestMonitoringTimeout;
          ContactDetails.UserID = UserModule.UserLoginService.User.Id;

          data.UpdateTestMonitoringConfiguration(TestMonitoringNetworks, Data.WorkstationData.TestMonitoringProfileId, ContactDetails);
          if (TestMonitoringTimeout > 0)
          {
            var testMonitoringTimeout = new TimeSpan(0, TestMonitoringTimeout, 0, 0);
            Data.WorkstationData.TestMonitoringTimeout = ContactDetails.StartTime.Add(testMonitoringTimeout);
          }

          TestMonitoringTimeoutStatus = true;
        }
        else
        {
          isValid = false;
        }
      }
      else if (nodesToBeRemovedFromCache == null || nodesToBeRemovedFromCache.Count == 0)
      {
        hasChanges = true;
        isValid = false;
        DialogService.OpenMessage(MLStrings.NodeRequired);
      }
      // Clearing path: the reload shows the emptied configuration, and the deadline is set to now.
      if (!hasChanges)
      {
        data.ClearExistingTestMonitoringConfiguration();
        Load();
        Data.WorkstationData.TestMonitoringTimeout = DateTime.Now;
        EventAggregator.Publish(new TestMonitoringProfileUpdateEvent(true));
      }
      // Runs after both saving and clearing, so the clear path also logs and publishes the false
      // event after the true one.
      if (isValid)
      {
        if (HasChanges || (nodesToBeRemovedFromCache != null && nodesToBeRemovedFromCache.Count > 0))
        {
          DialogService.OpenMessage(MLStrings.TestMonitoringConfigurationUpdated);
        }

        SystemLogger.Log(MLStrings.TestMonitoringConfigurationUpdated, MLStrings.ModifiedByUser.Replace("%1", UserModule.UserLoginService.User.NameFml));
        // Regenerates trouble events for nodes whose tick changed; this list may be empty.
        TestMonitoringTroubleEventsGenerator.GenerateTroubleEvents(Client.ClientLocalEventCache, nodesToBeRemovedFromCache, Data.MatrixDataCache);
        EventAggregator.Publish(new TestMonitoringProfileUpdateEvent(false));
      }
    }

    bool ValidateContactDetails()
    {
      bool isValid = true;
      // Checks run in order, so only the first missing field is reported. Whitespace-only values
      // count as missing.
      if (string.IsNullOrEmpty(ContactDetails.UserName != null ? ContactDetails.UserName.Trim() : ContactDetails.UserName))
      {
        isValid = false;
        DialogService.OpenMessage(MLStrings.UserNameRequired);
      }
      else if (string.IsNullOrEmpty(ContactDetails.ContactNo != null ? ContactDetails.ContactNo.Trim() : ContactDetails.ContactNo))
      {
        isValid = false;
        DialogService.OpenMessage(MLStrings.PhoneNoRequired);
      }
      else if (string.IsNullOrEmpty(ContactDetails.EmailID != null ? ContactDetails.EmailID.Trim() : ContactDetails.EmailID))
      {
        isValid = false;
        DialogService.OpenMessage(MLStrings.EmailIdRequired);
      }
      else
      {
        var email = ContactDetails.EmailID;
        var indexofAtTheRateSymbol = string.IsNullOrEmpty(email) ? -1 : email.IndexOf("@", StringComparison.Ordinal);
        var lastIndexofDot = email.LastIndexOf(".", StringComparison.Ordinal);
        if (indexofAtTheRateSymbol < 1
          || lastIndexofDot <= indexofAtTheRateSymbol + 1
          || lastIndexofDot == email.Length - 1)
        {
          isValid = false;
          DialogService.OpenMessage(MLStrings.IncorrcetEmailAddress);
        }
      }

      return isValid;
    }

    void Load()
    {
      IsLoaded = false;
      Profiles.Clear();

      // Only the profile whose Id equals the active monitoring profile survives, so Profiles holds
      // at most one entry here.
      UserMonitoringProfileService.GetMonitoringProfiles()
        .OrderBy(profile => profile.Name)
        .Select(profile => new TestMonitoringProfileViewModel(profile))
        .Where(x => x.Id == UserMonitoringProfileService.ActiveMonitoringProfile)
        .ForEach(Profiles.Add);

      ActiveMonitoringNetworks.Clear();

      UserMonitoringProfileService.GetMonitoredNetworks().Select(n => new TestMonitoredNetworkViewModel(n))
        .ForEach(ActiveMonitoringNetworks.Add);

      // Must precede the test tree's setup, because visibility there reads the ticks set on
      // ActiveMonitoringNetworks.
      ActiveMonitoringProfile = Profiles.FirstOrDefault();

      // To load TestMonitoringProfile with only configured nodes and networks
      Profiles.Clear();
      Profiles.Add(new TestMonitoringProfileViewModel(Data.MatrixDataCache.TestMonitoringProfile));
      
      TestMonitoringNetworks.Clear();

      // Networks with Address 1 are left out of the test tree but kept in the active tree.
      UserMonitoringProfileService.GetMonitoredNetworks().Where(x => x.Address != 1).Select(n => new TestMonitoredNetworkViewModel(n))
        .ForEach(TestMonitoringNetworks.Add);

      // The TestMonitoringProfile setter ticks and prunes the freshly built test tree.
      TestMonitoringProfile = Profiles.FirstOrDefault();

      GetContactDetails();

      // A stored timeout that is not positive shows as 1 hour.
      if (ContactDetails.TimeOut > 0)
      {
        TestMonitoringTimeout = ContactDetails.TimeOut;
      }
      else
      {
        TestMonitoringTimeout = 1;
      }

      HasChanges = false;

      //to check Test Monitoring profile is in progress or not
      if (Data.MatrixDataCache.Events != null)
      {
        if (Data.MatrixDataCache.Events.Any(x => x.IsTestMonitored && x.IsActive))
        {

          // The status turns false only while test-monitored events are active and a positive
          // timeout has already passed its end time.
          if (Data.WorkstationData.TestMonitoringConfigContactDetails.EndTime <= DateTime.Now
                     && Data.WorkstationData.TestMonitoringConfigContactDetails.TimeOut > 0)
          {
            TestMonitoringTimeoutStatus = false;
          }
        }
      }
      IsLoaded = true;
      IsEnableUpdateButton = false;
      // Regenerates trouble events for every node ticked after loading.
      var nodesToBeIncludedToCache = TestMonitoringNetworks.SelectMany(network => network.Nodes).Where(node => node.IsMonitored).ToList();
      TestMonitoringTroubleEventsGenerator.GenerateTroubleEvents(Client.ClientLocalEventCache, nodesToBeIncludedToCache, Data.MatrixDataCache);
    }

    /// <summary>
    /// A node counts as busy when any active cached event matches its Name to the event's node
    /// address and its NodeId to the event's network address.
    /// </summary>
    public bool HasActiveEvents(TestMonitoredNodeViewModel node)
    {
      var events = Data.MatrixDataCache.Events.Where(n => n.Node.Address == node.Name && n.Network.Address == node.NodeId && n.IsActive);
      if (events != null && events.Count() > 0)
      {
        return true;
      }
      return false;
    }
    /// <summary>
    /// Any click on a node enables Update, even if the node has no active events.
    /// </summary>
    void GetSelectedNode(TestMonitoredNodeViewModel testMonitoredViewModel)
    {
      IsEnableUpdateButton = true;
      if (HasActiveEvents(testMonitoredViewModel))
      {
        DialogService.OpenMessage(MLStrings.TestMonitoingNodeHasActiveEvent);
      }
    }

    /// <summary>
    /// Shows the warning at most once per network, at the first node with active events.
    /// </summary>
    void GetSelectedNetwork(TestMonitoredNetworkViewModel networkViewModel)
    {
      IsEnableUpdateButton = true;
      foreach (var node in networkViewModel.Nodes)
      {
        if (HasActiveEvents(node))
        {
          DialogService.OpenMessage(MLStrings.OneOrMoreNodesHaveActiveEvents);
          break;
        }
      }
    }

    /// <summary>
    /// Setting both profiles to null resets them without running the setters' tick logic.
    /// </summary>
    void Close()
    {
      Profiles.Clear();
      TestMonitoringNetworks.Clear();
      ActiveMonitoringNetworks.Clear();
      TestMonitoringProfile = null;
      ActiveMonitoringProfile = null;
    }
  }
}
