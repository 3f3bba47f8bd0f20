// Stand-in for Microsoft.Xna.Framework (no package serves it for net48): these namespaces are only imported by the engine, nothing in them is used.
namespace Microsoft.Xna.Framework.Audio
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Content
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.GamerServices
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Graphics
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Input
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Net
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace Microsoft.Xna.Framework.Storage
{
    internal static class NamespacePlaceholder
    {
    }
}
