/*
 * Holds one unchanging line of sign text for display binding.
 */
namespace Matrix.Workstation.Signs
{
    internal sealed class SignLineViewModel
    {
        public SignLineViewModel(string text)
        {
            Text = text;
        }

        public string Text { get; }
    }
}
