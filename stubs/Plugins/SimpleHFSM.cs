// Stand-in for the SimpleHFSM state machine plug-in (SimpleHFSM): only the namespace that src/ imports; src/ uses none of its types.
namespace SimpleHFSM
{
    /// <summary>A namespace from another assembly exists only where a type is declared in it.</summary>
    internal static class NamespaceMarker
    {
    }
}
