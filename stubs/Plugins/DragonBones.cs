// Stand-in for the DragonBones runtime (DragonBones): only the namespace that src/ imports; src/ uses none of its types.
namespace DragonBones
{
    /// <summary>A namespace from another assembly exists only where a type is declared in it.</summary>
    internal static class NamespaceMarker
    {
    }
}
