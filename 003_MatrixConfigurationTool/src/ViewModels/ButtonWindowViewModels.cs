namespace Matrix.ConfigurationTool.ViewModels
{
    /// <summary>
    /// Editor window of a macro button; saving runs the button's Save.
    /// </summary>
    internal sealed class MacroButtonWindowViewModel : EditorViewModel<MacroButtonViewModel>
    {
        public MacroButtonWindowViewModel(MacroButtonViewModel item)
            : base(item, item.Save)
        {
        }
    }

    /// <summary>
    /// Editor window of an audio button; saving runs the button's Save.
    /// </summary>
    internal sealed class AudioButtonWindowViewModel : EditorViewModel<AudioButtonViewModel>
    {
        public AudioButtonWindowViewModel(AudioButtonViewModel item)
            : base(item, item.Save)
        {
        }
    }
}
