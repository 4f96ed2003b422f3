/*
 * Flags enum built from four bits: Active is 1, Trouble 2, Unavailable 4 and Playing 8.
 */
namespace Matrix.Workstation.ViewModels
{
    
    [System.Flags]
    public enum NfnAudioGroupState
    {
        None = 0,

        Active = 1 << 0,
        Trouble = 1 << 1,
        Unavailable = 1 << 2,
        Playing = 1 << 3,

        /// <summary>
        /// The named combinations cover every mix of two or more bits, so each value from 0 to 15
        /// has a name. For example, ActiveTroublePlaying is 1 | 2 | 8, which is 11.
        /// </summary>
        ActiveTrouble = Active | Trouble,
        ActiveUnavailable = Active | Unavailable,
        TroubleUnavailable = Trouble | Unavailable,
        ActiveTroubleUnavailable = Active | Trouble | Unavailable,

        ActivePlaying = Active | Playing,
        TroublePlaying = Trouble | Playing,
        ActiveTroublePlaying = Active | Trouble | Playing,

        UnavailablePlaying = Unavailable | Playing,
        ActiveUnavailablePlaying = Active | Unavailable | Playing,
        TroubleUnavailablePlaying = Trouble | Unavailable | Playing,
        ActiveTroubleUnavailablePlaying = Active | Trouble | Unavailable | Playing,
    }
}
