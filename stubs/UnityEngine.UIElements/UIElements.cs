// Stand-in for Unity's UnityEngine.UIElements (UI Toolkit): three files import it and use none of its types, so it only has to exist.
namespace UnityEngine.UIElements
{
    internal static class PackagePlaceholder { }
}
