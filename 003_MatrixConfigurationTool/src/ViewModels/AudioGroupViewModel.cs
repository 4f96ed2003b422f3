/*
 * Edits one audio group and the audio points that link it to nodes or devices, keeping the last
 * saved state of each field so that IsDirty can tell unsaved edits. One output view model is built
 * for every node and every device, and each starts selected when a loaded point links to it. The
 * selected type decides which of the two lists is shown. Save writes the group row, then matches
 * the stored points against the shown outputs: unmatched points are deleted and new selections are
 * added. Finally it commits every field.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Edits one audio group: its name, type, input and the nodes or devices it plays on. Points
    /// that name a network are kept as they are.
    /// </summary>
    internal sealed class AudioGroupViewModel : ValidationBindableBase
    {
        public AudioGroupViewModel(IMatrixDB matrixDb, IReadOnlyCollection<AudioGroupTypeViewModel> types, IReadOnlyCollection<AudioGroupInputViewModel> inputs,
            IReadOnlyCollection<DbNode> nodes, IReadOnlyCollection<DbDevice> devices, DbAudioGroup? model, string name = null)
        {
            MatrixDb = matrixDb;
            // A group made without a model is new; its Id stays 0 until Save gets a key from the
            // database.
            IsNew = !model.HasValue;
            Id = model?.AudioGroupKey ?? 0;
            Name = new RequiredTextViewModel(model?.Description ?? name, OnChange);
            // With no model, model?.Type is null and no type matches, so a new group starts with
            // no type or input chosen.
            Type = new SingleSelectionViewModel<AudioGroupTypeViewModel>(types.FirstOrDefault(t => (int)t.Value == model?.Type), types, OnTypeChanged);
            Input = new SingleSelectionViewModel<AudioGroupInputViewModel>(inputs.FirstOrDefault(i => i.Value == model?.Input), inputs, OnChange);

            // A new group has no points yet, so every output starts unselected and clean.
            var points = model.HasValue ? matrixDb.GetAudioPointList(Id).ToList() : new List<DbAudioPoint>();
            // Keys are kept as invariant text because points are matched on LinkKey strings; node
            // key 12 becomes "12".
            NodeOutputs = nodes.Select(n => new AudioGroupOutputViewModel(DbLinkType.Node, ToKey(n.NodeKey), $"{n.NetworkNum}:{n.Address} {n.Description}", points, OnChange)).ToList();
            DeviceOutputs = devices.Select(d => new AudioGroupOutputViewModel(DbLinkType.Device, ToKey(d.DeviceKey), $"{d.NetworkNum}:{d.NodeAddress}:{d.Address} {d.Description}", points, OnChange)).ToList();
        }

        private IMatrixDB MatrixDb { get; }

        public int Id { get; private set; }

        public RequiredTextViewModel Name { get; }

        public SingleSelectionViewModel<AudioGroupTypeViewModel> Type { get; }

        public SingleSelectionViewModel<AudioGroupInputViewModel> Input { get; }

        private IReadOnlyList<AudioGroupOutputViewModel> NodeOutputs { get; }

        private IReadOnlyList<AudioGroupOutputViewModel> DeviceOutputs { get; }

        /// <summary>
        /// The nodes or the devices that the type plays on.
        /// </summary>
        public IReadOnlyList<AudioGroupOutputViewModel> Outputs => Type.Value?.HasDeviceOutput == true ? DeviceOutputs : NodeOutputs;

        public bool HasInput => Type.Value?.HasInput == true;

        public override string ValidationError => !Name.IsValid ? "Please enter a Description".Translate(10145) : null;

        /// <summary>
        /// A new group counts as dirty even when untouched, so Save always writes it once.
        /// </summary>
        public override bool IsDirty => IsNew || Name.IsDirty || Type.IsDirty || Input.IsDirty || NodeOutputs.Concat(DeviceOutputs).Any(o => o.IsDirty);

        public void Save()
        {
            // Invalid or unchanged groups are skipped, so saving the whole list rewrites only what
            // was edited.
            if (!IsValid || !IsDirty)
            {
                return;
            }

            // Input is stored as 0 when the type takes no input or none is chosen.
            var input = HasInput ? Input.Value?.Value ?? 0 : 0;
            var group = new DbAudioGroup { AudioGroupKey = Id, Description = Name.Value, Type = (int)Type.Value.Value, Input = input };
            if (IsNew)
            {
                MatrixDb.NewAudioGroup(ref group, Name.Value, group.Type, input);
                // The new key is taken before the points are written, so they link to this row.
                Id = group.AudioGroupKey;
            }
            else
            {
                MatrixDb.WriteAudioGroup(ref group);
            }

            // The outputs of the other kind are dropped, so a group keeps only what its type plays on.
            var selected = Outputs.Where(o => o.IsSelected).ToList();
            // The points are read after the group is written, so a new group's key is used; ToList
            // lets rows be deleted while looping.
            foreach (var point in MatrixDb.GetAudioPointList(Id).ToList().Where(p => p.LinkType != DbLinkType.Network))
            {
                var kept = selected.FirstOrDefault(o => o.LinkType == point.LinkType && o.LinkKey == point.LinkKey);
                var old = point;
                if (kept == null)
                {
                    MatrixDb.DeleteAudioPoint(ref old);
                }
                else
                {
                    // Removing a matched output leaves in selected only those that have no point
                    // yet, which the next loop adds.
                    selected.Remove(kept);
                }
            }

            foreach (var output in selected)
            {
                var point = new DbAudioPoint();
                MatrixDb.NewAudioPoint(ref point, Id, output.LinkType, output.LinkKey, 0);
            }

            // Commits follow all writes, so IsDirty becomes false only after the database holds
            // the edits.
            Name.Commit();
            Type.Commit();
            Input.Commit();
            NodeOutputs.Concat(DeviceOutputs).ForEach(o => o.Commit());
            IsNew = false;
            OnChange();
        }

        private void OnTypeChanged()
        {
            // Outputs and HasInput both follow the type, so the view rereads them when it changes.
            RaisePropertyChanged(nameof(Outputs));
            RaisePropertyChanged(nameof(HasInput));
            OnChange();
        }

        private static string ToKey(int key) => key.ToString(CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// A node or device that an audio group can play on.
    /// </summary>
    internal sealed class AudioGroupOutputViewModel : BindableBase
    {
        private bool _isSelected;
        /// <summary>
        /// The selection as last loaded or saved; IsDirty compares it with the current one.
        /// </summary>
        private bool _committed;
        private readonly System.Action _changed;

        public AudioGroupOutputViewModel(int linkType, string linkKey, string name, IEnumerable<DbAudioPoint> points, System.Action changed)
        {
            LinkType = linkType;
            LinkKey = linkKey;
            Name = name;
            _isSelected = _committed = points.Any(p => p.LinkType == linkType && p.LinkKey == linkKey);
            _changed = changed;
        }

        public int LinkType { get; }

        public string LinkKey { get; }

        public string Name { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // SetProperty returns false for an unchanged value, so the group is told only of
                // real changes.
                if (SetProperty(ref _isSelected, value))
                {
                    _changed();
                }
            }
        }

        public bool IsDirty => _isSelected != _committed;

        public void Commit() => _committed = _isSelected;
    }
}
