// Stand-in for outside packages the scripts only import with `using` (no member is called):
// Belrotro, CoreDataTable, RawDataSystem, SoundSystem, Spine. An empty namespace leaves no trace
// in the assembly, so each holds one internal marker type.
namespace Belrotro
{
    internal static class NamespaceMarker
    {
    }
}

namespace CoreDataTable
{
    internal static class NamespaceMarker
    {
    }
}

namespace RawDataSystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace SoundSystem
{
    internal static class NamespaceMarker
    {
    }
}

namespace Spine
{
    internal static class NamespaceMarker
    {
    }
}
