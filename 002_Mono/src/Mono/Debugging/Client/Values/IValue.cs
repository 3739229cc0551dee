namespace Mono.Debugging.Client.Values
{
  /// <summary>
  /// A value of the debugged program as the user sees it.
  /// </summary>
  public interface IValue
  {
    /// <summary>
    /// The value's name without its owner's, as a variable or a group is named.
    /// </summary>
    string SimpleName { get; }
  }
}
