/*
 * Edits one audio button icon. It loads the audio groups into a name-sorted selection, defaults
 * the caption to the chosen group's name and the icon file to a path in the buttons folder, then
 * validates and writes the icon through IconDatabase. OnAudioGroupChange and PreviousAudioGroup
 * together keep an auto-filled caption following the selected group until the user types a
 * different caption.
 */
namespace Matrix.ConfigurationTool.ViewModels;

using System.Linq;
using Matrix.Common;
using Prism.Mvvm;

internal sealed class AudioButtonViewModel : BindableBase
{
    public AudioButtonViewModel(DbIcon? icon, IMatrixDB matrixDb, IDialogService dialogService, SystemFileLocator fileLocator)
    {
        // A null icon means a new button, so Id starts at 0 until Save stores the key that Write
        // returns.
        this.Id = icon?.IconKey ?? 0;
        this.Database = new IconDatabase(matrixDb);
        this.PromptDialog = dialogService;

        var audioGroups = this.Database.GetAudioGroups()
            .Select(ag => new AudioButtonAudioGroupViewModel(ag))
            .OrderBy(ag => ag.Name)
            .ToList();
        this.AudioGroup = new SingleSelectionViewModel<AudioButtonAudioGroupViewModel>(
            audioGroups.FirstOrDefault(ag => ag.Value == icon?.AudioGroupKey),
            audioGroups,
            this.OnAudioGroupChange);
        this.PreviousAudioGroup = this.AudioGroup.Value;

        this.Caption = new TextViewModel(icon?.Caption ?? this.AudioGroup.Value?.Name);

        var fileDestination = fileLocator.GetDestination(dir => dir.Buttons);
        this.Icon = new FileViewModel(fileDestination.GetIconFilePath(icon?.IconPath, "Button.png"), fileDestination, dialogService.FileDialog);
    }

    private IconDatabase Database { get; }

    private IPromptDialog PromptDialog { get; }

    /// <summary>
    /// Last selected group, compared against the caption to tell whether the caption was
    /// auto-filled.
    /// </summary>
    private AudioButtonAudioGroupViewModel PreviousAudioGroup { get; set; }

    public int Id { get; private set; }

    public TextViewModel Caption { get; }

    public FileViewModel Icon { get; }

    public SingleSelectionViewModel<AudioButtonAudioGroupViewModel> AudioGroup { get; }

    private bool Validate()
    {
        if (string.IsNullOrEmpty(this.Icon.FileName))
        {
            this.PromptDialog.OpenMessage("Please select an icon.".Translate(8442));
            return false;
        }

        // A missing audio group fails validation without showing a message.
        return this.AudioGroup.Value is not null;
    }

    public bool Save()
    {
        if (!this.Validate())
        {
            return false;
        }

        // The returned key replaces Id, so the next Save passes it back to Write.
        this.Id = this.Database.Write(this.Id, this.Icon.FileName, this.Caption.Value, 0, this.AudioGroup.Value.Value, 0, 0, 0, 0);
        return true;
    }

    private void OnAudioGroupChange()
    {
        if (this.PreviousAudioGroup == this.AudioGroup.Value)
        {
            return;
        }

        // Example: caption "Lobby" with group Lobby selected; choosing Hall turns the caption into
        // "Hall", but a caption the user changed to "Front desk" stays.
        if (this.Caption.Value == this.PreviousAudioGroup?.Name)
        {
            this.Caption.Value = this.AudioGroup.Value?.Name;
        }

        this.PreviousAudioGroup = this.AudioGroup.Value;
    }
}
