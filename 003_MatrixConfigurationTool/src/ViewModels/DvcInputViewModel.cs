/*
 * Edits one digital input row: description, input type, input number and priority. The first
 * constructor wraps an existing database record and locks the input number, while the second
 * builds a new sequence input with defaults. A change to the input number can regenerate a
 * "Sequence N" description, and a priority change is clamped to range. Save commits all four
 * values and writes them through DvcInputDatabase, but only when the row is valid and dirty.
 */
namespace Matrix.ConfigurationTool.ViewModels;

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Matrix.Common;

internal sealed class DvcInputViewModel : ValidationBindableBase
{
    public DvcInputViewModel(DvcInputDatabase database, IReadOnlyCollection<DvcInputTypeViewModel> inputTypes, DbDvcInput model)
    {
        this.IsNew = false;
        this.Database = database;
        this.Input = new NumberViewModel(model.Input, () => this.OnInputChange()) { IsReadOnly = true };
        // Input is created first because IsSequence reads its value; only sequence inputs get an
        // editable description.
        this.Name = new RequiredTextViewModel(model.Description, () => this.OnChange()) { IsReadOnly = !this.IsSequence };
        this.Priority = new NumberViewModel(model.Priority, DbDvcInput.MinPriority, DbDvcInput.MaxPriority, () => this.OnPriorityChange());
        this.InputType = new SingleSelectionViewModel<DvcInputTypeViewModel>(
            inputTypes.FirstOrDefault(it => (int)it.Value == model.InputType),
            inputTypes,
            () => this.OnChange())
        {
            // The type is locked when the database reports that it cannot be updated for this
            // input.
            IsReadOnly = !database.CanUpdateInputType(this.Input.Value)
        };
    }

    public DvcInputViewModel(DvcInputDatabase database, IReadOnlyCollection<DvcInputTypeViewModel> inputTypes, int input)
    {
        this.IsNew = true;
        this.Database = database;
        this.Name = new RequiredTextViewModel(null, () => this.OnChange());
        // A new input is limited to the sequence range, and its priority starts equal to its input
        // number.
        this.Input = new NumberViewModel(input, DbDvcInput.MinSequenceInput, DbDvcInput.MaxSequenceInput, () => this.OnInputChange());
        this.Priority = new NumberViewModel(input, DbDvcInput.MinPriority, DbDvcInput.MaxPriority, () => this.OnPriorityChange());
        this.InputType = new SingleSelectionViewModel<DvcInputTypeViewModel>(
            inputTypes.FirstOrDefault(it => it.Value == DbDvcInputInputTypeEnum.Discrete),
            inputTypes,
            () => this.OnChange());
        // Called once so that a new input, whose Name starts empty, receives its default sequence
        // description.
        this.OnInputChange();
    }

    private DvcInputDatabase Database { get; }

    public RequiredTextViewModel Name { get; }

    public SingleSelectionViewModel<DvcInputTypeViewModel> InputType { get; }

    public NumberViewModel Input { get; }

    public NumberViewModel Priority { get; }

    public override string ValidationError => !this.Name.IsValid
        ? "Please enter a Description".Translate(10145)
        : null;

    /// <summary>
    /// A new input stays dirty until saved, even if nothing was edited.
    /// </summary>
    public override bool IsDirty => this.IsNew || this.Name.IsDirty || this.InputType.IsDirty || this.Input.IsDirty || this.Priority.IsDirty;

    public bool IsSequence => this.Input.Value.InRange(DbDvcInput.MinSequenceInput, DbDvcInput.MaxSequenceInput);

    public void Save()
    {
        // Invalid or unchanged rows are skipped without a message.
        if (!this.IsValid || !this.IsDirty)
        {
            return;
        }

        this.Name.Commit();
        this.InputType.Commit();
        this.Input.Commit();
        this.Priority.Commit();

        this.Database.Write(this.Input.Value, this.Priority.Value, this.Name.Value, this.InputType.Value.Value);

        this.IsNew = false;
        // Once saved, the input number can no longer be changed.
        this.Input.IsReadOnly = true;
        this.OnChange();
    }

    private void OnInputChange()
    {
        // The name is regenerated when a sequence input has no valid name or still carries the
        // generated "Sequence " prefix; for example, Input = MinSequenceInput + 2 gives "Sequence
        // 3".
        if ((this.IsSequence && !this.Name.IsValid) || this.Name.Value.StartsWith($"{"Sequence".Translate(9597)} "))
        {
            this.Name.Value = $"{"Sequence".Translate(9597)} {(this.Input.Value - DbDvcInput.MinSequenceInput + 1).ToString(CultureInfo.CurrentCulture)}";
        }

        this.OnChange();
    }

    private void OnPriorityChange()
    {
        if (!this.Priority.IsValid)
        {
            // An out-of-range priority is clamped to the nearest bound instead of being left
            // invalid.
            this.Priority.Value = this.Priority.Value.BoundRange(this.Priority.Minimum, this.Priority.Maximum);
        }

        this.OnChange();
    }
}
