// Stand-in for JetBrains.Collections.Viewable's AddUpdateRemove: the kind of a collection change.
namespace JetBrains.Collections.Viewable
{
  public enum AddUpdateRemove
  {
    Add,
    Update,
    Remove
  }
}
