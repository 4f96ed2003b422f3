// Stand-in for Infragistics' XamMaskedEditor (InfragisticsWPF4.Editors.v17.1): a plain text box;
// no mask is applied to what is typed.
using System.Windows.Controls;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://infragistics.com/Editors", "Infragistics.Windows.Editors")]

namespace Infragistics.Windows.Editors
{
    /// <summary>
    /// A text editor.
    /// </summary>
    public class XamMaskedEditor : TextBox
    {
    }
}
