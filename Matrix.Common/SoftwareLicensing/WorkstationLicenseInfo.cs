// Stand-in for the licence details that the FlexNet licence service reads. With the stand-in service
// (FlexNetLicensing) no licence is ever activated, so none exists and no feature is licensed.
using System.Collections.Generic;
using System.Linq;

namespace Matrix.Common.SoftwareLicensing
{
    public static class WorkstationLicenseInfo
    {
        /// <summary>
        /// The licensed features, as the License Manager lists them: none.
        /// </summary>
        public static IEnumerable<IDisplayFeature> DisplayFeatures => Enumerable.Empty<IDisplayFeature>();

        /// <summary>
        /// A licence holds a feature that is not valid; with no licence, none does.
        /// </summary>
        public static bool IsInvalidFeatureDetected => false;

        public static bool IsWorkstationLicenseExist => false;

        public static bool IsOneTimeLicenseExist => false;

        /// <summary>
        /// No licence exists, so none has expired.
        /// </summary>
        public static bool IsLicenseExpired => false;

        /// <summary>
        /// Reads the licence details again; there are none to read.
        /// </summary>
        public static void RefreshLicenseDetails()
        {
        }
    }
}
