/*
 * Takes a value snapshot of a smoke control icon and compares snapshots by value. Its trouble
 * event is wrapped as a non-top event without linked media.
 */
namespace Matrix.Workstation.ViewModels
{
    internal sealed class FloorplanIconSmokeControlProperties
    {
        public FloorplanIconSmokeControlProperties(ISmokeControlIcon model)
        {
            Id = model.Id;
            State = model.StateName;
            IsVerificationOff = model.IsOffVerified;
            IsVerificationOn = model.IsOnVerified;
            TroubleEvent = model.TroubleEvent != null ? new FloorplanIconEventViewModel(model.TroubleEvent, false, false) : null;
        }

        public int Id { get; }

        public string State { get; }

        public FloorplanIconEventViewModel TroubleEvent { get; }

        public bool IsVerificationOn { get; }

        public bool IsVerificationOff { get; }

        /// <summary>
        /// Trouble events count as equal when their keys match, and also when both are absent.
        /// Prism's SetProperty compares with Equals, so assigning an equal snapshot to an icon
        /// raises no change.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FloorplanIconSmokeControlProperties other)
            {
                return Id == other.Id
                    && State == other.State
                    && IsVerificationOff == other.IsVerificationOff
                    && IsVerificationOn == other.IsVerificationOn
                    && TroubleEvent?.Key == other.TroubleEvent?.Key;
            }
            return false;
        }

        /// <summary>
        /// Id alone is enough, because equal snapshots always share an Id.
        /// </summary>
        public override int GetHashCode()
        {
            return Id;
        }
    }
}
