// A UI element of a library object, listed with the scene objects.
namespace TalteTix
{
  public class DataObjectAddressableUI : DataObject
  {
    public DataObjectAddressableUI() : base()
    {
    }
  }
}
