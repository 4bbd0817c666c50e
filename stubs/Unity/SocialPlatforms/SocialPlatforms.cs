// Stand-in for the game engine's UnityEngine.SocialPlatforms namespace, which the code imports but does not use; see README.
namespace UnityEngine.SocialPlatforms
{
    /// <summary>Declares the namespace; nothing from it is used.</summary>
    internal static class NamespacePlaceholder
    {
    }
}
