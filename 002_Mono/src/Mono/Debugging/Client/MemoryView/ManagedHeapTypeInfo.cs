namespace Mono.Debugging.Client.MemoryView
{
  /// <summary>
  /// One type's share of the managed heap.
  /// </summary>
  public class ManagedHeapTypeInfo
  {
  }
}
