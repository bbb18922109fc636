/*
 * Holds one Facebook friend's id, display name and picture URL, with ToString giving them as one
 * readable line.
 */
using Facebook.Unity;
using Firebase.Auth;

namespace Assets.PeltaLor.bean
{
    public class FBFriendInfo
    {
        public string Name { get; set; }
        public string fbid;
        public string PicUrl { get; set; }

        public override string ToString()
        {
            return "fbid:" + fbid + " name:" + Name + " Pic_url:" + PicUrl;
        }

    }
}
