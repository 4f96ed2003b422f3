namespace Matrix.ConfigurationTool.ViewModels;

using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

/// <summary>
/// Edits a macro button; Id 0 means the button has not been stored yet.
/// </summary>
internal sealed class MacroButtonViewModel : BindableBase
{
    public MacroButtonViewModel(DbIcon? icon, IMatrixDB matrixDb, IDialogService dialogService, SystemFileLocator fileLocator)
    {
        this.Id = icon?.IconKey ?? 0;
        this.Database = new IconDatabase(matrixDb);
        this.PromptDialog = dialogService;

        var macros = this.Database.GetMacros()
            .Select(m => new NamedValueViewModel(m.MacroKey, m.Description))
            .OrderBy(m => m.Name)
            .ToList();
        this.Macro = new SingleSelectionViewModel<NamedValueViewModel>(macros.FirstOrDefault(m => m.Value == icon?.MacroKey), macros, this.OnMacroChange);
        this.PreviousMacro = this.Macro.Value;

        // As for audio buttons, the caption falls back to the selected macro's name.
        this.Caption = new TextViewModel(icon?.Caption ?? this.Macro.Value?.Name);

        var fileDestination = fileLocator.GetDestination(dir => dir.Buttons);
        this.Icon = new FileViewModel(fileDestination.GetIconFilePath(icon?.IconPath, "Button.png"), fileDestination, dialogService.FileDialog);
    }

    private IconDatabase Database { get; }

    private IPromptDialog PromptDialog { get; }

    private NamedValueViewModel PreviousMacro { get; set; }

    public int Id { get; private set; }

    public TextViewModel Caption { get; }

    public FileViewModel Icon { get; }

    public SingleSelectionViewModel<NamedValueViewModel> Macro { get; }

    public bool Save()
    {
        if (string.IsNullOrEmpty(this.Icon.FileName))
        {
            this.PromptDialog.OpenMessage("Please select an icon.".Translate(8442));
            return false;
        }

        if (this.Macro.Value is null)
        {
            return false;
        }

        this.Id = this.Database.Write(this.Id, this.Icon.FileName, this.Caption.Value, 0, 0, this.Macro.Value.Value);
        return true;
    }

    /// <summary>
    /// The caption follows the macro only while it still shows the previous macro's name.
    /// </summary>
    private void OnMacroChange()
    {
        if (this.Caption.Value == this.PreviousMacro?.Name)
        {
            this.Caption.Value = this.Macro.Value?.Name;
        }

        this.PreviousMacro = this.Macro.Value;
    }
}
