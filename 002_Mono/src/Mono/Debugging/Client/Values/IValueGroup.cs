namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// A named group of values shown together.
  /// </summary>
  public interface IValueGroup : IValue
  {
  }
}
