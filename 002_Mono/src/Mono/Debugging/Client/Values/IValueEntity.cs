namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// Something shown in a value tree: a value or a group of values.
  /// </summary>
  public interface IValueEntity
  {
  }
}
