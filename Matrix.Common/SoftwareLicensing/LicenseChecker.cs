// Stand-in for the FlexNet licence service's check of the licensed features' expiry. With the stand-in
// service (FlexNetLicensing) no licence is valid, so no feature is licensed and none nears its expiry:
// the check finds nothing and no expiry notice is raised.
using System;

namespace Matrix.Common.SoftwareLicensing
{
    public sealed class LicenseChecker
    {
        /// <summary>
        /// Raised with a notice for each licensed feature that nears or passes its expiry: never here.
        /// </summary>
        public event Action<string> CheckFeatureExpiry
        {
            add { }
            remove { }
        }

        /// <summary>
        /// Checks the licensed features' expiry once, at start; there are none.
        /// </summary>
        public void InitialCheckForExpiration()
        {
        }
    }
}
