/*
 * A list of key-to-command pairs, adding nothing to List.
 */
using System.Collections.Generic;

namespace Matrix.Common.Ui.ViewModels
{
    internal sealed class KeyCommandCatalog : List<KeyCommand>
    { }
}
