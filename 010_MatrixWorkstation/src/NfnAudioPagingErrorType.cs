/*
 * Sorts audio paging errors into preemption, DVC trouble or other.
 */
namespace Matrix.Workstation
{
    public enum NfnAudioPagingErrorType
    {
        Other,
        Preemption,
        DvcTrouble
    }
}
