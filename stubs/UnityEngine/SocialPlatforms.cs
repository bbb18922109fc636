// Stand-in for UnityEngine.SocialPlatforms.Impl: only the namespace that src/ imports; src/ uses none of its types.
namespace UnityEngine.SocialPlatforms.Impl
{
    /// <summary>A namespace from another assembly exists only where a type is declared in it.</summary>
    internal static class NamespaceMarker
    {
    }
}
