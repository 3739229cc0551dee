namespace TypeSystem
{
  /// <summary>
  /// The types of the debugged program, per application domain.
  /// </summary>
  public interface ITypeUniverse
  {
  }
}
