/*
 * Wraps a database audio group as a named value, using its key and description.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels;

internal sealed class AudioButtonAudioGroupViewModel : NamedValueViewModel
{
    public AudioButtonAudioGroupViewModel(DbAudioGroup audioGroup)
        : base(audioGroup.AudioGroupKey, audioGroup.Description)
    {
    }
}
