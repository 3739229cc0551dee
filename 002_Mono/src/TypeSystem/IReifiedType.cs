namespace TypeSystem
{
  /// <summary>
  /// A type of the debugged program as the type system reifies it.
  /// </summary>
  public interface IReifiedType
  {
  }
}
