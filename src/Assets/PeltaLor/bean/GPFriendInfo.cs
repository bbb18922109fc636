/*
 * Extends the Facebook friend record with a local picture path and a SparkID, both plain stored
 * values with no checks.
 */
namespace Assets.PeltaLor.bean
{
    public class GPFriendInfo : FBFriendInfo
    {
        private string localPicPath;
        public string LocalPicPath
        {
            get { return localPicPath; }
            set { localPicPath = value; }
        }
        private string sparkID;
        public string SparkID
        {
            get { return sparkID; }
            set { sparkID = value; }
        }


    }
}
