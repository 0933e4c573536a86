// Engine stand-in: namespaces the game only imports (`using` without naming any of their types). A `using` of a
// namespace that does not exist does not compile, so each gets one internal placeholder type and nothing else.
namespace UnityEngine.Serialization
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Assertions
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.Rendering
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.SocialPlatforms.Impl
{
    internal static class NamespacePlaceholder
    {
    }
}

namespace UnityEngine.UI.Extensions
{
    internal static class NamespacePlaceholder
    {
    }
}
