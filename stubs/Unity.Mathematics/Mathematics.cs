// Stand-in for Unity's Unity.Mathematics package: two files import it and use none of its types, so it only has to exist.
namespace Unity.Mathematics
{
    internal static class PackagePlaceholder { }
}
