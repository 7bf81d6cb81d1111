// Stand-in for TriLib 2's TriLibCore.General.AnimationType: which animation component an import creates.
namespace TriLibCore.General
{
    public enum AnimationType
    {
        None,
        Legacy
    }
}
