/*
 * Turns a flat list of page errors into one entry per distinct source, ordered by source, with
 * each entry listing its messages in input order.
 */
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Workstation.ViewModels
{
    internal sealed class NfnAudioPagingErrorWindowViewModel
    {
        public NfnAudioPagingErrorWindowViewModel(IEnumerable<NfnAudioPageError> errors)
        {
            var errorList = errors.ToList();

            foreach (var errorGroup in errorList.GroupBy(e => e.Source).OrderBy(g => g.Key))
            {
                var sourceViewModel = new NfnAudioPagingErrorSourceViewModel(errorGroup.Key);
                ErrorSources.Add(sourceViewModel);

                // For example, errors from B "x", A "y", B "z" become A with y, then B with x and
                // z.
                foreach (var error in errorList.Where(e => e.Source == errorGroup.Key))
                {
                    sourceViewModel.Errors.Add(error.Message);
                }
            }
        }

        public ICollection<NfnAudioPagingErrorSourceViewModel> ErrorSources { get; } = new List<NfnAudioPagingErrorSourceViewModel>();
    }
}
