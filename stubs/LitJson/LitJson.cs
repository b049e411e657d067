// Stand-in for the LitJson library: only imported by a `using` line (no code calls it). An empty
// namespace leaves no trace in the assembly, so it holds one internal marker type.
namespace LitJson
{
    internal static class NamespaceMarker
    {
    }
}
