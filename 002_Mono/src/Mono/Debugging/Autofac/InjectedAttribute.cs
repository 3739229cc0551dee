using System;

namespace Mono.Debugging.Autofac
{
  /// <summary>
  /// Marks a property that the session container sets after it makes the component, whatever the
  /// setter's access.
  /// </summary>
  [AttributeUsage(AttributeTargets.Property)]
  public sealed class InjectedAttribute : Attribute
  {
  }
}
