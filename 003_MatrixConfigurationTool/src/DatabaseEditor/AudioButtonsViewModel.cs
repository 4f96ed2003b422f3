/*
 * Loads the buttons whose icon is tied to a nonzero audio group, lists the columns the editor
 * shows for them, and writes the chosen group back. LoadInternal runs the base load first, then
 * builds the audio group selectors and one AudioButtonViewModel per joined icon and screen row,
 * sorted by caption. On save, UpdateIconAssociation stores the selected group key.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;
using Matrix.Common.Db;
using Matrix.ConfigurationTool.ViewModels;


namespace Matrix.ConfigurationTool.DatabaseEditor {
	internal sealed class AudioButtonsViewModel: ButtonsViewModel<AudioButtonViewModel> {
		public AudioButtonsViewModel( DaoDatabase database, SystemFileLocator fileLocator, IFileDialog2 fileDialog )
			: base( database, fileLocator, fileDialog, "Audio Button".Translate( 9589 ) ) {
		}

		protected override void LoadInternal() {
			base.LoadInternal();

			var audioGroups = SelectorViewModelExtensions.GetSelectors( Database, "SELECT * FROM [AudioGroups]", "AudioGroupKey", "Name" );
			// The inner join yields one row per matching icon and screen pair, and icons with
			// AudioGroupKey 0 are left out.
			using(var record = Database.GetRecordset( "SELECT * FROM [Icon] INNER JOIN [IconScreen] ON [Icon].IconKey = [IconScreen].IconKey WHERE [Icon].AudioGroupKey <> 0" )) {
				AddRange( record.Select( x => new AudioButtonViewModel( x, FileLocator, FileDialog, audioGroups, Screens ) ).OrderBy( n => n.Caption.Value ) );
			}
		}

		protected override IEnumerable<PropertyDefinitionViewModel> GetItemProperties() {
			yield return new PropertyDefinitionViewModel( "Caption".Translate( 5495 ), nameof( AudioButtonViewModel.Caption ) );
			yield return new PropertyDefinitionViewModel( "Screen".Translate( 1550 ), nameof( AudioButtonViewModel.Screen ) );
			yield return new PropertyDefinitionViewModel( "Audio Group".Translate( 9590 ), nameof( AudioButtonViewModel.AudioGroup ) );
			yield return new PropertyDefinitionViewModel( "Icon".Translate( 6283 ), nameof( AudioButtonViewModel.Icon ) );
			yield return new PropertyDefinitionViewModel( "Icon Size".Translate( 9581 ), nameof( AudioButtonViewModel.IconWidth ) );
		}

		protected override void UpdateIconAssociation( DaoDatabaseBulkOperation updater, AudioButtonViewModel icon ) {
			// A cleared selection writes 0, the value the load query filters out, so that icon is
			// not listed here on the next load.
			updater.SetValue( "AudioGroupKey", icon.AudioGroup.Value?.Id ?? 0 );
		}
	}
}
