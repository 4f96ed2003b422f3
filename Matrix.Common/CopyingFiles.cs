// Stand-in for the copy of the AR files that come with a one-time licence. Neither the files nor
// the folders they go to are in the source, and the stand-in licence service (FlexNetLicensing)
// activates no licence, so there is nothing to copy.
namespace Matrix.Common
{
    public class CopyingFiles
    {
        public void CopyARFiles()
        {
        }
    }
}
