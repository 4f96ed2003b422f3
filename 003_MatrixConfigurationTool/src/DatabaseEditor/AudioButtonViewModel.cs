/*
 * Wraps one joined icon and screen record as an editable button that also carries an audio group,
 * picked from the given audio group selectors.
 */
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool.ViewModels;
using System.Collections.Generic;
using System.Linq;


namespace Matrix.ConfigurationTool.DatabaseEditor {
	internal sealed class AudioButtonViewModel: ButtonViewModel {
		public AudioButtonViewModel( IRecordset record, SystemFileLocator fileLocator, IFileDialog2 fileDialog, IReadOnlyCollection<SelectorViewModel> audioGroups, IReadOnlyCollection<SelectorViewModel> screens )
			: base( record, fileLocator, fileDialog, screens, true ) {
			// If no selector's Id matches the record's AudioGroupKey, FirstOrDefault yields null
			// and the group starts unselected.
			AudioGroup = new SelectionValueViewModel( audioGroups.FirstOrDefault( nt => nt.Id == (int)record[ "AudioGroupKey" ] ), audioGroups );
		}

		public SelectionValueViewModel AudioGroup { get; }
	}
}
