/*
 * Maps a TAP driver result to the translated text the operator sees: six results have their own
 * message, and any other value falls through to a rejection.
 */
using Matrix.Common.Interop.LdcTap;

namespace Matrix.Common
{
    public static class TapDriverResultExtensions
    {
        /// <summary>
        /// The result of a page or of the modem's configuration as the operator reads it.
        /// </summary>
        public static string ToDisplayString(this TapDriverResult result)
        {
            switch (result)
            {
                case TapDriverResult.NO_ERROR: return "Page sent".Translate();
                case TapDriverResult.INVALID_PARAMETER: return "Invalid pager modem configuration".Translate();
                case TapDriverResult.NO_DIAL_TONE: return "No dial tone".Translate();
                case TapDriverResult.BUSY: return "Line busy".Translate();
                case TapDriverResult.NO_ANSWER: return "No answer".Translate();
                case TapDriverResult.TIMEOUT: return "Page timed out".Translate();
                // Every result not named above lands here, including numbers the enum does not
                // define, so a new driver result reads as "Page rejected" until it gets its own
                // case.
                default: return "Page rejected".Translate();
            }
        }
    }
}
