// Stand-in for three third-party namespaces that LevelManager.cs imports and uses nothing of (Luminosity's architecture kit,
// Tarodev's 2D controller, a toolbox package). They exist only so those using directives compile; the type in each is a marker.
namespace Luminosity.Architecture
{
    public static class ImportedNamespace { }
}

namespace TarodevController
{
    public static class ImportedNamespace { }
}

namespace Toolbox
{
    public static class ImportedNamespace { }
}
