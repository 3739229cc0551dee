using System;

namespace Mono.Debugging.Autofac
{
  /// <summary>
  /// Marks an interface that the session container does not expose a component as, unless the
  /// component names it in its DebuggerSessionComponent attribute.
  /// </summary>
  [AttributeUsage(AttributeTargets.Interface)]
  public sealed class HiddenServiceAttribute : Attribute
  {
  }
}
