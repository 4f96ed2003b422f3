/*
 * Wraps an information-label editor whose save action is the label's own `Save`. After saving it
 * reports the label's icon id and the values of every selected screen in the screen tree. Before a
 * save the result is null.
 */
using System.Collections.Generic;
using System.Linq;
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class InformationLabelWindowViewModel : EditorViewModel<InformationLabelViewModel>
    {

        public InformationLabelWindowViewModel(InformationLabelViewModel item)
            : base(item, item.Save)
        {

        }


        public InformationLabelEditorResult Result
        {
            get
            {
                if (!this.IsSaved)
                {
                    return null;
                }
                // Walks the tree under the first root screen, flattening through each screen's
                // children, and keeps the values of selected screens. A new result with a fresh
                // list is built on each read.
                return new InformationLabelEditorResult(
                    this.Item.Id,
                    this.Item.Screens.First().Flatten(s => s.Screens).Where(s => s.IsSelected).Select(s => s.Value).ToList());
            }
        }


    }


    internal sealed class InformationLabelEditorResult
    {

        public InformationLabelEditorResult(int iconId, IEnumerable<int> screens)
        {
            this.IconId = iconId;
            this.Screens = screens;
        }


        public int IconId { get; }

        public IEnumerable<int> Screens { get; }


    }

}
