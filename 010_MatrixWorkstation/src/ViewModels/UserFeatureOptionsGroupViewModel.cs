/*
 * Edits per-workstation user features: supervision of unacknowledged events with its timeout and
 * macro, the inactivity timeout, and eight operator response texts. LoadData fills the properties
 * and the macro list from WorkstationData and MatrixDataCache. SaveData writes them back into the
 * same WorkstationData object, first replacing blank responses with translated defaults. The
 * responses are kept as eight separate properties and sent to storage as one ordered list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Matrix.Common;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class UserFeatureOptionsGroupViewModel : OptionsGroupViewModel
    {
        private bool _unackedEventSupervision;
        private int _unackedEventTimeout;
        private OptionsMacroViewModel _unackedEventMacro;
        private int _inactivityTimeout;

        private string _userResponse1;
        private string _userResponse2;
        private string _userResponse3;
        private string _userResponse4;
        private string _userResponse5;
        private string _userResponse6;
        private string _userResponse7;
        private string _userResponse8;

        /// <summary>
        /// Macro choices for unacknowledged events: a "None" entry with id 0 first, then the cached
        /// macros whose action is RunMacro.
        /// </summary>
        public ObservableCollection<OptionsMacroViewModel> Macros { get; } = new ObservableCollection<OptionsMacroViewModel>();

        public UserFeatureOptionsGroupViewModel(
            IDialogService dialogService,
            IMatrixDataCache matrixDataCache,
            WorkstationData workstationData,
            KeyPermissions keyPermissions)
            : base(dialogService)
        {
            WorkstationData = workstationData;
            MatrixDataCache = matrixDataCache;

            // The permission is read once here and does not change for the life of this view
            // model.
            CanUnackedEventMacro = keyPermissions.CanUlControl;
        }

        private WorkstationData WorkstationData { get; }
        private IMatrixDataCache MatrixDataCache { get; }

        public bool UnackedEventSupervision
        {
            get => _unackedEventSupervision;
            set => Change(ref _unackedEventSupervision, value);
        }

        public int UnackedEventTimeout
        {
            get => _unackedEventTimeout;
            set => Change(ref _unackedEventTimeout, value);
        }

        public OptionsMacroViewModel UnackedEventMacro
        {
            get => _unackedEventMacro;
            set => Change(ref _unackedEventMacro, value);
        }

        public int InactivityTimeout
        {
            get => _inactivityTimeout;
            set => Change(ref _inactivityTimeout, value);
        }

        public string UserResponse1
        {
            get => _userResponse1;
            set => Change(ref _userResponse1, value);
        }

        public string UserResponse2
        {
            get => _userResponse2;
            set => Change(ref _userResponse2, value);
        }

        public string UserResponse3
        {
            get => _userResponse3;
            set => Change(ref _userResponse3, value);
        }

        public string UserResponse4
        {
            get => _userResponse4;
            set => Change(ref _userResponse4, value);
        }

        public string UserResponse5
        {
            get => _userResponse5;
            set => Change(ref _userResponse5, value);
        }

        public string UserResponse6
        {
            get => _userResponse6;
            set => Change(ref _userResponse6, value);
        }

        public string UserResponse7
        {
            get => _userResponse7;
            set => Change(ref _userResponse7, value);
        }

        public string UserResponse8
        {
            get => _userResponse8;
            set => Change(ref _userResponse8, value);
        }

        public bool CanUnackedEventMacro { get; }

        public override string Header => "User Features".Translate();
        protected override string SaveMessage => "Save changes to User Features?".Translate();

        protected override bool SaveData()
        {
            var data = WorkstationData;

            data.UnackSupervision = UnackedEventSupervision;
            data.UnacknowledgedEventTimeout = UnackedEventTimeout;
            // The macro is stored by display name. Choosing "None" saves its translated label, and
            // LoadData maps a name it cannot match back to Macros[0], which is the "None" entry.
            data.UnackMacro = UnackedEventMacro.Name;

            data.InactiveTimeout = InactivityTimeout;

            // Blank or whitespace-only responses get a translated default. The default is written
            // back to the property, so the view shows the value that is actually saved.
            UserResponse1 = !string.IsNullOrWhiteSpace(UserResponse1) ? UserResponse1 : "Dispatched Personnel To Investigate".Translate();
            UserResponse2 = !string.IsNullOrWhiteSpace(UserResponse2) ? UserResponse2 : "Response Personnel on Scene".Translate();
            UserResponse3 = !string.IsNullOrWhiteSpace(UserResponse3) ? UserResponse3 : "Device Undergoing Test".Translate();
            UserResponse4 = !string.IsNullOrWhiteSpace(UserResponse4) ? UserResponse4 : "Device Testing Completed".Translate();
            UserResponse5 = !string.IsNullOrWhiteSpace(UserResponse5) ? UserResponse5 : "Contacted System Contractor".Translate();
            UserResponse6 = !string.IsNullOrWhiteSpace(UserResponse6) ? UserResponse6 : "Faulty Device".Translate();
            UserResponse7 = !string.IsNullOrWhiteSpace(UserResponse7) ? UserResponse7 : "Replaced Device".Translate();
            UserResponse8 = !string.IsNullOrWhiteSpace(UserResponse8) ? UserResponse8 : "Preventative Maintenance".Translate();

            // Exactly eight responses are always written, in slot order, replacing whatever list
            // was stored before.
            data.OperatorResponses = new List<string>
            {
                UserResponse1,
                UserResponse2,
                UserResponse3,
                UserResponse4,
                UserResponse5,
                UserResponse6,
                UserResponse7,
                UserResponse8
            };

            return true;
        }

        protected override void LoadData()
        {
            UnackedEventSupervision = WorkstationData.UnackSupervision;
            UnackedEventTimeout = WorkstationData.UnacknowledgedEventTimeout;

            Macros.Clear();
            Macros.Add(new OptionsMacroViewModel(0, "None".Translate()));
            // Only macros whose action is RunMacro are offered; any others cannot be chosen for
            // unacknowledged events.
            foreach (var macro in MatrixDataCache.Macros.Where(m => m.MultiFunctionAction == DbMacroMultiFunctionActionEnum.RunMacro))
            {
                Macros.Add(new OptionsMacroViewModel(macro.Id, macro.Name));
            }
            // Matched by name against the stored value; no match, or an empty stored name, selects
            // the "None" entry.
            UnackedEventMacro = Macros.FirstOrDefault(m => m.Name == WorkstationData.UnackMacro) ?? Macros[0];

            InactivityTimeout = WorkstationData.InactiveTimeout;

            // A stored list shorter than eight leaves the remaining slots empty, e.g. three
            // responses fill slots 1 to 3. Entries past the eighth are not loaded and are dropped
            // on the next save.
            var responses = WorkstationData.OperatorResponses.ToList();
            UserResponse1 = responses.Count > 0 ? responses[0] : string.Empty;
            UserResponse2 = responses.Count > 1 ? responses[1] : string.Empty;
            UserResponse3 = responses.Count > 2 ? responses[2] : string.Empty;
            UserResponse4 = responses.Count > 3 ? responses[3] : string.Empty;
            UserResponse5 = responses.Count > 4 ? responses[4] : string.Empty;
            UserResponse6 = responses.Count > 5 ? responses[5] : string.Empty;
            UserResponse7 = responses.Count > 6 ? responses[6] : string.Empty;
            UserResponse8 = responses.Count > 7 ? responses[7] : string.Empty;
        }
    }
}
