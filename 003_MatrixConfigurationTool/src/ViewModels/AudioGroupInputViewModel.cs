/*
 * Wraps a database input as a named value whose value is its input number and whose label is
 * "Input N: " plus a category picked from the input number or input type, each text passed through
 * Translate with its own numeric key.
 */
using Matrix.Common;

namespace Matrix.ConfigurationTool.ViewModels
{
    internal sealed class AudioGroupInputViewModel : NamedValueViewModel
    {
        public AudioGroupInputViewModel(DbDvcInput input) : base(input.Input, CreateName(input))
        {
        }

        private static string CreateName(DbDvcInput input)
        {
            const int EMERGENCY_PB_INPUT = 1035;
            const int PAGE_PB_INPUT = 1037;

            string name = $"{"Input".Translate(2184)} {input.Input}: ";

            // Inputs 1035 and 1037 are matched by number first, so their InputType is never
            // checked; input 1035 gives "Input 1035: Emergency" (before translation) whatever its
            // type.
            switch (input.Input)
            {
                case EMERGENCY_PB_INPUT:
                    return name + "Emergency".Translate(8932);
                case PAGE_PB_INPUT:
                    return name + "General".Translate(1012);
                default:
                    // Input types other than 1, 2 and 3, including 0 or negative values, fall back
                    // to the "General" label.
                    switch (input.InputType)
                    {
                        case 1:
                            return name + "Fire".Translate(5480);
                        case 2:
                            return name + "Mass Notification".Translate(10391);
                        case 3:
                            return name + "MN Active Tone".Translate(10397);
                        default:
                            return name + "General".Translate(1012);
                    }
            }
        }
    }
}
