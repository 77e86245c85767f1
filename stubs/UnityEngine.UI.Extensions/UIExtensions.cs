// Stand-in for the Unity UI Extensions package: the code imports the namespace UnityEngine.UI.Extensions and uses nothing in it.
namespace UnityEngine.UI.Extensions
{
    internal static class NamespaceAnchor { }
}
