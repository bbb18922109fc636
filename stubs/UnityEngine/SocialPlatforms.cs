// Stand-in for UnityEngine.SocialPlatforms.Impl: the namespace that src/ names; a user profile that no platform fills.
namespace UnityEngine.SocialPlatforms.Impl
{
    public class UserProfile
    {
        public string id { get; protected set; } = "";
        public string userName { get; protected set; } = "";
    }
}
