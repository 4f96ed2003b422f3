/*
 * Collects the error messages for one source name. ToString returns the name, so a plain display
 * of the item shows the source.
 */
using System.Collections.Generic;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnAudioPagingErrorSourceViewModel
    {
        public NfnAudioPagingErrorSourceViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public ICollection<string> Errors { get; } = new List<string>();

        public override string ToString()
        {
            return Name;
        }
    }
}
