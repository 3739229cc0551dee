namespace System.Runtime.CompilerServices
{
  /// <summary>
  /// Lets the compiler emit init-only setters and records, which the target framework lacks.
  /// </summary>
  internal static class IsExternalInit
  {
  }
}
